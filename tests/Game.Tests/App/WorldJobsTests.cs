/*
 * Exercises the running game: the map and teleports between rooms, chat channels and private
 * messages, admin panels, roles, the drone, and the ways a session quits. Each test enters through
 * EnterGame, optionally with a role mask from Roles or a callback that seeds server documents,
 * then drives the UI by object path and lets time pass with Wait. A PeerClient joins the chat as
 * another user to send private messages to the player and collect its replies. Stored reads server
 * documents back so the tests can check what a panel sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras;
using SelviVio.Runtime.App.Modules.Character;
using SelviVio.Runtime.App.Modules.World.Model.DataHolders;
using SelviVio.Runtime.App.Screens.Game.Admin.Subviews;
using SelviVio.Runtime.App.Screens.Game.Admin.Subviews.SpecialObjects;
using SelviVio.Runtime.App.Screens.Game.Chat.Subviews;
using SelviVio.Runtime.App.Screens.Game.Popups.Map;
using SelviVio.Runtime.App.Services.DuplicateUsers.Model.Data;
using SelviVio.Runtime.App.Services.Locations.Model.Data;
using SelviVio.Runtime.App.Services.PlayerRoles.Model.Data;
using SelviVio.Runtime.App.Services.Search.Model.Data;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Modules.Navigation;
using SelviVio.Runtime.Core.Services.Firebase;
using SelviVio.Runtime.Core.Services.PhotonChat.Model.Data.Messages;
using SelviVio.Runtime.Core.Services.PhotonPun.Model.Utils;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Volatile;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Start;
using Xunit;
using static Game.Tests.App.AppDriver;
using static Game.Tests.App.GameDriver;

namespace Game.Tests.App
{
    public class WorldJobsTests : EngineTest
    {
        /// <summary>
        /// Ids passed to TeleportMe and compared with NavigationModule's room and tracked location.
        /// </summary>
        private const int Lobby = 1, Stage = 2, Expo = 3, Garden = 4;
        /// <summary>
        /// User id of the peer chat client; BobId + 1 names a user who is neither the peer nor the
        /// player.
        /// </summary>
        private const int BobId = 777;
        /// <summary>
        /// Path of the first message item in the messages list; tests append a child name to read
        /// one of its fields.
        /// </summary>
        private const string Messages = "messagesSubview/scrollRect/Viewport/Content/itemPrefab";

        #region Map and moving between rooms

        [Fact]
        public void Map_APickedLocation_TeleportsThePlayerThere_AndMovesItToThatRoom()
        {
            EnterGame();
            Click("ActionsHudSubview/buttonLocation");
            // The map must show three on-map buttons, and its scroll list three named entries at
            // #1 to #3; #2, clicked next, is Garden.
            Assert.Equal(3, Shown<MapPopupSubview>().GetComponentsInChildren<Button>().Count(b => b.name == "buttonOnMap"));
            Assert.Equal(new[] { "Expo stands", "Garden", "Stage" }, new[] { 1, 2, 3 }.Select(i => Text($"mapPopup/scrollRect/Viewport/Content/buttonOnScroll#{i}/text")));

            Click("mapPopup/scrollRect/Viewport/Content/buttonOnScroll#2");
            // Picking closes the map at once; the two-second Wait lets the teleport and the room
            // change finish.
            Assert.Null(Shown<MapPopupSubview>());
            Wait(2);

            Vector3 position = CharacterModule.GetMyLocalCharacter().transform.position;
            // The position must fall within Garden's bounds, and the tracked location, the user's
            // room and the network room name must all be Garden.
            Assert.InRange(position.x, 45f, 105f);
            Assert.InRange(position.z, 10f, 50f);
            Assert.Equal(Garden, NavigationModule.TrackedLocationId);
            Assert.Equal(Garden, UsersModel.CurrentRoomArea.RoomId);
            Assert.Equal(RoomUtil.GetRoomName(Garden), PhotonNetwork.CurrentRoom.Name);
        }

        [Fact]
        public void Map_ClosedWithoutAPick_LeavesThePlayerWhereItIs()
        {
            EnterGame();
            Vector3 before = CharacterModule.GetMyLocalCharacter().transform.position;
            // The L key opens the same map as the location button.
            Press(KeyCode.L);
            Assert.NotNull(Shown<MapPopupSubview>());

            Click("mapPopup/buttonBackground");

            Assert.Null(Shown<MapPopupSubview>());
            // Exact equality holds because closing the map must not move the character at all.
            Assert.Equal(before, CharacterModule.GetMyLocalCharacter().transform.position);
        }

        /// <summary>
        /// Rows: location 1 lands in the Lobby room with nothing tracked (0), while Stage and Expo
        /// each lead to their own room and are tracked. Starting from Garden makes every row a real
        /// room change.
        /// </summary>
        [Theory]
        [InlineData(1, Lobby, 0)]
        [InlineData(Stage, Stage, Stage)]
        [InlineData(Expo, Expo, Expo)]
        public void Teleport_ToALocation_PutsThePlayerInTheRoomAroundIt_AndTracksOnlyTrackedLocations(int location, int room, int tracked)
        {
            EnterGame();
            CharacterModule.TeleportMe(Garden);
            Wait(2);

            CharacterModule.TeleportMe(location);
            Wait(2);

            Assert.Equal(room, NavigationModule.RoomId);
            Assert.Equal(tracked, NavigationModule.TrackedLocationId);
            // The network room the client is in must be the one named for the target room.
            Assert.Equal(RoomUtil.GetRoomName(room), PhotonNetwork.CurrentRoom.Name);
        }

        [Fact]
        public void Teleport_ToAnotherAreaOfTheRoom_ChangesTheAreaOnly()
        {
            EnterGame();
            // Counts room and area change events during the teleport; the handlers are removed
            // after the Wait so later events cannot change the counts.
            int roomChanges = 0, areaChanges = 0;
            Action onRoom = () => roomChanges++, onArea = () => areaChanges++;
            NavigationModule.OnRoomChanged += onRoom;
            NavigationModule.OnAreaChanged += onArea;
            // Picks area 3 unless the player already stands in area 3, and then area 4, so the
            // target always differs from the current area.
            int area = NavigationModule.AreaIndex == 3 ? 4 : 3;

            CharacterModule.TeleportMe(Lobby, area);
            Wait(2);
            NavigationModule.OnRoomChanged -= onRoom;
            NavigationModule.OnAreaChanged -= onArea;

            // Exactly one area change and no room change.
            Assert.Equal((0, 1), (roomChanges, areaChanges));
            Assert.Equal((Lobby, area), (UsersModel.CurrentRoomArea.RoomId, UsersModel.CurrentRoomArea.AreaIndex));
            Assert.Equal(RoomUtil.GetRoomName(Lobby), PhotonNetwork.CurrentRoom.Name);
        }

        [Fact]
        public void Jump_TheSpaceKey_LiftsThePlayer_WhoLandsWhereItJumped_AndWalksOnTheFloor()
        {
            EnterGame();
            Transform character = CharacterModule.GetMyLocalCharacter().transform;
            Vector3 start = character.position;

            Press(KeyCode.Space);
            // A quarter second after Space the character must be 1 to 2 units high; two seconds
            // later it must be back exactly where it jumped.
            Wait(0.25f);
            Assert.InRange(character.position.y, 1f, 2f);

            Wait(2);
            Assert.Equal(start, character.position);

            // Holding W for a second must keep the character at height 0 and move it more than 1
            // unit; the position is printed if the check fails.
            Start.Program.HoldKeys(1f, KeyCode.W);
            Assert.Equal(0f, character.position.y);
            Assert.True(Vector3.Distance(start, character.position) > 1f, character.position.ToString());
        }

        #endregion

        #region Chat

        [Fact]
        public void Chat_ANewChannel_IsListed_AndItsMessagesShowWhenSelected()
        {
            EnterGame();
            CreateChannel("Team");
            // The dropdown lists two command entries and then the channels; the new channel comes
            // last, at index 4, which is selected next.
            Assert.Equal(new[] { "Create a chat", "Find a player", "General", "Event", "Team" }, Options("channelsSubview/dropdown"));

            Select("channelsSubview/dropdown", 4);
            Click("messagesSubview/buttonSendMessage");
            // The surrounding spaces must be trimmed from the shown message, the sender must be
            // the player's Name, and the input must be empty after sending.
            Type("sendMessageSubview/inputMessage", "  Hello all  ");
            Click("sendMessageSubview/buttonSend");
            Wait(1);

            Assert.Equal("Hello all", Text(Messages + "/textMessage"));
            Assert.Equal(Name, Text(Messages + "/textPlayerName"));
            Assert.Equal("", InputText("sendMessageSubview/inputMessage"));
        }

        [Theory]
        [InlineData("")]
        [InlineData("   ")]
        public void Chat_AChannelWithoutAName_IsNotCreated(string name)
        {
            EnterGame();
            CreateChannel(name);

            // For an empty or blank name, the create view stays open and a popup asks for a name;
            // after OK the channel list is unchanged.
            Assert.True(IsShown("createChannelSubview"));
            Assert.Equal("Please enter a name for the chat.", Text("messagePopup/textContent"));
            Click("messagePopup/buttonOk");
            Assert.Equal(new[] { "Create a chat", "Find a player", "General", "Event" }, Options("channelsSubview/dropdown"));
        }

        /// <summary>
        /// Rows: a blank text is not sent, so no message shows; a sprite tag shows inside a size
        /// tag, 10 + 10 + 7 = 27 characters; "ab" repeated 150 times is 300 characters and shows
        /// cut to 255, starting with "abab".
        /// </summary>
        [Theory]
        [InlineData(" \n ", 1, null, 0)]
        [InlineData("<sprite=3>", 1, "<size=+10><sprite=3></size>", 27)]
        [InlineData("ab", 150, "abab", 255)]
        public void Chat_AMessage_IsSentOnlyWithText_CutTo255Symbols_AndAnEmojiShowsLarger(string text, int times, string shown, int length)
        {
            EnterGame();
            CreateChannel("Team");
            Select("channelsSubview/dropdown", 4);
            Click("messagesSubview/buttonSendMessage");

            Type("sendMessageSubview/inputMessage", string.Concat(Enumerable.Repeat(text, times)));
            // Return sends the message in place of the send button.
            Press(KeyCode.Return);
            Wait(1);

            string[] messages = Shown<MessagesSubview>().GetComponentsInChildren<TMP_Text>().Where(t => t.name == "textMessage").Select(t => t.text).ToArray();
            // No message is expected when nothing should be sent, and that row ends here before
            // the text checks.
            Assert.Equal(shown == null ? 0 : 1, messages.Length);
            if (shown == null) return;
            Assert.StartsWith(shown, messages[0]);
            Assert.Equal(length, messages[0].Length);
        }

        [Fact]
        public void Chat_APrivateMessage_FromAnotherPlayer_IsANotificationUntilItIsRead()
        {
            EnterGame();
            // The peer subscribes to no channel and disconnects when the using scope ends.
            using var bob = new PeerClient(BobId);
            bob.SendPrivate(UsersModel.CurrentUserId, new TextVisibleData { Text = "Hi Ann", SenderUserId = BobId });
            Wait(1);

            // One unread notification shows the text, and the dropdown grows from its four base
            // entries to five for the private chat.
            Assert.Equal("1", Text("NotificationsSubview/gameObjectNotifications/textNumNotifications"));
            Assert.Equal("Hi Ann", Text("NotificationsSubview/transformContainer/itemPrefab/textMessage"));
            Assert.Equal(5, Options("channelsSubview/dropdown").Length);

            // Clicking the notification opens the private chat with the message and hides the
            // notification counter.
            Click("NotificationsSubview/transformContainer/itemPrefab/button");

            Assert.Equal("Hi Ann", Text(Messages + "/textMessage"));
            Assert.False(IsShown("NotificationsSubview/gameObjectNotifications"));
        }

        /// <summary>
        /// Rows: "ann" starts a word of the player's name and finds one player; "nna" starts no
        /// word and "An" differs in case, so both find none.
        /// </summary>
        [Theory]
        [InlineData("ann", 1)]
        [InlineData("nna", 0)]
        [InlineData("An", 0)]
        public void Chat_FindPlayer_ListsThePlayersWhoseNameHasAWordStartingSo(string search, int found)
        {
            EnterGame();
            Click("channelsSubview/buttonFindPlayer");
            Type("findPlayerSubview/searchSubview/inputFieldSearch", search);
            // Two seconds let the search come back before the items are counted.
            Wait(2);

            Button[] items = Shown<FindPlayerSubview>().GetComponentsInChildren<Button>().Where(b => b.name == "buttonItem").ToArray();
            Assert.Equal(found, items.Length);
            if (found == 0) return;
            // The one player found must be the current player, shown by Name.
            Assert.Equal(Name, Text("findPlayerSubview/scrollRect/Viewport/Content/itemPrefab/textPlayerName"));
        }

        [Fact]
        public void Chat_AFoundPlayer_ClickedOpensAPrivateChatWithThem()
        {
            EnterGame();
            using var bob = new PeerClient(BobId);
            Click("channelsSubview/buttonFindPlayer");
            // The search runs first; the peer then answers it with a search response whose pattern
            // matches a word starting with bob and carries empty badge and roles data.
            Type("findPlayerSubview/searchSubview/inputFieldSearch", "bob");
            Wait(2);
            bob.SendPrivate(UsersModel.CurrentUserId, new SearchResponseData
            {
                SearchPattern = @"\b(bob\S*)\b", BadgeData = new BadgeData(), PlayerRolesData = new PlayerRolesData(), SenderUserId = BobId
            });
            Wait(1);

            // Clicking the found player closes the find view and opens a private chat, the fifth
            // dropdown entry, where the text is typed and sent.
            Click("findPlayerSubview/scrollRect/Viewport/Content/itemPrefab/buttonItem");
            Assert.False(IsShown("findPlayerSubview"));
            Assert.Equal(5, Options("channelsSubview/dropdown").Length);
            Type("sendMessageSubview/inputMessage", "Hi Bob");
            Click("sendMessageSubview/buttonSend");
            Wait(1);

            // Received services the peer before returning its list; Single requires exactly one
            // text message to have reached it.
            Assert.Equal("Hi Bob", bob.Received.OfType<TextVisibleData>().Single().Text);
        }

        /// <summary>
        /// Rows: with no answer, the player goes to the default room and area in the location
        /// message (Expo, area 5); with an answer, to Garden area 2 from that answer.
        /// </summary>
        [Theory]
        [InlineData(false, Expo, 5)]
        [InlineData(true, Garden, 2)]
        public void Chat_ALocationMessage_TeleportsToWhereTheSenderIsNow_OrElseWhereItWas(bool senderAnswers, int room, int area)
        {
            EnterGame();
            using var bob = new PeerClient(BobId);
            bob.SendPrivate(UsersModel.CurrentUserId, new LocationVisibleData { DefaultRoomId = Expo, DefaultAreaIndex = 5, SenderUserId = BobId });
            Wait(1);
            // Index 4 is the private chat that the peer's message opened.
            Select("channelsSubview/dropdown", 4);

            Click(Messages + "/buttonLocation");
            if (senderAnswers)
                bob.SendPrivate(UsersModel.CurrentUserId, new LocationResponseData { CurrentRoomId = Garden, CurrentAreaIndex = 2, SenderUserId = BobId });
            // Five seconds cover both rows, including the one where no answer comes and the
            // default location is used.
            Wait(5);

            // In both rows the last thing the peer receives is a location request, so clicking the
            // location always asks the sender first.
            Assert.IsType<LocationRequestData>(bob.Received.Last());
            Assert.Equal((room, area), (NavigationModule.RoomId, NavigationModule.AreaIndex));
        }

        #endregion

        #region Admin

        /// <summary>
        /// Rows: no roles and SpeakerMain leave the panel closed; WeatherAdmin opens it.
        /// </summary>
        [Theory]
        [InlineData(0, false)]
        [InlineData(PlayerRoleIds.SpeakerMain, false)]
        [InlineData(PlayerRoleIds.WeatherAdmin, true)]
        public void Admin_TheOKey_OpensThePanelOnlyForAnAdmin(int role, bool opens)
        {
            EnterGame(Roles(role));
            Press(KeyCode.O);

            Assert.Equal(opens, Shown<AdminParentSubview>() != null);
        }

        [Fact]
        public void Admin_EventSettings_GoToTheServer_KeepingTheValuesThatCannotBeRead()
        {
            OpenAdminTool("EventSettingsSubview");
            // "soon" is not a number: the stored delay must still be 1, its field must show "1"
            // again, and no error popup may appear.
            Type("inputEventVersion", "1");
            Type("inputMaxPlayers", "50");
            Type("inputDelayHandleRoom", "soon");
            Select("dropdownVoiceCommunication", 1);
            Click("EventSettingsSubview/buttonSend");
            Wait(1);

            // Stored values are converted before comparing, since the dictionary's numeric types
            // depend on how the store returns numbers.
            var stored = Stored("eventsRelated/" + EventId + "/shared/1");
            Assert.Equal(50L, Convert.ToInt64(stored["MaxPlayers"]));
            Assert.Equal(1.0, Convert.ToDouble(stored["DelayHandleRoom"]));
            Assert.Equal(1L, Convert.ToInt64(stored["VoiceCommunication"]));
            Assert.Equal("1", InputText("inputDelayHandleRoom"));
            Assert.False(IsShown("messagePopup/textContent"));
        }

        [Fact]
        public void Admin_Weather_GoesToTheServerWithTheTimeItWasSet()
        {
            OpenAdminTool("WeatherSubview");
            Type("inputFieldSpeed", "1.5");
            Type("inputFieldStartHour", "8");
            // Server time is read just before sending, and the stored ServerTime must lie within 1
            // of it.
            double now = FirebaseService.GetServerTime();
            Click("WeatherSubview/buttonSend");
            Wait(1);

            var stored = Stored("eventsRelated/" + EventId + "/shared/3");
            Assert.Equal((1.5, 8.0), (Convert.ToDouble(stored["Speed"]), Convert.ToDouble(stored["StartHour"])));
            Assert.InRange(Convert.ToDouble(stored["ServerTime"]), now - 1, now + 1);
        }

        [Fact]
        public void Admin_MaterialOverrides_TheActiveStateGoesToTheServer()
        {
            OpenAdminTool("MaterialOverridesSubview");
            Click("MaterialOverridesSubview/toggleFindMaterials");
            Click("overridesSubview/toggleIsActive");
            Click("overridesSubview/buttonSend");
            Wait(1);

            Assert.Equal(true, Stored("eventsRelated/" + EventId + "/shared/6")["IsActive"]);
        }

        [Fact]
        public void Admin_CommonAdmin_KeepsTheDroneSettingsOnThisDevice()
        {
            OpenAdminTool("CommonAdminSubview");
            Type("inputFieldSpeed", "6.5");
            Click("DroneSettingsSubview/buttonSave");
            // Escape closes the panel and the activate button reopens it; the speed field must
            // still read 6.5.
            Press(KeyCode.Escape);
            Click("containerActivateButtons/buttonCommonAdminSubview");

            Assert.Equal("6.5", InputText("inputFieldSpeed"));
        }

        [Fact]
        public void Admin_Debug_TheUIToggle_HidesTheGameScreensButTheAdminOne()
        {
            OpenAdminTool("CommonAdminSubview");
            Click("DebugCommonSubview/toggleUI");
            // CurrentScreen names the open screens: after the first toggle it lists all three,
            // after the second only AdminScreen, and after the third all three again, with the
            // panel reopened before each toggle.
            Assert.Equal("AdminScreen,ChatScreen,GameplayScreen", CurrentScreen);

            Click("containerActivateButtons/buttonCommonAdminSubview");
            Click("DebugCommonSubview/toggleUI");
            Assert.Equal("AdminScreen", CurrentScreen);

            Click("containerActivateButtons/buttonCommonAdminSubview");
            Click("DebugCommonSubview/toggleUI");
            Assert.Equal("AdminScreen,ChatScreen,GameplayScreen", CurrentScreen);
        }

        [Fact]
        public void Admin_PlayerRoles_FindsTheHoldersOfARole_AndSendsTheRolesToggledForOne()
        {
            OpenAdminTool("PlayerRolesSubview");
            // The role dropdown index is the role id; VideosAdmin has no holders, so no item
            // shows, while SuperAdmin lists the player, whose item is opened.
            Select("PlayerRolesSubview/dropdownRoles", PlayerRoleIds.VideosAdmin);
            Wait(1);
            Assert.False(IsShown("itemsContainer/itemPrefab"));

            Select("PlayerRolesSubview/dropdownRoles", PlayerRoleIds.SuperAdmin);
            Wait(1);
            Assert.Equal("SuperAdmin", Text("itemsContainer/itemPrefab/textRoles"));
            Click("itemsContainer/itemPrefab/button");

            Assert.Equal(Name, Text("PlayerRolesSubview/textName"));

            // A role's toggle path is #(id + 1), and its label must read SpeakerMain.
            string speaker = "container/toggles/togglePrefab(Clone)#" + (PlayerRoleIds.SpeakerMain + 1);
            Assert.Equal("SpeakerMain", Text(speaker + "/Label"));
            Click(speaker);
            Click("PlayerRolesSubview/buttonApply");
            Wait(1);

            // The player edited their own roles, so the shown mask and the current user's mask
            // must both combine SuperAdmin and SpeakerMain.
            long mask = Roles(PlayerRoleIds.SuperAdmin, PlayerRoleIds.SpeakerMain);
            Assert.Equal(mask.ToString(), Text("PlayerRolesSubview/textMask"));
            Assert.Equal(mask, UsersModel.CurrentRolesMask);
        }

        [Fact]
        public void Admin_SpecialObjects_AreListed_AndOneTurnedOnGoesToTheServerAndShowsInTheWorld()
        {
            OpenAdminTool("SpecialObjectsSubview");
            // Passing true includes inactive objects, since every special object starts turned
            // off; they are keyed by name for the checks below.
            var objects = UnityEngine.Object.FindObjectsOfType<SpecialObjectHolder>(true).ToDictionary(h => h.name, h => h.gameObject);
            Assert.Equal(new[] { "Winter decorations", "Fireworks" },
                Shown<SpecialObjectsSubview>().GetComponentsInChildren<SpecialObjectItem>().Select(i => i.transform.Find("text").GetComponent<TMP_Text>().text));
            Assert.DoesNotContain(objects.Values, o => o.activeSelf);

            // The second item is Fireworks; turning it on must store ActiveIds as [2] and activate
            // only the Fireworks object.
            Click("transformContainer/itemPrefab(Clone)#2/toggle");
            Wait(1);

            // The stored list comes back as objects, so each id is converted to long before
            // comparing.
            Assert.Equal(new[] { 2L }, ((IEnumerable<object>)Stored("eventsRelated/" + EventId + "/shared/4")["ActiveIds"]).Select(i => Convert.ToInt64(i)));
            Assert.Equal(new[] { "Fireworks" }, objects.Where(o => o.Value.activeSelf).Select(o => o.Key));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Roles_ACommandFromAnAdmin_SetsTheRolesOfThePlayerItNames_WhoAnswers(bool forMe)
        {
            // Rows: a command naming the player sets its roles mask and the peer gets a response
            // with that mask; a command naming BobId + 1 leaves the mask at 0 and gets no
            // response.
            EnterGame();
            using var admin = new PeerClient(BobId);
            long mask = Roles(PlayerRoleIds.SpeakerMain);
            admin.SendPrivate(UsersModel.CurrentUserId, new PlayerRoleCommandData
            {
                UserId = forMe ? UsersModel.CurrentUserId : BobId + 1, PlayerRolesMask = mask, SenderUserId = BobId
            });
            Wait(1);

            Assert.Equal(forMe ? mask : 0, UsersModel.CurrentRolesMask);
            Assert.Equal(forMe, admin.Received.OfType<PlayerRoleResponseData>().Any(r => r.PlayerRolesData.Mask == mask));
        }

        #endregion

        [Theory]
        [InlineData(PlayerRoleIds.SanctionsAdmin, true)]
        [InlineData(PlayerRoleIds.SuperAdmin, false)]
        public void Drone_TheTabKey_SwitchesTheDroneCameraForAHolderOfTheDroneRole(int role, bool switches)
        {
            // Rows: SanctionsAdmin switches to the drone and hides every screen, so CurrentScreen
            // is empty; SuperAdmin stays out of drone mode with the game screens shown. In both
            // rows the second Tab leaves the normal camera and screens.
            EnterGame(Roles(role));
            Press(KeyCode.Tab);

            Assert.Equal(switches, CamerasModule.IsDroneMode);
            Assert.Equal(switches ? "" : "AdminScreen,ChatScreen,GameplayScreen", CurrentScreen);

            Press(KeyCode.Tab);
            Assert.False(CamerasModule.IsDroneMode);
            Assert.Equal("AdminScreen,ChatScreen,GameplayScreen", CurrentScreen);
        }

        #region Quitting

        [Fact]
        public void Quit_ARequest_SaysGoodbye_LeavesTheRoom_AndEndsOnlyAfterwards()
        {
            EnterGame();
            // Application.Quit does not end the app at once: two frames later the quitting popup
            // shows and the room has been left, the flag is still unset after one second, and it
            // is set after two.
            Application.Quit();
            EngineLoop.Frames(2);

            Assert.False(EngineLoop.QuitRequested);
            Assert.Equal("Quitting...", Text("loadingPopup/textContent"));
            Assert.False(PhotonNetwork.InRoom);
            Wait(1);
            Assert.False(EngineLoop.QuitRequested);
            Wait(1);
            Assert.True(EngineLoop.QuitRequested);
        }

        /// <summary>
        /// Rows: EventVersion 2 shows the update message and quits within two seconds after OK, but
        /// without OK it has not quit 31 seconds later. MaxPlayers 0 shows the full message and
        /// quits within 31 seconds unconfirmed, and version 1 with MaxPlayers 1 shows nothing and
        /// stays.
        /// </summary>
        [Theory]
        [InlineData(2, 100, "The event has been updated. Please start the app again.", true, true)]
        [InlineData(2, 100, "The event has been updated. Please start the app again.", false, false)]
        [InlineData(1, 0, "The event is full. Please come back later.", false, true)]
        [InlineData(1, 1, null, false, false)]
        public void Quit_ANewerEventVersionOrAFullEvent_QuitsWithAMessage(int version, int maxPlayers, string message, bool confirm, bool quits)
        {
            // The callback writes the same settings document that the event settings test reads
            // back, with every number as a long.
            EnterGame(server: () => Put("eventsRelated/" + EventId + "/shared/1", new Dictionary<string, object>
            {
                ["DataId"] = 1L, ["Version"] = 1L, ["EventVersion"] = (long)version, ["MaxPlayers"] = (long)maxPlayers
            }));

            Assert.Equal(message != null, IsShown("messagePopup/textContent"));
            if (message != null) Assert.Equal(message, Text("messagePopup/textContent"));
            if (confirm) Click("messagePopup/buttonOk");
            // Rows without a confirming click wait 31 seconds to see whether the app quits on its
            // own.
            Wait(confirm ? 2 : 31);
            Assert.Equal(quits, EngineLoop.QuitRequested);
        }

        [Theory]
        [InlineData(false, 9, true)]
        [InlineData(false, 11, false)]
        [InlineData(true, 0, false)]
        public void DuplicateLogin_AFreshTokenFromAnotherSessionOfTheUser_EndsThisOne(bool ownToken, float age, bool quits)
        {
            // Rows: a foreign token 9 old makes this session show the message, answer with its own
            // token and quit; a foreign token 11 old, or this session's own token, is ignored. The
            // age is subtracted from server time.
            EnterGame();
            // The peer signs in as the current user, like a second session of the same account.
            using var elsewhere = new PeerClient(UsersModel.CurrentUserId);
            int token = ownToken ? DuplicateUsersData.Instance.RandomValue : DuplicateUsersData.Instance.RandomValue + 1;
            elsewhere.SendPrivate(UsersModel.CurrentUserId, new DuplicateUsersData
            {
                RandomValue = token, ServerTime = FirebaseService.GetServerTime() - age, SenderUserId = UsersModel.CurrentUserId
            });
            Wait(1);

            Assert.Equal(quits, IsShown("messagePopup/textContent"));
            // An answer is a DuplicateUsersData whose token differs from the one the peer sent.
            Assert.Equal(quits, elsewhere.Received.OfType<DuplicateUsersData>().Any(d => d.RandomValue != token));
            if (quits)
            {
                Assert.Equal("You have signed in on another device. This session will close.", Text("messagePopup/textContent"));
                Click("messagePopup/buttonOk");
            }
            Wait(2);
            Assert.Equal(quits, EngineLoop.QuitRequested);
        }

        [Fact]
        public void DuplicateLogin_FreshTokensFromAnotherSession_AreAnsweredOnlyOnce()
        {
            // Two fresh foreign tokens are sent a second apart, and exactly one reply may carry a
            // token the peer did not send.
            EnterGame();
            using var elsewhere = new PeerClient(UsersModel.CurrentUserId);
            var sent = new List<int>();
            for (int i = 0; i < 2; i++)
            {
                int token = DuplicateUsersData.Instance.RandomValue + 1;
                sent.Add(token);
                elsewhere.SendPrivate(UsersModel.CurrentUserId, new DuplicateUsersData
                {
                    RandomValue = token, ServerTime = FirebaseService.GetServerTime(), SenderUserId = UsersModel.CurrentUserId
                });
                Wait(1);
            }

            Assert.Single(elsewhere.Received.OfType<DuplicateUsersData>().Where(d => !sent.Contains(d.RandomValue)));
        }

        #endregion

        /// <summary>
        /// Enters as SuperAdmin, opens the admin panel with O and clicks the activate button named
        /// "button" plus the tool.
        /// </summary>
        private static void OpenAdminTool(string tool)
        {
            EnterGame(Roles(PlayerRoleIds.SuperAdmin));
            Press(KeyCode.O);
            Click("containerActivateButtons/button" + tool);
        }

        /// <summary>
        /// Returns null when no active instance exists, which the tests use to check that a view
        /// has closed.
        /// </summary>
        private static T Shown<T>() where T : Component => UnityEngine.Object.FindObjectOfType<T>();

        /// <summary>
        /// Blocks until the snapshot arrives and returns the document's fields as a dictionary.
        /// </summary>
        private static Dictionary<string, object> Stored(string path) =>
            Server.Document(path).GetSnapshotAsync().Result.ConvertTo<Dictionary<string, object>>();

        /// <summary>
        /// Opens the create-chat view, types the name, moves on and waits a second for the channel
        /// to appear.
        /// </summary>
        private static void CreateChannel(string name)
        {
            Click("channelsSubview/buttonCreateChat");
            Type("createChannelSubview/inputFieldChannelName", name);
            Click("createChannelSubview/buttonNext");
            Wait(1);
        }

        private static string[] Options(string path) =>
            Program.Find(path).GetComponent<TMP_Dropdown>().options.Select(o => o.text).ToArray();

        /// <summary>
        /// The frames after the pick let the dropdown's handlers run before the next step.
        /// </summary>
        private static void Select(string path, int index)
        {
            Program.Select(Program.Find(path), index);
            EngineLoop.Frames(FramesPerAction);
        }
    }
}
