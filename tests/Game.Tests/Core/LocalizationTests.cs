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
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Core
{
    public class LocalizationTests : EngineTest, IDisposable
    {
        public LocalizationTests() => ResetLanguages();

        void IDisposable.Dispose()
        {
            ResetLanguages();
            Dispose();
        }

        private static void ResetLanguages()
        {
            LocalizationModule.ChangeLocalizations(WhiteLabelValues.DefaultLocalizations);
            LocalizationModule.ChangeLocalization(0);
        }

        [Theory]
        [InlineData("t1.hello", 0, "Hello")]
        [InlineData("t1.hello", 1, "Привіт")]
        [InlineData("t1.only", 1, "Only")]
        [InlineData("t1.bare", 0, "t1.bare")]
        [InlineData("t1.unknown", 1, "t1.unknown")]
        public void Lookup_TakesTheLanguageColumn_FallsBackToTheFirstText_OrGivesTheId(string id, int language, string expected)
        {
            LocalizationModule.AddLocalization("t1.hello\tHello\tПривіт\nt1.only\tOnly\nt1.bare\n");
            LocalizationModule.ChangeLocalization(language);

            Assert.Equal(expected, LocalizationModule.GetLocalizationFor(id));
        }

        [Fact]
        public void LaterRowsReplaceEarlierOnes_ButARepeatedAssetIsLoadedOnce()
        {
            var asset = new TextAsset("t2.key\tfirst");
            LocalizationModule.AddLocalization(asset);
            LocalizationModule.AddLocalization("t2.key\tsecond");
            LocalizationModule.AddLocalization(asset);

            Assert.Equal("second", LocalizationModule.GetLocalizationFor("t2.key"));
        }

        [Fact]
        public void Arguments_AreFormattedIn_AndWithoutThemBracesStayRaw()
        {
            LocalizationModule.AddLocalization("t3.left\t{0} of {1} left\nt3.bad\tBroken {x}");

            Assert.Equal("{0} of {1} left", LocalizationModule.GetLocalizationFor("t3.left"));
            Assert.Equal("2 of 5 left", LocalizationModule.GetLocalizationFor("t3.left", 2, 5));
            Assert.Equal("Broken {x}", LocalizationModule.GetLocalizationFor("t3.bad"));
            Assert.Throws<FormatException>(() => LocalizationModule.GetLocalizationFor("t3.bad", 1));
        }

        [Theory]
        [InlineData(FirebaseFail.Unavailable, "cmn.NetworkError")]
        [InlineData(FirebaseFail.InvalidEmail, "lnch.UseValidEmail")]
        [InlineData(FirebaseFail.UserNotFound, "lnch.AccountNotRegistered")]
        [InlineData(FirebaseFail.EmailAlreadyInUse, "lnch.AccountAlreadyRegistered")]
        [InlineData(FirebaseFail.WrongPassword, "lnch.ReloginRequired")]
        [InlineData(FirebaseFail.WeakPassword, "lnch.TryAnotherPassword")]
        [InlineData(FirebaseFail.PermissionDenied, "TryAgain")]
        [InlineData(FirebaseFail.Unknown, "TryAgain")]
        public void FirebaseFails_MapToTheirMessageIds(FirebaseFail fail, string expected)
        {
            Assert.Equal(expected, LocalizationModule.GetLocalizationId(fail));
        }

        [Theory]
        [InlineData(1, 1)]
        [InlineData(2, 0)]
        public void ChangeLocalization_ClampsOverflow_NotifiesAndKeepsTheChoice(int requested, int expected)
        {
            var seen = new List<int>();
            Action handler = () => seen.Add(LocalizationModule.CurrentLocalization);
            LocalizationModule.OnLocalizationChanged += handler;
            try
            {
                LocalizationModule.ChangeLocalization(requested);
            }
            finally
            {
                LocalizationModule.OnLocalizationChanged -= handler;
            }

            Assert.Equal(new[] { expected }, seen);
            var saved = new GameSettingsData();
            saved.DeserializeBytes(Convert.FromBase64String(PlayerPrefs.GetString(LocalModel.GameSettings.Key)));
            Assert.Equal(expected, saved.Localization);
        }

        [Theory]
        [InlineData(new[] { "Deutsch" }, 0)]
        [InlineData(new[] { "Deutsch", "Français", "Español" }, 1)]
        public void ChangeLocalizations_ReplacesTheList_ListEventBeforeChoiceEvent(string[] languages, int expected)
        {
            LocalizationModule.ChangeLocalization(1);
            var events = new List<string>();
            Action onList = () => events.Add("list");
            Action onChoice = () => events.Add("choice " + LocalizationModule.CurrentLocalization);
            LocalizationModule.OnLocalizationsChanged += onList;
            LocalizationModule.OnLocalizationChanged += onChoice;
            try
            {
                LocalizationModule.ChangeLocalizations(languages);
            }
            finally
            {
                LocalizationModule.OnLocalizationsChanged -= onList;
                LocalizationModule.OnLocalizationChanged -= onChoice;
            }

            Assert.Equal(languages, LocalizationModule.Localizations);
            Assert.Equal(new[] { "list", "choice " + expected }, events);
        }

        [Fact]
        public void Init_LoadsTheModulesTables_AndResetsAStoredChoiceOutOfRange()
        {
            NewObject("Modules").AddComponent<LocalizationModule>()
                .Set("_textAssetsLocalizations", new List<TextAsset> { new TextAsset("t7.key\tOne\tОдин") });
            LocalModel.GameSettings.Localization = 7;

            LocalizationModule.Init();

            Assert.Equal(0, LocalizationModule.CurrentLocalization);
            Assert.Equal("One", LocalizationModule.GetLocalizationFor("t7.key"));
        }

        [Fact]
        public void TextLocalizer_UsesTheLabelAsId_AndFollowsTheLanguageOnlyWhileEnabled()
        {
            LocalizationModule.AddLocalization("t8.title\tTitle\tЗаголовок\nt8.count\t{0} users\t{0} людей");
            var go = NewObject("Label", null, false);
            var text = go.AddComponent<Text>();
            text.text = "t8.title";
            var localizer = go.AddComponent<TextLocalizer>().Set("_text", text);

            go.SetActive(true);
            Assert.Equal("Title", text.text);
            LocalizationModule.ChangeLocalization(1);
            Assert.Equal("Заголовок", text.text);

            localizer.ChangeId("t8.count", 3);
            Assert.Equal("3 людей", text.text);

            go.SetActive(false);
            LocalizationModule.ChangeLocalization(0);
            Assert.Equal("3 людей", text.text);
            go.SetActive(true);
            Assert.Equal("3 users", text.text);
        }

        [Fact]
        public void LanguageDropdown_ListsLanguages_ShowsTheCurrentOne_AndChangesIt()
        {
            LocalizationModule.ChangeLocalization(1);
            var go = NewObject("Dropdown", null, false);
            var dropdown = go.AddComponent<TMP_Dropdown>();
            go.AddComponent<LocalizationDropdownHelper>().Set("_dropdown", dropdown);
            go.SetActive(true);

            EngineLoop.Frames(2);
            Assert.Equal(WhiteLabelValues.DefaultLocalizations, dropdown.options.Select(o => o.text));
            Assert.Equal(1, dropdown.value);

            dropdown.value = 0;
            Assert.Equal(0, LocalizationModule.CurrentLocalization);

            LocalizationModule.ChangeLocalizations(new[] { "A", "B", "C" });
            Assert.Equal(new[] { "A", "B", "C" }, dropdown.options.Select(o => o.text));
        }
    }
}
