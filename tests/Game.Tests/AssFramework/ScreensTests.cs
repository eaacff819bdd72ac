/*
 * Tests screen navigation under DefaultScreensManager. The constructor builds an App root with the
 * manager and two child screens, Settings starting inactive, and then calls Init. Each screen
 * finds its manager through GetComponentInParent. The tests show that Show and Hide by type reach
 * inactive screens, that Go swaps screens, that HideAll copes with a destroyed screen, and that a
 * screen created after Init is not found.
 */
using System;
using PrinoNo.AssFramework.Runtime.App.Screens;
using PrinoNo.AssFramework.Runtime.App.Screens.ScreensManager;
using UnityEngine;
using Xunit;

namespace Game.Tests.AssFramework
{
    public class ScreensTests : EngineTest
    {
        private class HomeScreen : BaseScreen
        {
            /// <summary>
            /// The manager is looked up in the parent hierarchy each time it is accessed.
            /// </summary>
            protected override IScreensManager ScreensManager => GetComponentInParent<IScreensManager>();
            public void GoToSettings() => Go<SettingsScreen>();
        }

        private class SettingsScreen : BaseScreen
        {
            protected override IScreensManager ScreensManager => GetComponentInParent<IScreensManager>();
        }

        /// <summary>
        /// A separate subtype, so its lookup cannot match the Settings screen created before Init.
        /// </summary>
        private class LateScreen : SettingsScreen { }

        private readonly DefaultScreensManager _manager;
        private readonly HomeScreen _home;
        private readonly SettingsScreen _settings;

        public ScreensTests()
        {
            var root = NewObject("App");
            _manager = root.AddComponent<DefaultScreensManager>();
            _home = NewObject("Home", root.transform).AddComponent<HomeScreen>();
            _settings = NewObject("Settings", root.transform, false).AddComponent<SettingsScreen>();
            // Init runs only after both screens exist; the last test shows that screens created
            // later are not registered.
            _manager.Init();
        }

        [Fact]
        public void ShowAndHideByType_ReachInactiveScreens()
        {
            _manager.Show<SettingsScreen>();
            _manager.Hide<HomeScreen>();

            Assert.True(_settings.gameObject.activeSelf);
            Assert.False(_home.gameObject.activeSelf);
        }

        [Fact]
        public void Go_HidesCurrentAndShowsTarget()
        {
            _home.GoToSettings();

            Assert.False(_home.gameObject.activeSelf);
            Assert.True(_settings.gameObject.activeSelf);
        }

        [Fact]
        public void HideAll_HidesEveryScreen_AndSkipsDestroyedOnes()
        {
            _manager.Show<SettingsScreen>();
            // DestroyImmediate removes Home at once rather than at the end of the frame, so
            // HideAll runs with a destroyed entry.
            UnityEngine.Object.DestroyImmediate(_home.gameObject);

            _manager.HideAll();

            Assert.False(_settings.gameObject.activeSelf);
        }

        [Fact]
        public void ScreenAddedAfterInit_IsNotFound()
        {
            NewObject("Late", _manager.transform, false).AddComponent<LateScreen>();

            // Showing a type the manager never registered is expected to throw
            // NullReferenceException.
            Assert.Throws<NullReferenceException>(() => _manager.Show<LateScreen>());
        }
    }
}
