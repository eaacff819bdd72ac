/*
 * App-wide configuration. It builds Firebase options and a version string for each build kind,
 * then exposes the Prod entries, along with constants and a few platform-dependent defaults. The
 * API key and app id fields pick a platform variant from WhiteLabelValues once, when the class is
 * first used, and the options dictionary reads those fields. Static initializers run in textual
 * order, so the key and id fields must stay above AppOptionsByBuildKind, or it would read them as
 * null.
 */
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Enumerations;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.FirebaseLib.Runtime.Model.Data;

namespace SelviVio.Runtime.Core.Constants
{
    /// <summary>
    /// Editor runs always take the plain key and id, even for iOS or web targets, because
    /// Application.isEditor is checked first. Outside the editor, iOS takes the IOS variant, the
    /// web takes the Web variant, and every other platform takes the plain one. These values are
    /// computed once, unlike the LocalizationId properties, which check the platform on every read.
    /// </summary>
    public static class Values
    {
        //Firebase Dev
        private static readonly string ApiKeyDev = Application.isEditor
            ? WhiteLabelValues.FirebaseDevApiKey
            : ApplicationUtil.IsIOS
                ? WhiteLabelValues.FirebaseDevApiKeyIOS
                : ApplicationUtil.IsWeb
                    ? WhiteLabelValues.FirebaseDevApiKeyWeb
                    : WhiteLabelValues.FirebaseDevApiKey;

        //Firebase PreProd
        private static readonly string ApiKeyPreProd = Application.isEditor
            ? WhiteLabelValues.FirebasePreProdApiKey
            : ApplicationUtil.IsIOS
                ? WhiteLabelValues.FirebasePreProdApiKeyIOS
                : ApplicationUtil.IsWeb
                    ? WhiteLabelValues.FirebasePreProdApiKeyWeb
                    : WhiteLabelValues.FirebasePreProdApiKey;

        //Firebase Prod
        private static readonly string ApiKeyProd = Application.isEditor
            ? WhiteLabelValues.FirebaseProdApiKey
            : ApplicationUtil.IsIOS
                ? WhiteLabelValues.FirebaseProdApiKeyIOS
                : ApplicationUtil.IsWeb
                    ? WhiteLabelValues.FirebaseProdApiKeyWeb
                    : WhiteLabelValues.FirebaseProdApiKey;

        //Firebase Dev
        private static readonly string AppIdDev = Application.isEditor
            ? WhiteLabelValues.FirebaseDevAppId
            : ApplicationUtil.IsIOS
                ? WhiteLabelValues.FirebaseDevAppIdIOS
                : ApplicationUtil.IsWeb
                    ? WhiteLabelValues.FirebaseDevAppIdWeb
                    : WhiteLabelValues.FirebaseDevAppId;

        //Firebase PreProd
        private static readonly string AppIdPreProd = Application.isEditor
            ? WhiteLabelValues.FirebasePreProdAppId
            : ApplicationUtil.IsIOS
                ? WhiteLabelValues.FirebasePreProdAppIdIOS
                : ApplicationUtil.IsWeb
                    ? WhiteLabelValues.FirebasePreProdAppIdWeb
                    : WhiteLabelValues.FirebasePreProdAppId;

        //Firebase Prod
        private static readonly string AppIdProd = Application.isEditor
            ? WhiteLabelValues.FirebaseProdAppId
            : ApplicationUtil.IsIOS
                ? WhiteLabelValues.FirebaseProdAppIdIOS
                : ApplicationUtil.IsWeb
                    ? WhiteLabelValues.FirebaseProdAppIdWeb
                    : WhiteLabelValues.FirebaseProdAppId;

        /// <summary>
        /// Compile-time constants are copied into any assembly that references them, so changing
        /// one requires rebuilding those assemblies.
        /// </summary>
        public const string AgoraCertificate = "<AGORA_APP_CERTIFICATE>";
        public const string AgoraId = "<AGORA_APP_ID>";
        public const string AppNamePrefix = "selviVio/";
        public const float ConnectingDuration = 12;
        public const int EventsGeneration = 1;
        public const string HttpPrefix = "http://";
        public const string HttpsPrefix = "https://";

        /// <summary>
        /// Dev and PreProd versions put "dev" or "pre" in front of BundleVersion. Prod uses
        /// BundleVersion unchanged.
        /// </summary>
        private static readonly Dictionary<BuildKind, string> VersionByBuildKind = new()
        {
            { BuildKind.Dev, $"dev{WhiteLabelValues.BundleVersion}" },
            { BuildKind.PreProd, $"pre{WhiteLabelValues.BundleVersion}" },
            { BuildKind.Prod, $"{WhiteLabelValues.BundleVersion}" }
        };

        /// <summary>
        /// One AppOptionsData per build kind, filled from the matching WhiteLabelValues group and
        /// from the key and id fields above.
        /// </summary>
        private static readonly Dictionary<BuildKind, AppOptionsData> AppOptionsByBuildKind = new()
        {
            {
                BuildKind.Dev, new AppOptionsData
                {
                    ApiKey = ApiKeyDev,
                    AppId = AppIdDev,
                    AuthDomain = WhiteLabelValues.FirebaseDevAuthDomain,
                    DatabaseURL = WhiteLabelValues.FirebaseDevDatabaseURL,
                    MessageSenderId = WhiteLabelValues.FirebaseDevSenderId,
                    ProjectId = WhiteLabelValues.FirebaseDevProjectId,
                    StorageBucket = WhiteLabelValues.FirebaseDevStorageBucket
                }
            },
            {
                BuildKind.PreProd, new AppOptionsData
                {
                    ApiKey = ApiKeyPreProd,
                    AppId = AppIdPreProd,
                    AuthDomain = WhiteLabelValues.FirebasePreProdAuthDomain,
                    DatabaseURL = WhiteLabelValues.FirebasePreProdDatabaseURL,
                    MessageSenderId = WhiteLabelValues.FirebasePreProdSenderId,
                    ProjectId = WhiteLabelValues.FirebasePreProdProjectId,
                    StorageBucket = WhiteLabelValues.FirebasePreProdStorageBucket
                }
            },
            {
                BuildKind.Prod, new AppOptionsData
                {
                    ApiKey = ApiKeyProd,
                    AppId = AppIdProd,
                    AuthDomain = WhiteLabelValues.FirebaseProdAuthDomain,
                    DatabaseURL = WhiteLabelValues.FirebaseProdDatabaseURL,
                    MessageSenderId = WhiteLabelValues.FirebaseProdSenderId,
                    StorageBucket = WhiteLabelValues.FirebaseProdStorageBucket,
                    ProjectId = WhiteLabelValues.FirebaseProdProjectId
                }
            }
        };

        /// <summary>
        /// The key is fixed to Prod, so every read returns the Prod entry. Choosing another
        /// environment means changing this key.
        /// </summary>
        public static AppOptionsData AppOptions => AppOptionsByBuildKind[BuildKind.Prod];

        /// <summary>
        /// The same fixed Prod key, so the result is BundleVersion with no prefix.
        /// </summary>
        public static string AppVersion => VersionByBuildKind[BuildKind.Prod];

        /// <summary>
        /// Returns 0.7 on Android and 0.3 on every other platform, checked again on each read.
        /// </summary>
        public static float DefaultNoiseReduction => ApplicationUtil.IsAndroid ? 0.7f : 0.3f;

        public static bool DefaultPushToTalk => false;

        /// <summary>
        /// UnityEngine.Random.Range with int arguments excludes the maximum, so the result lies
        /// between 500,000,000 and 999,999,999: always nine digits and within int range. Each read
        /// gives a new value, so store the result if the same id is needed twice.
        /// </summary>
        public static int RandomUserId => Random.Range(500_000_000, 1_000_000_000);
    }
}
