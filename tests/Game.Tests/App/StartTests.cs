/*
 * Boots the app with Startup.Boot, runs three frames and checks which launching screen exists;
 * FirebaseApp.Offline chooses between the connected path and the failing one with its retry.
 */
using Firebase;
using SelviVio.Runtime.App.Modules.Launcher;
using SelviVio.Runtime.App.Screens.Launching.SelectLanguage;
using SelviVio.Runtime.App.Screens.Launching.Start;
using SelviVio.Runtime.App.Subviews.Popups;
using Start;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.App
{
    public class StartTests : EngineTest
    {
        /// <summary>
        /// True when an active instance of T exists, since FindObjectOfType skips inactive objects.
        /// </summary>
        private static bool IsShown<T>() where T : MonoBehaviour => Object.FindObjectOfType<T>() != null;

        [Fact]
        public void Boot_ShowsTheStartScreenThenTheLanguageScreenOnceTheLaunchingDataArrives()
        {
            Startup.Boot();
            EngineLoop.Frames(3);

            Assert.True(IsShown<SelectLanguageScreen>());
            Assert.False(IsShown<StartScreen>());
            Assert.True(LauncherModule.IsAppActual);
        }

        [Fact]
        public void Boot_Offline_KeepsTheStartScreenWithTheNetworkMessageUntilTryAgainSucceeds()
        {
            Startup.Boot();
            // Offline is set after Boot but before any frame runs, so the launch cannot reach the
            // server.
            FirebaseApp.Offline = true;
            EngineLoop.Frames(3);

            Assert.True(IsShown<StartScreen>());
            Transform message = BasicPopups.Message.transform;
            Assert.Equal("No connection to the server.", message.Find("textContent").GetComponent<TMP_Text>().text);

            // Going back online before OK is pressed lets the retry succeed; the click goes
            // straight to the button's pointer handler.
            FirebaseApp.Offline = false;
            message.Find("buttonOk").GetComponent<Button>().OnPointerClick(new PointerEventData(EventSystem.current));
            EngineLoop.Frames(3);

            Assert.True(IsShown<SelectLanguageScreen>());
        }
    }
}
