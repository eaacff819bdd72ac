/*
 * Drives the program through its screens as a user would, then checks the result in the scenes,
 * the models, the device's PlayerPrefs and the server's documents. Each test first calls
 * EnterBadge, EnterAvatars or EnterGame from GameDriver. Those calls boot the program and walk it
 * to a starting point, and the test then goes on with clicks, typing and key presses. The private
 * helpers read back what the program kept: the saved avatar's materials, the bytes written for a
 * later run, and the input of the badge page. Every action lets frames pass before the next
 * assertion, so the screens' handlers have run by the time a value is checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras;
using PrinoNo.AssFramework.Runtime.App.Modules.Config;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.Enumerations;
using SelviVio.Runtime.App.Apps;
using SelviVio.Runtime.App.Modules.Character;
using SelviVio.Runtime.App.Screens.Avatars.AvatarCustomization.Components;
using SelviVio.Runtime.App.Screens.Avatars.AvatarCustomization.Subviews;
using SelviVio.Runtime.App.Screens.Game.Admin;
using SelviVio.Runtime.App.Screens.Game.Chat;
using SelviVio.Runtime.App.Screens.Game.Connecting;
using SelviVio.Runtime.App.Screens.Game.Gameplay;
using SelviVio.Runtime.App.Screens.Game.Gameplay.Subviews.Actions;
using SelviVio.Runtime.App.Screens.Game.Gameplay.Subviews.Eye;
using SelviVio.Runtime.App.Screens.Game.Gameplay.Subviews.OtherUser;
using SelviVio.Runtime.App.Screens.Game.Gameplay.Subviews.Selfie;
using SelviVio.Runtime.App.Screens.Game.Gameplay.Subviews.Tutorial;
using SelviVio.Runtime.App.Screens.Preparing.Badge.Components;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Local;
using SelviVio.Runtime.Core.Models.Local.Data;
using SelviVio.Runtime.Core.Models.Shared;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Configs;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Services.PhotonChat.Model.Utils;
using SelviVio.Runtime.Core.Systems.Communication.Model.Data;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Local;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;
using Start;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.App.AppDriver;
using static Game.Tests.App.GameDriver;
using Object = UnityEngine.Object;

namespace Game.Tests.App
{
    /// <summary>
    /// Tests share no setup of their own: each one reaches its starting point only through the
    /// GameDriver entry calls.
    /// </summary>
    public class GameJobsTests : EngineTest
    {
        /// <summary>
        /// Path of the message popup's text, which the badge screen fills when it refuses to go on.
        /// </summary>
        private const string Message = "messagePopup/textContent";

        /// <summary>
        /// FindObjectsOfType returns objects in no set order, so the previews are sorted by sibling
        /// index and `index` is the 0-based position as laid out. ElementAt throws if fewer
        /// previews are shown. The frames that follow let the toggle's handlers apply the choice
        /// before the caller's next click.
        /// </summary>
        private static void ChoosePreview(int index)
        {
            PreviewItem item = Object.FindObjectsOfType<PreviewItem>().OrderBy(p => p.transform.GetSiblingIndex()).ElementAt(index);
            Program.Click(item.GetComponentInChildren<Toggle>().gameObject);
            EngineLoop.Frames(FramesPerAction);
        }

        /// <summary>
        /// The materials that the saved avatar is drawn with.
        /// </summary>
        private static List<short> SavedAvatarMaterials()
        {
            // Decodes the bytes that UsersModel keeps for the current avatar into a fresh
            // visualization, so the check sees what was saved and not the preview on screen.
            var visualization = new AvatarVisualizationData();
            AvatarsModule.SetVisualization(visualization, UsersModel.CurrentAvatar.Bytes);
            return visualization.MaterialDataIndices;
        }

        /// <summary>
        /// The data as the device keeps it (what a later run reads back).
        /// </summary>
        private static T Stored<T>(T live) where T : LocalSerializedData, new()
        {
            var stored = new T();
            // The device keeps the bytes as Base64 under the data's Key. Decoding them into a new
            // T checks what was written, not the live object that the program still holds.
            stored.DeserializeBytes(Convert.FromBase64String(PlayerPrefs.GetString(live.Key)));
            return stored;
        }

        /// <summary>
        /// The first BadgeInputItem found. The pages that these tests set up have one input each,
        /// so this is the field of the page shown.
        /// </summary>
        private static TMP_InputField BadgeInput() => Object.FindObjectOfType<BadgeInputItem>().GetComponentInChildren<TMP_InputField>();

        /// <summary>
        /// FindObjectOfType without its inactive flag skips inactive objects, so a hidden screen or
        /// subview counts as not shown.
        /// </summary>
        private static bool Shown<T>() where T : Component => Object.FindObjectOfType<T>() != null;

        [Fact]
        public void Content_LoadsTheScenesInTurn_AndKeepsTheAvatarsSceneDuringTheGame()
        {
            EnterBadge();
            Assert.Equal(LaterScenes.PreparingScene, SceneManager.GetActiveScene().name);
            Assert.Equal("BadgeScreen", CurrentScreen);

            Type("badgeItemPrefab#1/input", Name);
            Click("BadgeScreen/togglePolicy");
            Click("BadgeScreen/buttonNext");
            Assert.Equal(LaterScenes.AvatarsScene, SceneManager.GetActiveScene().name);
            Assert.Null(Object.FindObjectOfType<PreparingApp>(true));

            Click("selectModeSubview/buttonPredefinedMode");
            Click("predefinedAvatarSubview/buttonNext");
            Assert.Equal(LaterScenes.GameScene, SceneManager.GetActiveScene().name);
            Assert.True(Shown<ConnectingScreen>());
            Assert.NotNull(Object.FindObjectOfType<AvatarsApp>(true));
        }

        /// <summary>
        /// A name of spaces alone counts as no name even with the policy ticked, and a real name
        /// without the policy gets the policy message. In both cases the screen stays on the badge.
        /// </summary>
        [Theory]
        [InlineData("  ", true, "Please enter your name.")]
        [InlineData(Name, false, "Please accept the privacy policy.")]
        public void Badge_WithoutANameOrThePolicy_StaysWithAMessage(string name, bool policy, string message)
        {
            EnterBadge();
            Type("badgeItemPrefab#1/input", name);
            if (policy) Click("BadgeScreen/togglePolicy");
            Click("BadgeScreen/buttonNext");

            Assert.Equal(message, Text(Message));
            Assert.Equal("BadgeScreen", CurrentScreen);
        }

        [Fact]
        public void Badge_PagesKeepTheirValues_AndThePrivatePageIsSavedOnTheServer()
        {
            // Replaces the badge config after the shipped data is in. There are two badge pages
            // (Name, then Company) and one full page (Private), and the walk visits them in that
            // order, full pages last.
            var item = new Func<BadgesConfig.ItemKind, string, BadgesConfig.Item>((kind, id) => new BadgesConfig.Item { _kind = kind, _textId = id });
            EnterBadge(server: () => ConfigModule.UpdateConfig(new BadgesConfig
            {
                _pagesBadge = new[] { new BadgesConfig.Page { _items = new[] { item(BadgesConfig.ItemKind.Name, "cmn.Name") } },
                    new BadgesConfig.Page { _items = new[] { item(BadgesConfig.ItemKind.Company, "cmn.Company") } } },
                _pagesBadgeFull = new[] { new BadgesConfig.Page { _items = new[] { item(BadgesConfig.ItemKind.Private, "Phone") } } }
            }));
            // The policy toggle shows only on the last page, so the first page hides it.
            Assert.False(IsShown("BadgeScreen/gameObjectPolicy"));
            BadgeInput().text = Name;
            Click("BadgeScreen/buttonNext");
            BadgeInput().text = "Acme";
            Click("BadgeScreen/buttonBack");
            // Going back from the Company page must still show the name typed on the first page.
            Assert.Equal(Name, BadgeInput().text);

            Click("BadgeScreen/buttonNext");
            Click("BadgeScreen/buttonNext");
            Assert.True(IsShown("BadgeScreen/gameObjectPolicy"));
            BadgeInput().text = "555";
            Click("BadgeScreen/togglePolicy");
            Click("BadgeScreen/buttonNext");

            Assert.Equal(Name, UsersModel.CurrentName);
            var badge = LocalModel.GetOrInit<BadgeComplexData>(DataIds.BadgeLocal, SharedModel.EventId, 0);
            // The device keeps the value of every page in page order, while the server's document
            // data/1 keeps only the Private page's value.
            Assert.Equal(new[] { Name, "Acme", "555" }, Stored(badge).StringArray);
            var server = Server.Document($"eventsRelated/{EventId}/users/{UsersModel.CurrentUserId}/data/1").GetSnapshotAsync().Result;
            Assert.Equal(new[] { "555" }, server.GetValue<List<object>>("StringArray"));
        }

        /// <summary>
        /// Preset 0 is expected to give material index 8 in the saved avatar, and preset 1 to give
        /// 9. Choosing a preset leaves customizer mode and goes straight to connecting.
        /// </summary>
        [Theory]
        [InlineData(0, 8)]
        [InlineData(1, 9)]
        public void Avatar_TheChosenPreset_IsSavedAsTheAvatar(int preset, short material)
        {
            EnterAvatars();
            Click("selectModeSubview/buttonPredefinedMode");
            ChoosePreview(preset);
            Click("predefinedAvatarSubview/buttonNext");

            Assert.Contains(material, SavedAvatarMaterials());
            Assert.False(AvatarsModule.IsCustomizerMode);
            Assert.True(Shown<ConnectingScreen>());
        }

        [Fact]
        public void Avatar_Random_NeverKeepsThePresetItChoseLast()
        {
            EnterAvatars();
            Click("selectModeSubview/buttonPredefinedMode");
            // The toggles are taken once, in layout order, so that `expected` indexes the preset
            // as shown.
            Toggle[] toggles = Object.FindObjectsOfType<PreviewItem>().OrderBy(p => p.transform.GetSiblingIndex()).Select(p => p.GetComponentInChildren<Toggle>()).ToArray();
            // Every toggle is cleared before each press, so the one that is on afterwards is the
            // one Random picked. The expected picks 1 then 0 show each press moving off the preset
            // that was picked before it.
            foreach (int expected in new[] { 1, 0 })
            {
                foreach (Toggle toggle in toggles) toggle.isOn = false;
                Click("predefinedAvatarSubview/buttonRandom");
                Assert.True(toggles[expected].isOn);
            }
        }

        [Fact]
        public void Avatar_WardrobeChoices_OnTheirPages_AreSavedAsTheAvatar()
        {
            // Preview 1 is chosen on the first page and preview 0 on the haircut page of the head
            // group. The saved materials must hold 5 and 2, and must not hold 3, which the first
            // choice replaced.
            EnterAvatars();
            Click("selectModeSubview/buttonWardrobeMode");
            ChoosePreview(1);
            Click("wardrobeAvatarSubview/toggleHeadGroup");
            Click("wardrobeAvatarSubview/toggleHaircut");
            ChoosePreview(0);
            Click("wardrobeAvatarSubview/buttonNext");

            List<short> materials = SavedAvatarMaterials();
            Assert.Contains((short)5, materials);
            Assert.Contains((short)2, materials);
            Assert.DoesNotContain((short)3, materials);
            var local = LocalModel.GetOrInit<AvatarLocalData>(DataIds.AvatarLocal, SharedModel.EventId);
            // The wardrobe bytes that the model holds must equal those written to the device.
            Assert.Equal(local.BytesWardrobe, Stored(local).BytesWardrobe);
        }

        [Fact]
        public void Avatar_TheColourPicker_OpensForTheChosenHead_AndClosesWithDone()
        {
            EnterAvatars();
            Click("selectModeSubview/buttonWardrobeMode");
            Click("wardrobeAvatarSubview/toggleHeadGroup");
            // The colour button of a head preview stays hidden until that head is chosen.
            Assert.False(IsShown("previewItemPrefab#1/buttonColor"));
            ChoosePreview(1);
            Click("buttonColor");

            Assert.True(Shown<ColorPickerSubview>());
            Click("colorPickerSubview/buttonDone");
            Assert.False(Shown<ColorPickerSubview>());
            Assert.True(Shown<WardrobeAvatarSubview>());
        }

        [Fact]
        public void Avatar_FromTheGame_BackGoesToTheModes_AndLeavingThemKeepsTheSavedAvatar()
        {
            // The avatar button in the game opens the mode selection with a Back button. A preset
            // previewed and then left by Back twice must not replace the avatar saved on entering.
            EnterGame();
            byte[] saved = UsersModel.CurrentAvatar.Bytes;
            Click("ActionsHudSubview/buttonAvatar");
            Assert.True(AvatarsModule.IsCustomizerMode);
            Assert.False(Shown<GameplayScreen>());
            Assert.True(IsShown("selectModeSubview/buttonBack"));

            Click("selectModeSubview/buttonPredefinedMode");
            ChoosePreview(1);
            Click("predefinedAvatarSubview/buttonBack");
            Assert.True(Shown<SelectModeSubview>());
            Click("selectModeSubview/buttonBack");

            Assert.False(AvatarsModule.IsCustomizerMode);
            Assert.Equal(saved, UsersModel.CurrentAvatar.Bytes);
            Assert.True(Shown<GameplayScreen>() && Shown<ChatScreen>() && Shown<AdminScreen>());
        }

        [Fact]
        public void Connecting_AfterItsDelay_JoinsTheRoom_AndPlacesTheUserWithTheirRolesAtTheStart()
        {
            // A seeded account with the SpeakerMain mask, stopped before the connecting delay. At
            // 11 s of the 13 s delay the room is already joined but the player is not yet placed,
            // and at 13 s the gameplay screens show. The player must then stand within the 12-unit
            // square on x and z checked below.
            EnterGame(Roles(PlayerRoleIds.SpeakerMain), toGameplay: false);
            Assert.Equal("Connecting...", Text("loadingPopup/textContent"));
            Assert.True(UsersModel.HasRole(UsersModel.CurrentUserId, PlayerRoleIds.SpeakerMain));
            Wait(11f);
            Assert.True(Shown<ConnectingScreen>());
            Assert.True(PhotonNetwork.InRoom);

            Wait(2f);
            Assert.False(Shown<ConnectingScreen>());
            Assert.False(IsShown("loadingPopup"));
            Assert.True(Shown<GameplayScreen>() && Shown<ChatScreen>() && Shown<AdminScreen>());
            Vector3 position = CharacterModule.GetMyLocalCharacter().transform.position;
            Assert.InRange(position.x, -81f, -69f);
            Assert.InRange(position.z, -36f, -24f);
        }

        [Fact]
        public void Actions_TheMenuOpensByButtonAndClosesByKey_AndAnActionClosesIt()
        {
            // Q closes the menu that the button opened, and R toggles the reactions on the HUD.
            // The next Q and P open the photo action from the keys; it closes the menu and
            // switches to SelfieA.
            EnterGame();
            Click("ActionsHudSubview/buttonActions");
            Assert.True(Shown<ActionsMiddleSubview>());
            Press(KeyCode.Q);
            Assert.False(Shown<ActionsMiddleSubview>());
            Press(KeyCode.R);
            Assert.True(Program.Find("ActionsHudSubview/toggleReactions").GetComponent<Toggle>().isOn);

            Press(KeyCode.Q);
            Press(KeyCode.P);
            Assert.False(Shown<ActionsMiddleSubview>());
            Assert.Equal(CameraMode.SelfieA, CamerasModule.CurrentMode);
            Assert.True(Shown<SelfieMiddleSubview>());
        }

        [Fact]
        public void Eye_AnEyeSpotSwitchesToTheEyeView_AndLeavingItReturnsToTheDefaultCamera()
        {
            // The third map entry moves the player without changing the camera: the mode saved in
            // `person` stays until E enters the eye view. Clicking the eye view's background then
            // restores that same mode.
            EnterGame();
            CameraMode person = CamerasModule.CurrentMode;
            Click("ActionsHudSubview/buttonLocation");
            Click("mapPopup/scrollRect/Viewport/Content/buttonOnScroll#3");
            Wait(2);
            Assert.Equal(person, CamerasModule.CurrentMode);
            Press(KeyCode.E);
            Assert.Equal(CameraMode.Eye, CamerasModule.CurrentMode);
            Assert.True(Shown<EyeMiddleSubview>());

            Click("eyeMiddleSubview/buttonBackground");
            Assert.False(Shown<EyeMiddleSubview>());
            Assert.Equal(person, CamerasModule.CurrentMode);
        }

        [Fact]
        public void Selfie_APhoto_IsShownToSave_AndClosingReturnsToTheDefaultCamera()
        {
            // The record button takes a photo, and the result subview appears within ten frames.
            // Cancel and then the background close both views, and the camera returns to the mode
            // from before.
            EnterGame();
            CameraMode person = CamerasModule.CurrentMode;
            Click("ActionsHudSubview/buttonPhoto");
            Click("selfieMiddleSubview/buttonRecord");
            EngineLoop.Frames(10);
            Assert.True(Shown<PhotoResultSubview>());
            Click("PhotoResultSubview/buttonCancel");
            Assert.False(Shown<PhotoResultSubview>());
            Click("selfieMiddleSubview/buttonBackground");
            Assert.False(Shown<SelfieMiddleSubview>());
            Assert.Equal(person, CamerasModule.CurrentMode);
        }

        /// <summary>
        /// Both a second press of record and a click on the background stop the recording. The
        /// orientation toggle is locked only while recording, and after the stop the video result
        /// is offered while the selfie view stays.
        /// </summary>
        [Theory]
        [InlineData("selfieMiddleSubview/buttonRecord")]
        [InlineData("selfieMiddleSubview/buttonBackground")]
        public void Selfie_AVideo_LocksTheTogglesWhileRecording_AndOnceStoppedIsShownToSave(string stop)
        {
            EnterGame();
            Click("ActionsHudSubview/buttonVideo");
            Assert.Equal(CameraMode.SelfieB, CamerasModule.CurrentMode);
            var orientation = Program.Find("selfieMiddleSubview/toggleCameraOrientation").GetComponent<Toggle>();
            Click("selfieMiddleSubview/buttonRecord");
            Assert.False(orientation.interactable);

            Click(stop);
            Wait(1f);
            Assert.True(Shown<SelfieMiddleSubview>());
            Assert.True(orientation.interactable);
            Assert.True(Shown<VideoResultSubview>());
        }

        [Fact]
        public void Settings_ThirdPersonAndSensitivity_ApplyAtOnce_AndAreSavedOnClose()
        {
            // The toggle turns third person off at once: the model reads false before the panel
            // closes, and leaving the selfie view returns to PersonA. Closing the panel writes
            // both values to the device.
            EnterGame();
            Click("GameSettingsHudSubview/buttonSettings");
            Click("gameSettingsTopSubview/toggleThirdPerson");
            Program.Find("gameSettingsTopSubview/sliderRotateSensitivity").GetComponent<Slider>().value = 0.8f;
            Assert.False(LocalModel.UseThirdPersonCamera);
            Click("ActionsHudSubview/buttonPhoto");
            Click("selfieMiddleSubview/buttonBackground");
            Assert.Equal(CameraMode.PersonA, CamerasModule.CurrentMode);

            Click("gameSettingsTopSubview/buttonBackground");
            GameSettingsData stored = Stored(LocalModel.GameSettings);
            Assert.False(stored.UseThirdPersonCamera);
            Assert.Equal(0.8f, stored.RotateSensitivity);
        }

        /// <summary>
        /// Each key press moves the volume by 0.1, clamped to 0 to 1: 0.5 becomes 0.4, 0.95 becomes
        /// 1 rather than 1.05, and 0.05 becomes 0. Checks use 3 decimals because float steps don't
        /// land exactly, and LocalModel.VideosVolume must follow the slider.
        /// </summary>
        [Theory]
        [InlineData(KeyCode.Minus, 0.5f, 0.4f)]
        [InlineData(KeyCode.Equals, 0.95f, 1f)]
        [InlineData(KeyCode.Minus, 0.05f, 0f)]
        public void Volume_TheKeysStepTheSliderWithinZeroToOne(KeyCode key, float from, float to)
        {
            EnterGame();
            var slider = Program.Find("GameSettingsHudSubview/sliderVolume").GetComponent<Slider>();
            slider.value = from;
            Press(key);

            Assert.Equal(to, slider.value, 3);
            Assert.Equal(to, LocalModel.VideosVolume, 3);
        }

        [Fact]
        public void Tutorial_OpensByButtonOrKey_AndNextOnItsLastPageClosesIt()
        {
            // Four pages: Prev is hidden on the first page and Next on the last. From page 3,
            // NextBig advances to page 4, and NextBig on page 4 closes the tutorial. T reopens it
            // at step 1.
            EnterGame();
            Click("TutorialHudSubview/buttonTutorial");
            Assert.Equal("Step 1 of 4", Text("tutorialPopupSubview/textStep"));
            Assert.False(IsShown("tutorialPopupSubview/buttonPrev"));
            for (int i = 0; i < 3; i++) Click("tutorialPopupSubview/buttonNext");
            Assert.Equal("Step 4 of 4", Text("tutorialPopupSubview/textStep"));
            Assert.StartsWith("L opens the map", Text("tutorialPopupSubview/pages/page4/text"));
            Assert.False(IsShown("tutorialPopupSubview/pages/page3/text"));
            Assert.False(IsShown("tutorialPopupSubview/buttonNext"));
            Click("tutorialPopupSubview/buttonPrev");
            Assert.Equal("Step 3 of 4", Text("tutorialPopupSubview/textStep"));
            Click("tutorialPopupSubview/buttonNextBig");
            Click("tutorialPopupSubview/buttonNextBig");
            Assert.False(Shown<TutorialPopupSubview>());

            Press(KeyCode.T);
            Assert.Equal("Step 1 of 4", Text("tutorialPopupSubview/textStep"));
            Click("tutorialPopupSubview/buttonClose");
            Assert.False(Shown<TutorialPopupSubview>());
        }

        /// <summary>
        /// The id of a second user, distinct from the seeded or guest current user.
        /// </summary>
        private const int OtherUser = 40002;

        [Fact]
        public void OtherUser_TheBadgeOfAUserNearby_IsShownOnRequest_ButNotOneForMyself()
        {
            // Five seconds let the current room area settle before its nearby channel is used. A
            // peer then publishes one ping on that channel with each of its parts set, badge
            // included, and two more seconds let it arrive.
            EnterGame();
            Wait(5f);
            int room = UsersModel.CurrentRoomArea.RoomId;
            string channel = ChannelsUtil.GetVolatileNearbyRoomsChannelName(room);
            new PeerClient(OtherUser, channel).Publish(channel, new UserPingData
            {
                SenderUserId = OtherUser, Avatar = new AvatarUserData { UserId = OtherUser }, PlayerRoles = new PlayerRolesData { UserId = OtherUser },
                Badge = new BadgeData { UserId = OtherUser, StringArray = new[] { "Bob", "Acme", "Dev" }, ByteArray = new byte[3] },
                RoomArea = new RoomAreaData { UserId = OtherUser, RoomId = room }, Sit = new SitData { UserId = OtherUser },
                UniversalSession = new UniversalSessionUserData { UserId = OtherUser }, VoiceChat = new CommunicationData { UserId = OtherUser },
            });
            Wait(2f);

            // Asking to interact with oneself opens no badge. Asking for the other user shows
            // their three badge strings in order.
            UsersModel.HandleWantInteractWith(UsersModel.CurrentUserId);
            EngineLoop.Frames(FramesPerAction);
            Assert.False(Shown<OtherUserTopSubview>());

            UsersModel.HandleWantInteractWith(OtherUser);
            EngineLoop.Frames(FramesPerAction);
            Assert.Equal(new[] { "Bob", "Acme", "Dev" },
                new[] { 1, 2, 3 }.Select(i => Text($"otherUserTopSubview/transformContainer/badgeInfoPrefab#{i}/textLocalizer")));
        }
    }
}
