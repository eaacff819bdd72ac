using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Firebase;
using Firebase.Auth;
using Firebase.Firestore;
using PrinoNo.NativeLib.Runtime.Components;
using SelviVio.Runtime.App.Apps;
using SelviVio.Runtime.App.Screens.Launching.Events.Components;
using SelviVio.Runtime.Core.Models.Shared;
using SelviVio.Runtime.Core.Services.Firebase;
using TMPro;
using UnityEngine;
using Xunit;
using static Game.Tests.App.AppDriver;
using Object = UnityEngine.Object;

namespace Game.Tests.App
{
    /// <summary>
    /// UI-level tests of the launching flow: sign-up, log-in, password reset, profile info and
    /// photo, and the events list, driven by clicks against the stored Firebase data.
    /// </summary>
    public class LaunchingJobsTests : EngineTest
    {
        private const string Email = "ann@example.org";
        private const string Password = "secret1";
        private const string Message = "messagePopup/textContent";
        private const string Question = "confirmPopup/textContent";

        /// <summary>
        /// Creates a new app under a fresh GUID name on every access, so names never clash.
        /// Documents written through one instance are read back through another, so the tests rely
        /// on the store being shared between instances.
        /// </summary>
        private static FirebaseFirestore Server => FirebaseFirestore.GetInstance(FirebaseApp.Create(new AppOptions(), Guid.NewGuid().ToString()));

        /// <summary>
        /// Blocks until the write finishes, so the document exists before the next step runs.
        /// </summary>
        private static void Put(string path, Dictionary<string, object> fields) => Server.Document(path).SetAsync(fields).Wait();

        /// <summary>
        /// Blocks on the read. The whole document comes back as a field-name map.
        /// </summary>
        private static Dictionary<string, object> Stored(string path) =>
            Server.Document(path).GetSnapshotAsync().Result.ConvertTo<Dictionary<string, object>>();

        /// <summary>
        /// An account made earlier, its e-mail verified, with its stored info when a name is given.
        /// </summary>
        private static string NewAccount(string email, string name)
        {
            // The auth app is named after the e-mail. Marking it verified at once lets log-in pass
            // the check that ConfirmEmail_LogInIsRefusedUntilTheLinkIsFollowed shows failing
            // without it.
            FirebaseUser user = FirebaseAuth.GetAuth(FirebaseApp.Create(new AppOptions(), email)).CreateUserWithEmailAndPasswordAsync(email, Password).Result;
            FirebaseAuth.SetEmailVerified(email, true);
            // A null name leaves no account document at all. A log-in then treats that the same as
            // an empty name.
            if (name != null)
                Put("accounts/" + user.UserId, new Dictionary<string, object> { ["Name"] = name, ["Position"] = "", ["Company"] = "", ["CustomPhotoUrl"] = "" });
            return user.UserId;
        }

        /// <summary>
        /// The optional server step is handed to Boot unchanged. The language screen always comes
        /// first, so this gets past it to the welcome screen.
        /// </summary>
        private static void BootToWelcome(Action server = null)
        {
            Boot(server);
            Click("SelectLanguageScreen/buttonNext");
        }

        private static void LogIn(string email, string password)
        {
            Click("WelcomeScreen/buttonLogIn");
            // Fills the listed fields, then clicks the button given first.
            Fill("LogInScreen/buttonNext", ("LogInScreen/inputFieldEmail", email), ("LogInScreen/inputFieldPass", password));
        }

        private static string[] ShownEvents() =>
            Object.FindObjectsOfType<EventItem>().Select(e => e.transform.Find("textName").GetComponent<TMP_Text>().text).OrderBy(n => n).ToArray();

        private static void AssertEntered(int eventId)
        {
            Assert.Equal(eventId, SharedModel.EventId);
            // Passing true also finds an inactive LaunchingApp, so null here means it is gone, not
            // just hidden.
            Assert.Null(Object.FindObjectOfType<LaunchingApp>(true));
        }

        [Fact]
        public void SignUp_CreatesTheAccount_SendsTheLink_AndSavesTheUserInfo()
        {
            BootToWelcome();
            Click("WelcomeScreen/buttonSignUp");
            Click("togglePolicy");
            // The e-mail is padded with spaces, and the next screen shows it without them, so
            // input must be trimmed.
            Fill("SignUpEmailPassScreen/buttonNext", ("inputFieldEmail", " " + Email + " "), ("inputFieldPass", Password));

            Assert.Equal("SignUpConfirmEmailScreen", CurrentScreen);
            Assert.Equal("We have sent a link to " + Email + ".", Text("SignUpConfirmEmailScreen/textLocalizer"));

            Click("SignUpConfirmEmailScreen/buttonNext");
            Fill("SignUpUserInfoScreen/buttonNext", ("inputFieldName", "Ann"), ("inputFieldPosition", "Dev"), ("inputFieldCompany", "Acme"));

            Assert.Equal("ProfilePhotoScreen", CurrentScreen);
            Assert.Equal("Dev, Acme", Text("ProfilePhotoScreen/textInfo"));
            // The name is stored under the signed-in user's id, not under the e-mail.
            Assert.Equal("Ann", Stored("accounts/" + PrinoNo.FirebaseLib.Runtime.FirebaseWrapper.AuthUserId)["Name"]);
        }

        [Theory]
        [InlineData(" ", Password, true, "Please enter your e-mail.")]
        [InlineData(Email, " 12345 ", true, "The password needs at least 6 characters.")]
        [InlineData(Email, Password, false, "Please accept the privacy policy.")]
        [InlineData("taken@example.org", Password, true, "This e-mail is already registered.")]
        public void SignUp_AMissingFieldOrATakenEmail_KeepsTheFormWithAMessage(string email, string password, bool policy, string message)
        {
            // The taken account is created for every row, but only the last row signs up with its
            // e-mail.
            NewAccount("taken@example.org", null);
            BootToWelcome();
            Click("WelcomeScreen/buttonSignUp");
            if (policy) Click("togglePolicy");
            Fill("SignUpEmailPassScreen/buttonNext", ("inputFieldEmail", email), ("inputFieldPass", password));

            Assert.Equal(message, Text(Message));
            Assert.Equal("SignUpEmailPassScreen", CurrentScreen);
        }

        [Fact]
        public void ConfirmEmail_LogInIsRefusedUntilTheLinkIsFollowed()
        {
            BootToWelcome();
            Click("WelcomeScreen/buttonSignUp");
            Click("buttonGeneratePass");
            string generated = InputText("inputFieldPass");
            // The generated password is 8 characters long. Fill below leaves the password field
            // alone, so this password is the one registered.
            Assert.Equal(8, generated.Length);
            Click("togglePolicy");
            Fill("SignUpEmailPassScreen/buttonNext", ("inputFieldEmail", Email));
            Click("SignUpConfirmEmailScreen/buttonNext");
            Fill("SignUpUserInfoScreen/buttonNext", ("inputFieldName", "Ann"));
            // Back from the profile returns to the welcome screen, where LogIn starts.
            Click("ProfilePhotoScreen/buttonBack");

            LogIn(Email, generated);
            Assert.Equal("Try again", Text(Message));
            Click("messagePopup/buttonOk");
            Assert.Equal("LogInScreen", CurrentScreen);
            // A refused log-in must not leave a signed-in user behind.
            Assert.False(PrinoNo.FirebaseLib.Runtime.FirebaseWrapper.ExistAuthUser);

            FirebaseAuth.SetEmailVerified(Email, true);
            // The form is still filled, so sending it again after verification is enough.
            Click("LogInScreen/buttonNext");
            Assert.Equal("EventsScreen", CurrentScreen);
        }

        [Theory]
        [InlineData("Ann", "EventsScreen")]
        [InlineData("", "EditInfoScreen")]
        [InlineData(null, "EditInfoScreen")]
        public void LogIn_LeadsToTheEventsOnlyWithANamedAccount(string storedName, string screen)
        {
            NewAccount(Email, storedName);
            BootToWelcome();
            LogIn(Email, Password);

            Assert.Equal(screen, CurrentScreen);
        }

        [Theory]
        [InlineData(Email, "wrong12", "Wrong password. Try again?", "LogInScreen")]
        [InlineData("bob@example.org", Password, "No account with this e-mail. Sign up?", "SignUpEmailPassScreen")]
        public void LogIn_AWrongPasswordOrUnknownEmail_AsksToRetryOrToSignUp(string email, string password, string question, string screen)
        {
            NewAccount(Email, "Ann");
            BootToWelcome();
            LogIn(email, password);

            Assert.Equal(question, Text(Question));
            Click("confirmPopup/buttonYes");

            Assert.Equal(screen, CurrentScreen);
            // The e-mail typed at log-in is carried over to the next screen.
            Assert.Equal(email, InputText(screen + "/inputFieldEmail"));
            Assert.False(FirebaseService.ExistAuthUser);
        }

        [Theory]
        [InlineData(Email, Message, "We have sent a link to ann@example.org.")]
        [InlineData(" ", Message, "Please enter your e-mail.")]
        [InlineData("bob@example.org", Question, "No account with this e-mail. Sign up?")]
        public void PasswordReset_NeedsOnlyTheEmail_AndSendsTheLinkToAKnownOne(string email, string popup, string text)
        {
            NewAccount(Email, "Ann");
            BootToWelcome();
            Click("WelcomeScreen/buttonLogIn");
            // The password is emptied to show that a reset needs only the e-mail.
            Type("LogInScreen/inputFieldPass", "");
            Fill("LogInScreen/buttonResetPass", ("LogInScreen/inputFieldEmail", email));

            Assert.Equal(text, Text(popup));
            Assert.Equal("LogInScreen", CurrentScreen);
        }

        [Fact]
        public void EditInfo_RequiresAName_AndSavesWhatTheProfileShows()
        {
            string userId = NewAccount(Email, "Ann");
            BootToWelcome();
            LogIn(Email, Password);
            Assert.Equal("Profile", Text("EventsScreen/textBack"));
            Click("EventsScreen/buttonBack");
            Click("ProfilePhotoScreen/buttonEditInfo");
            Assert.Equal("Ann", InputText("EditInfoScreen/inputFieldName"));

            // A name made only of spaces is refused like an empty one.
            Fill("EditInfoScreen/buttonNext", ("EditInfoScreen/inputFieldName", "  "));
            Assert.Equal("Please enter your name.", Text(Message));
            Assert.Equal("EditInfoScreen", CurrentScreen);

            Fill("EditInfoScreen/buttonNext", ("EditInfoScreen/inputFieldName", "Anna"), ("EditInfoScreen/inputFieldCompany", "Acme"));
            Assert.Equal("ProfilePhotoScreen", CurrentScreen);
            Assert.Equal("Anna", Text("ProfilePhotoScreen/textName"));
            Assert.Equal("Acme", Text("ProfilePhotoScreen/textInfo"));
            Assert.Equal("Anna", Stored("accounts/" + userId)["Name"]);
        }

        [Fact]
        public void Events_AGuestSeesThePublicEvents_ReadsAboutOne_AndEntersIt()
        {
            BootToWelcome();
            Click("WelcomeScreen/buttonAsGuest");

            // A guest's back button reads "Back". A signed-in user's reads "Profile".
            Assert.Equal("Back", Text("EventsScreen/textBack"));
            Assert.Equal(new[] { "Demo", "Open Day" }, ShownEvents());
            Assert.False(IsShown("EventsScreen/toggles"));

            Click("eventItemPrefab(Clone)#2/buttonAbout");
            Assert.Equal("A short tour of the rooms.", Text("aboutEventSubview/textAbout"));
            Click("aboutEventSubview/buttonClose");

            Click("eventItemPrefab(Clone)#1/buttonGo");
            AssertEntered(40001);
        }

        [Fact]
        public void Events_AnInvitedPrivateEventAndTheDemos_AreSwitchedByTheToggles()
        {
            NewAccount(Email, "Ann");
            // The invitation is keyed by the account's e-mail, not by its user id.
            Put("accountsEvents/" + Email + "/events/40003", new Dictionary<string, object> { ["EventId"] = 40003L });
            BootToWelcome(() => Put("events/40003", new Dictionary<string, object>
            {
                ["EventId"] = 40003L, ["IsPrivate"] = true, ["IsActual"] = true, ["EventVersion"] = 1L, ["EventsGeneration"] = 1L,
                ["NameLocalizations"] = "evt.40003.Name\tBoard", ["ContentStepsAddress"] = "ContentSteps"
            }));
            LogIn(Email, Password);

            Assert.True(IsShown("EventsScreen/toggles"));
            // The demos are listed by default. The invited private event only appears after its
            // toggle.
            Assert.Equal(new[] { "Demo", "Open Day" }, ShownEvents());
            Click("EventsScreen/toggles/toggleEvents");
            Assert.Equal(new[] { "Board" }, ShownEvents());
            Click("EventsScreen/toggles/toggleDemo");
            Assert.Equal(new[] { "Demo", "Open Day" }, ShownEvents());
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Events_TheOnlyEvent_IsEnteredAtOnce_AfterTheProfileForAUser(bool user)
        {
            if (user) NewAccount(Email, "Ann");
            // Deleting events/40002 leaves a single event, which is entered without showing the
            // list. A signed-in user first passes the profile screen.
            BootToWelcome(() => Server.Document("events/40002").DeleteAsync().Wait());
            if (user)
            {
                LogIn(Email, Password);
                Assert.Equal("ProfilePhotoScreen", CurrentScreen);
                Click("ProfilePhotoScreen/buttonNext");
            }
            else Click("WelcomeScreen/buttonAsGuest");

            AssertEntered(40001);
        }

        [Fact]
        public void Events_AnOutdatedApp_IsSentToTheUpdateInsteadOfTheEvent()
        {
            // Uses Boot rather than BootToWelcome, because the update message shows over the
            // language screen. The launching document is looked up by platform.
            Boot(() => Put("launching/" + Application.platform, new Dictionary<string, object>
            {
                ["AppUrl"] = "https://example.org/download", ["AppVersions"] = new List<object> { "1.0.0" }
            }));
            Assert.Equal("A new version of the app is out. Please update it.", Text(Message));
            Assert.Equal("Download", Text("messagePopup/textButton"));
            // Clicking the background dismisses the message, and the app stays usable.
            Click("messagePopup/buttonBackground");
            Assert.False(IsShown("messagePopup"));

            Click("SelectLanguageScreen/buttonNext");
            Click("WelcomeScreen/buttonAsGuest");
            Click("eventItemPrefab(Clone)#1/buttonGo");

            Assert.Equal("A new version of the app is out. Please update it.", Text(Message));
            // Entering an event is refused: the events screen stays and LaunchingApp is not torn
            // down.
            Assert.Equal("EventsScreen", CurrentScreen);
            Assert.NotNull(Object.FindObjectOfType<LaunchingApp>());
        }

        private static void OpenAddPhoto()
        {
            NewAccount(Email, "Ann");
            BootToWelcome();
            LogIn(Email, Password);
            Click("EventsScreen/buttonBack");
            Click("ProfilePhotoScreen/buttonAddPhoto");
        }

        /// <summary>
        /// What the native file dialog hands back when a file with this content is picked (on this machine none is).
        /// </summary>
        private static void Choose(byte[] content)
        {
            string path = Path.Combine(Application.persistentDataPath, "chosen.png");
            File.WriteAllBytes(path, content);
            var chooser = Object.FindObjectOfType<NativeFileChooser>();
            // OnChosen is a private field read by name. Renaming it breaks this helper only at run
            // time.
            var onChosen = (Action<string>)typeof(NativeFileChooser).GetField("OnChosen", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(chooser);
            onChosen(path);
            // Gives the app the frames it needs to react to the chosen file.
            EngineLoop.Frames(FramesPerAction);
        }

        [Fact]
        public void ProfilePhoto_NoCameraNoFileOrNotAnImage_LeavesThePhotoUnset()
        {
            OpenAddPhoto();
            Click("addPhotoSubview/buttonCamera");
            Assert.Equal("No access to the camera. Please allow it in the settings.", Text(Message));
            Click("messagePopup/buttonOk");

            // The file dialog is closed with an empty line: nothing is chosen.
            Console.SetIn(new StringReader(Environment.NewLine));
            Click("addPhotoSubview/fileChooser");
            Assert.False(IsShown("cropTexturePopup"));
            Assert.True(IsShown("addPhotoSubview"));

            // Three bytes that are neither PNG nor JPG.
            Choose(new byte[] { 1, 2, 3 });
            Assert.Equal("Please choose a PNG or JPG image.", Text(Message));
            Assert.False(IsShown("cropTexturePopup"));

            Click("addPhotoSubview/buttonCancel");
            Assert.False(IsShown("addPhotoSubview"));
            Assert.True(IsShown("ProfilePhotoScreen/buttonAddPhoto"));
        }

        [Fact]
        public void ProfilePhoto_AChosenImage_IsCroppedUploadedAndCanBeDeleted()
        {
            OpenAddPhoto();
            // Any valid PNG is enough to reach the crop popup.
            Choose(new Texture2D(300, 200).EncodeToPNG());
            Assert.True(IsShown("cropTexturePopup"));
            Click("cropTexturePopup/buttonOk");

            Assert.False(IsShown("addPhotoSubview"));
            Assert.StartsWith("https://", FirebaseService.Account.CustomPhotoUrl);
            Assert.True(IsShown("ProfilePhotoScreen/buttonDeletePhoto"));

            Click("ProfilePhotoScreen/buttonDeletePhoto");
            Assert.Equal("Delete the photo?", Text(Question));
            Click("confirmPopup/buttonYes");
            // Deleting stores an empty URL, not null.
            Assert.Equal("", FirebaseService.Account.CustomPhotoUrl);
            Assert.True(IsShown("ProfilePhotoScreen/buttonAddPhoto"));
        }
    }
}
