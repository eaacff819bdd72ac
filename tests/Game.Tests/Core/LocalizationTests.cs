/*
 * Tests the localization module's tables and its language choice. Tab-separated rows map an id to
 * one text per language column. The tests check lookups, formatting, Firebase failure ids, saving
 * the choice and the language dropdown. Each test starts and ends with the default language list
 * and the first language. List and choice events are logged in order so a test can assert exactly
 * what was raised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Tests.CoreLib;
using PrinoNo.FirebaseLib.Runtime.Model.Enumerations;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Local;
using SelviVio.Runtime.Core.Models.Local.Data;
using SelviVio.Runtime.Core.Modules.Localization;
using SelviVio.Runtime.Core.Modules.Localization.Components.Helpers;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests.Core
{
    public class LocalizationTests : EngineTest, IDisposable
    {
        /// <summary>
        /// Logs one entry per raised event. A choice entry carries the language in effect when it
        /// was raised.
        /// </summary>
        private readonly List<string> _events = new List<string>();

        public LocalizationTests()
        {
            ResetLanguages();
            LocalizationModule.OnLocalizationsChanged += OnList;
            LocalizationModule.OnLocalizationChanged += OnChoice;
        }

        void IDisposable.Dispose()
        {
            LocalizationModule.OnLocalizationsChanged -= OnList;
            LocalizationModule.OnLocalizationChanged -= OnChoice;
            ResetLanguages();
            Dispose();
        }

        private void OnList() => _events.Add("list");
        private void OnChoice() => _events.Add("choice " + LocalizationModule.CurrentLocalization);

        private static void ResetLanguages()
        {
            LocalizationModule.ChangeLocalizations(WhiteLabelValues.DefaultLocalizations);
            // The first language is chosen after the list is set, so a reset also logs a choice;
            // tests that count events clear the log first.
            LocalizationModule.ChangeLocalization(0);
        }

        /// <summary>
        /// hello has two languages, only has just the first column, and bare has no text at all.
        /// Language 1 falls back to the first text when its own is absent, and an id with no text
        /// or no row returns the id itself.
        /// </summary>
        [Theory]
        [InlineData("t1.hello", 0, "Hello")]
        [InlineData("t1.hello", 1, "Привіт")]
        [InlineData("t1.only", 1, "Only")]
        [InlineData("t1.bare", 0, "t1.bare")]
        [InlineData("t1.unknown", 1, "t1.unknown")]
        public void Lookup_LanguageColumn_FirstTextFallback_OrTheId(string id, int language, string expected)
        {
            LocalizationModule.AddLocalization("t1.hello\tHello\tПривіт\nt1.only\tOnly\nt1.bare\n");
            LocalizationModule.ChangeLocalization(language);

            Assert.Equal(expected, LocalizationModule.GetLocalizationFor(id));
        }

        [Fact]
        public void LaterRowsWin_RepeatedAssetLoadsOnce()
        {
            // The same asset added twice loads only once, so its first row does not overwrite the
            // later string row.
            var asset = new TextAsset("t2.key\tfirst");
            LocalizationModule.AddLocalization(asset);
            LocalizationModule.AddLocalization("t2.key\tsecond");
            LocalizationModule.AddLocalization(asset);

            Assert.Equal("second", LocalizationModule.GetLocalizationFor("t2.key"));
        }

        [Fact]
        public void ArgumentsAreFormatted_WithoutThemBracesStayRaw()
        {
            // Without arguments the text is returned raw, so a bad brace is harmless. With
            // arguments string formatting applies, and {x} throws FormatException.
            LocalizationModule.AddLocalization("t3.left\t{0} of {1} left\nt3.bad\tBroken {x}");

            Assert.Equal("{0} of {1} left", LocalizationModule.GetLocalizationFor("t3.left"));
            Assert.Equal("2 of 5 left", LocalizationModule.GetLocalizationFor("t3.left", 2, 5));
            Assert.Equal("Broken {x}", LocalizationModule.GetLocalizationFor("t3.bad"));
            Assert.Throws<FormatException>(() => LocalizationModule.GetLocalizationFor("t3.bad", 1));
        }

        [Theory]
        [InlineData(FirebaseFail.Unavailable, "cmn.NetworkError")]
        [InlineData(FirebaseFail.InvalidEmail, "lnch.UseValidEmail")]
        [InlineData(FirebaseFail.WeakPassword, "lnch.TryAnotherPassword")]
        [InlineData(FirebaseFail.PermissionDenied, "TryAgain")]
        public void FirebaseFails_MapToTheirMessageIds(FirebaseFail fail, string expected)
        {
            Assert.Equal(expected, LocalizationModule.GetLocalizationId(fail));
        }

        /// <summary>
        /// Index 1 is kept, while 2 is out of range and falls back to 0, so the default list is
        /// expected to hold two languages.
        /// </summary>
        [Theory]
        [InlineData(1, 1)]
        [InlineData(2, 0)]
        public void ChangeLocalization_ClampsOverflow_NotifiesAndSaves(int requested, int expected)
        {
            _events.Clear();
            LocalizationModule.ChangeLocalization(requested);

            // Exactly one choice event is raised and no list event.
            Assert.Equal(new[] { "choice " + expected }, _events);
            var saved = new GameSettingsData();
            // Settings are kept in PlayerPrefs as Base64 of the serialized bytes, so they are
            // decoded and deserialized to read the saved index.
            saved.DeserializeBytes(Convert.FromBase64String(PlayerPrefs.GetString(LocalModel.GameSettings.Key)));
            Assert.Equal(expected, saved.Localization);
        }

        [Fact]
        public void Init_LoadsTables_AndResetsAnOutOfRangeChoice()
        {
            // Set fills the component's private asset list before Init, which loads it.
            NewObject("Modules").AddComponent<LocalizationModule>()
                .Set("_textAssetsLocalizations", new List<TextAsset> { new TextAsset("t7.key\tOne\tОдин") });
            // 7 is outside the language list, so Init resets it to 0.
            LocalModel.GameSettings.Localization = 7;

            LocalizationModule.Init();

            Assert.Equal(0, LocalizationModule.CurrentLocalization);
            Assert.Equal("One", LocalizationModule.GetLocalizationFor("t7.key"));
        }

        [Fact]
        public void Dropdown_ShowsAndChangesTheLanguage_RebuildsOnNewList()
        {
            LocalizationModule.ChangeLocalization(1);
            // Created inactive so the helper gets its dropdown before it activates. Two frames
            // then let it fill the options and the value.
            var go = NewObject("Dropdown", null, false);
            var dropdown = go.AddComponent<TMP_Dropdown>();
            go.AddComponent<LocalizationDropdownHelper>().Set("_dropdown", dropdown);
            go.SetActive(true);
            EngineLoop.Frames(2);
            Assert.Equal(1, dropdown.value);

            // Setting value raises the dropdown's change, which the helper forwards to
            // ChangeLocalization.
            dropdown.value = 0;
            Assert.Equal(0, LocalizationModule.CurrentLocalization);

            LocalizationModule.ChangeLocalization(1);
            _events.Clear();
            // A one-entry list puts the current index 1 out of range, so the change logs the list
            // and then a choice of 0. The dropdown's options are rebuilt from the new list.
            LocalizationModule.ChangeLocalizations(new[] { "Deutsch" });
            Assert.Equal(new[] { "Deutsch" }, dropdown.options.Select(o => o.text));
            Assert.Equal(new[] { "list", "choice 0" }, _events);
        }
    }
}
