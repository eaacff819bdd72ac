/*
 * Runs the program end to end through AppDriver, GameDriver and the start's console. Run passes
 * each line to Start.Program.Run and throws away its output. LogIn boots and logs in as far as the
 * events list. OpenActivity opens the admin panel with O and clicks through to one activity's
 * settings. Tests then check the active screens, the character's position and room, documents on
 * the server, and the text that Start.Program.Show returns.
 */
using System;
using System.IO;
using SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Settings;
using SelviVio.Runtime.Activities.Modules.Snowballs.Entities;
using SelviVio.Runtime.App.Modules.Character;
using SelviVio.Runtime.App.Screens.Game.Admin.Subviews;
using SelviVio.Runtime.App.Screens.Game.Gameplay;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Modules.Navigation;
using SelviVio.Runtime.Core.Services.Firebase;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.App.AppDriver;
using static Game.Tests.App.GameDriver;
using Object = UnityEngine.Object;

namespace Game.Tests.App
{
    /// <summary>
    /// The jobs that rest on the start's own part: the shipped accounts, the file dialog and the web requests that
    /// the machine answers, and the console's input forms (held keys and chords, pointer clicks, line breaks, sliders).
    /// </summary>
    public class ConsoleJobsTests : EngineTest
    {
        /// <summary>
        /// Lobby and Expo are compared with NavigationModule.RoomId. Theme is the activity id in
        /// the stored settings document's path.
        /// </summary>
        private const int Lobby = 1, Expo = 3, Theme = 6;

        /// <summary>
        /// Runs console commands as the start reads them.
        /// </summary>
        private static void Run(params string[] lines)
        {
            // TextWriter.Null throws away whatever the command prints.
            foreach (string line in lines) Start.Program.Run(line, TextWriter.Null);
        }

        /// <summary>
        /// Logs in with a shipped account (README), as far as the list of events.
        /// </summary>
        private static void LogIn(string email, string password)
        {
            Boot();
            Click("SelectLanguageScreen/buttonNext");
            Click("WelcomeScreen/buttonLogIn");
            Fill("LogInScreen/buttonNext", ("LogInScreen/inputFieldEmail", email), ("LogInScreen/inputFieldPass", password));
        }

        private static void OpenActivity(string settings)
        {
            Press(KeyCode.O);
            Run("click buttonActivitiesDefault", "click " + settings);
        }

        [Theory]
        [InlineData("user@example.org", "user1234", false)]
        [InlineData("admin@example.org", "admin1234", true)]
        public void ShippedAccounts_LogIn_OnlyTheAdminOpensThePanel(string email, string password, bool admin)
        {
            LogIn(email, password);
            Click("eventItemPrefab(Clone)#1/buttonGo");
            Click("BadgeScreen/togglePolicy");
            Click("BadgeScreen/buttonNext");
            Click("selectModeSubview/buttonPredefinedMode");
            Click("predefinedAvatarSubview/buttonNext");
            // Gives the game time to connect before the admin key is pressed.
            Wait(ConnectingSeconds);
            Press(KeyCode.O);

            Assert.NotNull(ActiveScreen<GameplayScreen>());
            // Both accounts reach gameplay, but only the admin's O opens the admin panel.
            Assert.Equal(admin, ActiveSubview<AdminParentSubview>() != null);
        }

        [Fact]
        public void ProfilePhoto_AFileChosenInTheDialog_IsCroppedUploadedAndShownFromItsDownloadUrl()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            File.WriteAllBytes(file, new Texture2D(200, 160).EncodeToPNG());
            // The file chooser reads its path from console input. The real input is kept so it can
            // be put back.
            TextReader input = Console.In;
            LogIn("user@example.org", "user1234");
            Click("EventsScreen/buttonBack");
            Click("ProfilePhotoScreen/buttonAddPhoto");
            try
            {
                Console.SetIn(new StringReader(file + "\n"));
                Run("click addPhotoSubview/fileChooser");
            }
            finally
            {
                // The input is restored and the temp file deleted even if the click throws. The
                // crop afterwards still works, so the chooser has already read the file.
                Console.SetIn(input);
                File.Delete(file);
            }
            Run("click cropTexturePopup/buttonOk", "wait 1");

            Assert.StartsWith("https://storage.invalid/", FirebaseService.Account.CustomPhotoUrl);
            Texture photo = Start.Program.Find("ProfilePhotoScreen/loadingHelper/rawImageFitter/rawImage").GetComponent<RawImage>().texture;
            // The 200×160 source ends up as a 128×128 photo.
            Assert.Equal((128, 128), (photo.width, photo.height));
        }

        [Fact]
        public void Keys_HeldTogether_WalkTheCharacterDiagonallyIntoAnotherRoom()
        {
            EnterGame();
            Vector3 start = CharacterModule.GetMyLocalCharacter().transform.position;
            Assert.Equal(Lobby, NavigationModule.RoomId);

            // Holds W and A together. The walk then has to go more than 30 units along +z and −x,
            // ending in the Expo room.
            Run("key W+A 25");

            Vector3 walked = CharacterModule.GetMyLocalCharacter().transform.position - start;
            Assert.True(walked.z > 30f && walked.x < -30f, walked.ToString());
            Assert.Equal(Expo, NavigationModule.RoomId);
        }

        [Fact]
        public void Click_OnTheSnowballLauncher_PressesAndReleasesIt_AndTheBallIsThrownForward()
        {
            EnterGame(Roles(PlayerRoleIds.ActivitiesAdmin));
            OpenActivity("itemPrefab#11/buttonSettings");
            // Sends the launcher's settings, closes them, wakes the activity, waits a second and
            // closes the admin panel, leaving the launcher on the gameplay screen.
            Run("click SnowballsSettingsSubview/buttonSend", "click SnowballsSettingsSubview/buttonBackground", "click itemPrefab#11/buttonWakeUp",
                "wait 1", "click adminParentSubview/buttonBackground");
            Transform character = CharacterModule.GetMyLocalCharacter().transform;
            Transform ball = character.GetComponentInChildren<SnowballsEntity>().transform.Find("snowball1");

            // Show lists the launcher as something a pointer click can reach.
            Assert.Contains("pointer  GameplayScreen/SnowballLauncherShown/SnowballLauncher (SnowballLauncher)", Start.Program.Show());
            Run("click SnowballLauncher", "wait 1.6");

            Assert.True(ball.gameObject.activeSelf);
            // The dot product with the character's forward vector shows the ball ended more than
            // one unit in front of the character.
            Assert.True(Vector3.Dot(ball.position - character.position, character.forward) > 1f);
        }

        [Fact]
        public void Type_ALineBreak_GivesTheThemesOneALine()
        {
            EnterGame(Roles(PlayerRoleIds.ActivitiesAdmin));
            OpenActivity("itemPrefab#7/buttonSettings");
            // The doubled backslash in the source means the console gets a literal backslash-n,
            // which it types as a line break; each line then becomes one theme.
            Run("type ThemeSettingsSubview/inputFieldTitle Topic", "type ThemeSettingsSubview/inputFieldIndexOffset 1",
                "type ThemeSettingsSubview/inputFieldThemes Cats\\nDogs", "click ThemeSettingsSubview/buttonSend");

            // Reads the stored settings back from the server's document for this event and
            // activity and converts it to ThemeSettings.
            var stored = Server.Document("eventsRelated/" + EventId + "/activities/" + Theme + "/data/1").GetSnapshotAsync().Result.ConvertTo<ThemeSettings>();
            Assert.Equal(new[] { "Cats", "Dogs" }, stored.Themes);
        }

        [Fact]
        public void Type_ANumberIntoTheRotationSlider_TurnsTheAvatar()
        {
            EnterAvatars();
            Click("selectModeSubview/buttonPredefinedMode");

            // Typing a number into the slider sets its value, which turns the preview.
            Run("type predefinedAvatarSubview/rotationSlider 0.5");

            Assert.Contains("preview  predefinedAvatarSubview: turned -0.5", Start.Program.Show());
        }

        [Fact]
        public void Show_TellsTheCharactersStateAndGesture()
        {
            EnterGame();
            // These two number keys must give the hand-up state and the wave gesture that Show
            // reports.
            Run("key Alpha6", "key Alpha9");
            Assert.Contains("in room Lobby, HandUp, gesture Wave", Start.Program.Show());
        }
    }
}
