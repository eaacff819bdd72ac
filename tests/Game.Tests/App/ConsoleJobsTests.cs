using SelviVio.Runtime.App.Screens.Game.Admin.Subviews;
using SelviVio.Runtime.App.Screens.Game.Gameplay;
using UnityEngine;
using Xunit;
using static Game.Tests.App.AppDriver;
using static Game.Tests.App.GameDriver;

namespace Game.Tests.App
{
    /// <summary>
    /// The jobs that rest on the start's own part: the shipped accounts and the console's input forms.
    /// </summary>
    public class ConsoleJobsTests : EngineTest
    {
        /// <summary>
        /// Logs in with a shipped account (README) and goes into the first event's world with a preset avatar.
        /// </summary>
        private static void EnterAs(string email, string password)
        {
            Boot();
            Click("SelectLanguageScreen/buttonNext");
            Click("WelcomeScreen/buttonLogIn");
            Fill("LogInScreen/buttonNext", ("LogInScreen/inputFieldEmail", email), ("LogInScreen/inputFieldPass", password));
            Click("eventItemPrefab(Clone)#1/buttonGo");
            Click("BadgeScreen/togglePolicy");
            Click("BadgeScreen/buttonNext");
            Click("selectModeSubview/buttonPredefinedMode");
            Click("predefinedAvatarSubview/buttonNext");
            Wait(ConnectingSeconds);
        }

        [Theory]
        [InlineData("user@example.org", "user1234", false)]
        [InlineData("admin@example.org", "admin1234", true)]
        public void ShippedAccounts_LogIn_OnlyTheAdminOpensThePanel(string email, string password, bool admin)
        {
            EnterAs(email, password);
            Press(KeyCode.O);

            Assert.NotNull(ActiveScreen<GameplayScreen>());
            Assert.Equal(admin, ActiveSubview<AdminParentSubview>() != null);
        }
    }
}
