/*
 * A static front for localization. It holds the parsed translation table, the list of localization
 * names, and the current index, which it reads from and writes to the saved game settings. TSV
 * text comes in through Init (serialized assets), through AddLocalization (assets or raw strings),
 * or through LocalizationObject, and every lookup reads the table column for the current index.
 * Changing the index or the names list clamps the stored index, raises the events UI listeners
 * refresh on, then saves the settings. Init reads the module instance's serialized asset list, so
 * that instance must exist first.
 */
using System;
using System.Collections.Generic;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Local;
using SelviVio.Runtime.Core.Modules.Localization.Model.Data;
using SelviVio.Runtime.Core.Modules.Localization.Model.Utils;
using PrinoNo.AssFramework.Runtime.Core.Modules;
using PrinoNo.CoreLib.Runtime.Patterns.Singleton;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.FirebaseLib.Runtime.Model.Enumerations;
using UnityEngine;
using UnitySettings = SelviVio.Runtime.Core.Models.Local.Data.GameSettingsData;

namespace SelviVio.Runtime.Core.Modules.Localization
{
    public class LocalizationModule : BaseMonoModule<LocalizationModule>
    {
        public static event Action OnLocalizationChanged = () => {};
        public static event Action OnLocalizationsChanged = () => {};

        /// <summary>
        /// Starts as a copy of the default names. Its order defines the indexes used by the
        /// dropdown and by table lookups.
        /// </summary>
        public static List<string> Localizations { get; } = new List<string>(WhiteLabelValues.DefaultLocalizations);

        public static int CurrentLocalization => GameSettings.Localization;
        
        private static UnitySettings GameSettings => LocalModel.GameSettings;
        
        /// <summary>
        /// Remembers asset references already loaded so each asset is parsed once. Raw strings are
        /// not tracked, so loading the same text twice just overwrites rows that share an id.
        /// </summary>
        private static readonly List<TextAsset> AddedLocalizations = new List<TextAsset>();
        
        private static readonly LocalizationTable LocalizationTable = new LocalizationTable();

        [SerializeField]
        private List<TextAsset> _textAssetsLocalizations;
        
        public static void Init()
        {
            Instance._textAssetsLocalizations.ForEach(AddLocalization);
            
            // Clamps a saved index that may point past the current names list.
            GameSettings.Localization = ClampLocalization(CurrentLocalization);
        }

        public static void AddLocalization(TextAsset textAsset)
        {
            if (AddedLocalizations.Contains(textAsset))
            {
                return;
            }
            
            AddLocalization(textAsset.text);
            
            AddedLocalizations.Add(textAsset);
        }

        public static void AddLocalization(string text)
        {
            LocalizationUtil.LoadLocalizationTo(LocalizationTable, text);
        }

        public static string GetLocalizationFor(string id)
        {
            return GetLocalizationFor(id, Array.Empty<object>());
        }

        public static string GetLocalizationFor(string id, params object[] forFormat)
        {
            string localized = LocalizationTable.GetLocalization(id, CurrentLocalization);
            // Example: a row whose current column is "Hi {0}", looked up with forFormat ["Ann"],
            // gives "Hi Ann". With no arguments the braces stay as written.
            return forFormat.Length == 0 ? localized : string.Format(localized, forFormat);
        }

        public static string GetLocalizationId(FirebaseFail fail)
        {
            // Maps a Firebase failure to a localization id. Any failure not listed falls back to
            // "TryAgain".
            return fail switch
            {
                FirebaseFail.Unavailable => "cmn.NetworkError",
                #region Login
                FirebaseFail.InvalidEmail => "lnch.UseValidEmail",
                FirebaseFail.UserNotFound => "lnch.AccountNotRegistered",
                FirebaseFail.EmailAlreadyInUse => "lnch.AccountAlreadyRegistered",
                FirebaseFail.WrongPassword => "lnch.ReloginRequired",
                FirebaseFail.WeakPassword => "lnch.TryAnotherPassword",
                _ => "TryAgain"
                #endregion
            };
        }

        public static void ChangeLocalization(int localization)
        {
            GameSettings.Localization = ClampLocalization(localization);
            // Listeners are notified before the settings are saved.
            OnLocalizationChanged.Invoke();
            LocalModel.SaveGameSettings();
        }

        public static void ChangeLocalizations(IEnumerable<string> localizations)
        {
            // Localizations has no setter, so its contents are replaced in place.
            CollectionsUtil.ReplaceWith(Localizations, localizations);
            // The stored index is clamped again because a shorter list may leave it out of range.
            // The names event fires first, so the dropdown refills its options before it reselects
            // the value.
            GameSettings.Localization = ClampLocalization(CurrentLocalization);
            OnLocalizationsChanged.Invoke();
            OnLocalizationChanged.Invoke();
            LocalModel.SaveGameSettings();
        }

        private static int ClampLocalization(int localization)
        {
            // Only values at or past the end reset to 0. With 3 names, 5 becomes 0 while 2 stays
            // 2.
            return localization >= Localizations.Count ? 0 : localization;
        }
    }
}
