/*
 * Per-brand constants: app name, bundle version, CDN host, and Firebase settings for three
 * environments, Dev, PreProd and Prod. Each environment has plain, IOS and Web variants of the API
 * key and app id, which Values chooses between by platform, plus an auth domain, database URL,
 * project id, sender id and storage bucket. Everything except DefaultLocalizations is a const, so
 * referencing assemblies embed these values at compile time.
 */
namespace SelviVio.Runtime.Core.Constants
{
    public static class WhiteLabelValues
    {
        public const string AppName = "selviVio";
        /// <summary>
        /// Values builds VersionByBuildKind and AppVersion from this string, so changing it changes
        /// the reported version.
        /// </summary>
        public const string BundleVersion = "4.15.3";
        public const string Cdn = "cdn.example";

        /// <summary>
        /// Dev group, read by Values for BuildKind.Dev.
        /// </summary>
        public const string FirebaseDevApiKey = "<FIREBASE_DEV_API_KEY>";
        public const string FirebaseDevApiKeyIOS = "<FIREBASE_DEV_API_KEY_IOS>";
        public const string FirebaseDevApiKeyWeb = "<FIREBASE_DEV_API_KEY_WEB>";
        public const string FirebaseDevAppId = "<FIREBASE_DEV_APP_ID>";
        public const string FirebaseDevAppIdIOS = "<FIREBASE_DEV_APP_ID_IOS>";
        public const string FirebaseDevAppIdWeb = "<FIREBASE_DEV_APP_ID_WEB>";
        public const string FirebaseDevAuthDomain = "auth-dev.example";
        public const string FirebaseDevDatabaseURL = "https://database-dev.example";
        public const string FirebaseDevProjectId = "<FIREBASE_DEV_PROJECT_ID>";
        public const string FirebaseDevSenderId = "<FIREBASE_DEV_SENDER_ID>";
        public const string FirebaseDevStorageBucket = "storage-dev.example";

        /// <summary>
        /// PreProd group, read by Values for BuildKind.PreProd.
        /// </summary>
        public const string FirebasePreProdApiKey = "<FIREBASE_PREPROD_API_KEY>";
        public const string FirebasePreProdApiKeyIOS = "<FIREBASE_PREPROD_API_KEY_IOS>";
        public const string FirebasePreProdApiKeyWeb = "";
        public const string FirebasePreProdAppId = "<FIREBASE_PREPROD_APP_ID>";
        public const string FirebasePreProdAppIdIOS = "<FIREBASE_PREPROD_APP_ID_IOS>";
        public const string FirebasePreProdAppIdWeb = "";
        public const string FirebasePreProdAuthDomain = "";
        public const string FirebasePreProdDatabaseURL = "";
        public const string FirebasePreProdProjectId = "<FIREBASE_PREPROD_PROJECT_ID>";
        public const string FirebasePreProdSenderId = "<FIREBASE_PREPROD_SENDER_ID>";
        public const string FirebasePreProdStorageBucket = "storage-preprod.example";

        /// <summary>
        /// Prod group, which Values.AppOptions returns as built options.
        /// </summary>
        public const string FirebaseProdApiKey = "<FIREBASE_PROD_API_KEY>";
        public const string FirebaseProdApiKeyIOS = "<FIREBASE_PROD_API_KEY_IOS>";
        public const string FirebaseProdApiKeyWeb = "<FIREBASE_PROD_API_KEY_WEB>";
        public const string FirebaseProdAppId = "<FIREBASE_PROD_APP_ID>";
        public const string FirebaseProdAppIdIOS = "<FIREBASE_PROD_APP_ID_IOS>";
        public const string FirebaseProdAppIdWeb = "<FIREBASE_PROD_APP_ID_WEB>";
        public const string FirebaseProdAuthDomain = "auth-prod.example";
        public const string FirebaseProdDatabaseURL = "https://database-prod.example";
        public const string FirebaseProdProjectId = "<FIREBASE_PROD_PROJECT_ID>";
        public const string FirebaseProdSenderId = "<FIREBASE_PROD_SENDER_ID>";
        public const string FirebaseProdStorageBucket = "storage-prod.example";

        /// <summary>
        /// Display names of the default languages, English and Ukrainian, each written in its own
        /// language. Only the array reference is readonly, so its elements can still be replaced.
        /// </summary>
        public static readonly string[] DefaultLocalizations =
        {
            "English",
            "Українська"
        };
    }
}
