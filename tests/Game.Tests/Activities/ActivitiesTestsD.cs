/*
 * Tests, as an activities admin, the bots activity and the voting of the "Who am I" talking game.
 * Bots tests fill the bots' settings panel through the UI, then wake the bots and put them to
 * sleep from the activity's row. They check the scene's Bot and Seat components, the animator
 * states and the settings stored on the server. Voting tests wake the talking game, click the
 * rounds subview's vote buttons and play a second player through PeerUser, which publishes its
 * ping, its round state and the activity's round on chat channels. Clicks and publishes are
 * followed by waits before the assertions read the UI or RoundsService.
 */
using System;
using System.Linq;
using SelviVio.Runtime.Activities.Modules.Bots.Components;
using SelviVio.Runtime.Activities.Modules.Bots.Model.Data;
using SelviVio.Runtime.Activities.Modules.Bots.Model.Enumerations;
using SelviVio.Runtime.Activities.Services.Rounds;
using SelviVio.Runtime.Activities.Services.Rounds.Model.Enumerations;
using SelviVio.Runtime.Activities.Subviews.Admin;
using SelviVio.Runtime.App.Constants;
using SelviVio.Runtime.App.Modules.Character.Model.Enumerations;
using SelviVio.Runtime.App.Systems.Gameplay.Components;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Activities;
using SelviVio.Runtime.Core.Models.Activities.Enumerations;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Modules.Navigation.Model.DataHolders;
using SelviVio.Runtime.Core.Services.PhotonChat.Model.Utils;
using SelviVio.Runtime.Core.Systems.Communication.Model.Data;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Components;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data;
using SelviVio.Runtime.Libs.GeometryLib.Model.Utils;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.Activity;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;
using TMPro;
using UnityEngine;
using Xunit;
using static Game.Tests.App.AppDriver;
using static Game.Tests.App.GameDriver;
using Object = UnityEngine.Object;

namespace Game.Tests.Activities
{
    /// <summary>
    /// Bots, and the voting of a talking game's rounds, run by an admin from the admin panel's activity lists.
    /// </summary>
    public class ActivitiesTestsD : EngineTest
    {
        /// <summary>
        /// Bots and WhoAmI are activity ids: Bots is used in the stored settings' path, and WhoAmI
        /// in the round service and the channel names. OtherUser is the id the peer player sends
        /// under.
        /// </summary>
        private const int Bots = 20, WhoAmI = 17, OtherUser = 40002;
        /// <summary>
        /// Prefix of every path inside the bots' settings subview; it ends in a slash so a field
        /// name can follow directly.
        /// </summary>
        private const string Panel = "BotsSettingsSubview/";

        /// <summary>
        /// Unlike ActivitiesDriver.EnterAsAdmin, this gives the activities admin role only. The
        /// list names the button: "Bots" clicks buttonActivitiesBots, and "Default" clicks
        /// buttonActivitiesDefault.
        /// </summary>
        private static void EnterAsAdmin(string list)
        {
            EnterGame(Roles(PlayerRoleIds.ActivitiesAdmin));
            Press(KeyCode.O);
            Click("buttonActivities" + list);
        }

        /// <summary>
        /// Finds the one ActivityItem whose textName shows the activity (Single throws if none or
        /// several match), clicks the named child button of that row and waits a second.
        /// </summary>
        private static void ClickRow(string button, string activity = "Bots")
        {
            Start.Program.Click(Object.FindObjectsOfType<ActivityItem>().Single(i => i.transform.Find("textName").GetComponent<TMP_Text>().text == activity)
                .transform.Find(button).gameObject);
            Wait(1);
        }

        /// <summary>
        /// Picks the dropdown option whose index is the enum's integer value, so the test counts on
        /// the options following the enum's numbering.
        /// </summary>
        private static void Choose(string dropdown, Enum value) => Start.Program.Select(Start.Program.Find(Panel + dropdown), Convert.ToInt32(value));

        /// <summary>
        /// Fills the bots' settings panel (a dropdown gets the value's place, an input the text), sends it and closes it.
        /// </summary>
        private static void Configure(params (string field, object value)[] fields)
        {
            ClickRow("buttonSettings");
            // Enums go through Choose; anything else, numbers included, is typed as its ToString
            // text, so 6 becomes "6".
            foreach (var (field, value) in fields)
                if (value is Enum e) Choose(field, e);
                else Type(Panel + field, value.ToString());
            // Sending stores the settings on the server (see Stored); buttonBackground then closes
            // the panel.
            Click(Panel + "buttonSend");
            Click(Panel + "buttonBackground");
        }

        /// <summary>
        /// Reads the bots' settings as the server holds them, at eventsRelated/&lt;event
        /// id&gt;/activities/20/data/&lt;settings id&gt;, blocking on the task through Result.
        /// </summary>
        private static BotsSettings Stored() =>
            Server.Document("eventsRelated/" + EventId + "/activities/" + Bots + "/data/" + DataIds.ActivitySettings).GetSnapshotAsync().Result.ConvertTo<BotsSettings>();

        private static Bot[] ActiveBots => Object.FindObjectsOfType<Bot>();

        /// <summary>
        /// Includes inactive seats, since a seat taken by a bot is deactivated, as the seated test
        /// asserts.
        /// </summary>
        private static Seat[] Seats => Object.FindObjectsOfType<Seat>(true);

        /// <summary>
        /// Reads the player-state parameter from the bot's animator and casts it to CharacterState.
        /// </summary>
        private static CharacterState Animation(Bot bot) =>
            (CharacterState)bot.GetComponent<AvatarVisualizer>().GetAnimatorValue(AnimatorId.PlayerStateId);

        #region Bots

        [Fact]
        public void Bots_SentAndWoken_StandInTheZonesAndWalk_AndLeaveWhenPutToSleep()
        {
            EnterAsAdmin("Bots");
            Configure(("inputNumBots", 6));
            // Sending the settings spawns no bot; bots appear only after waking.
            Assert.Empty(ActiveBots);

            ClickRow("buttonWakeUp");

            Assert.Equal(ActivityState.Running, ActivitiesModel.GetActivityState(Bots));
            // These are the zones of the location holders named "Expo stands" and "Garden"; every
            // bot must stand inside one of them.
            var zones = Object.FindObjectsOfType<LocationHolder>().Where(h => h.name == "Expo stands" || h.name == "Garden").Select(h => h._data._zone).ToList();
            Bot[] bots = ActiveBots;
            Assert.Equal(6, bots.Length);
            Assert.All(bots, bot => Assert.Contains(zones, zone => ZoneUtil.IsInZone(zone, bot.transform.position)));
            // A second later, each position is matched to the same bot through its index in the
            // array. At least one bot must have moved, and at least one must play a walking or
            // running animation.
            var before = bots.Select(b => b.transform.position).ToList();
            Wait(1);
            Assert.Contains(bots, b => b.transform.position != before[Array.IndexOf(bots, b)]);
            Assert.Contains(bots, b => Animation(b) == CharacterState.Walking || Animation(b) == CharacterState.Running);

            ClickRow("buttonSleep");
            // Sleep removes every Bot component from the scene.
            Assert.Empty(ActiveBots);
        }

        /// <summary>
        /// With 20 asked, only 10 bots come and sit, the cap the first case expects from the seats;
        /// with 3 asked, all three sit.
        /// </summary>
        [Theory]
        [InlineData(20, 10)]
        [InlineData(3, 3)]
        public void Bots_Seated_TakeOneSeatEach_UpToTheSeats_AndFreeThemOnSleep(int numBots, int seated)
        {
            EnterAsAdmin("Bots");
            Configure(("dropdownBotsKind", BotsKind.Seat), ("inputNumBots", numBots));
            ClickRow("buttonWakeUp");

            Bot[] bots = ActiveBots;
            Assert.Equal(seated, bots.Length);
            Seat[] busy = Seats.Where(s => s.IsBusyByBot).ToArray();
            Assert.Equal(seated, busy.Length);
            // A busy seat's object is hidden while a bot sits on it.
            Assert.All(busy, seat => Assert.False(seat.gameObject.activeSelf));
            // Seats and bots come in no matching order, so both position lists are sorted by x,
            // then by z, before they are compared.
            Assert.Equal(busy.Select(s => s.GetSitPose().position).OrderBy(p => p.x).ThenBy(p => p.z),
                bots.Select(b => b.transform.position).OrderBy(p => p.x).ThenBy(p => p.z));
            Assert.All(bots, bot => Assert.Equal(CharacterState.SittingA, Animation(bot)));

            ClickRow("buttonSleep");
            // After sleep, every seat, inactive ones included, is shown and free again.
            Assert.All(Seats, seat => Assert.True(seat.gameObject.activeSelf && !seat.IsBusyByBot));
        }

        [Fact]
        public void Bots_TheSeedChoosesTheSeats_TheSameAtEachWake_AndThePrefabIndexTheBody()
        {
            EnterAsAdmin("Bots");
            Configure(("dropdownBotsKind", BotsKind.Seat), ("inputNumBots", 3), ("inputPrefabIndex", 1));
            // Positions of the busy seats as sorted strings, so that two wakes compare as sets of
            // seats.
            string[] Taken() => Seats.Where(s => s.IsBusyByBot).Select(s => s.GetSitPose().position.ToString()).OrderBy(p => p).ToArray();

            ClickRow("buttonWakeUp");
            string[] first = Taken();
            // Prefab index 1 gives bots whose names start with "BotB".
            Assert.All(ActiveBots, bot => Assert.StartsWith("BotB", bot.name));
            ClickRow("buttonSleep");
            ClickRow("buttonWakeUp");
            // Sleeping and waking again with the same seed takes the same seats.
            Assert.Equal(first, Taken());

            ClickRow("buttonSleep");
            Configure(("inputRandomSeed", 7));
            ClickRow("buttonWakeUp");
            // Only the seed changed, to 7, and the taken seats now differ from the first run.
            Assert.NotEqual(first, Taken());
        }

        [Fact]
        public void Bots_Clapping_EachClapsForItsDurationOnceAPeriod()
        {
            EnterAsAdmin("Bots");
            // Period 4, duration 1 and spread 0 make each bot clap for 1 second in every 4, a
            // quarter of the time.
            Configure(("dropdownBotsKind", BotsKind.SeatClapping), ("inputNumBots", 2), ("inputClapPeriod", 4), ("inputClapDuration", 1), ("inputClapSpread", 0));
            ClickRow("buttonWakeUp");

            int frames = 0, clapping = 0, other = 0;
            // Steps the engine frame by frame until 8 seconds of game time pass, counting each
            // frame the bots whose Clap or Wave child is active.
            for (float end = Time.time + 8f; Time.time < end; frames++)
            {
                EngineLoop.Frame();
                clapping += ActiveBots.Count(b => b.transform.Find("Clap").gameObject.activeSelf);
                other += ActiveBots.Count(b => b.transform.Find("Wave").gameObject.activeSelf);
            }

            // The ratio of clapping bot-frames to all bot-frames for the 2 bots should be about
            // 0.25, and is accepted from 0.2 to 0.3; no bot may wave.
            Assert.InRange(clapping / (2f * frames), 0.2f, 0.3f);
            Assert.Equal(0, other);
        }

        [Theory]
        [InlineData(BotsAvatar.DraftIds, 71)]
        [InlineData(BotsAvatar.PredefinedIds, 80)]
        public void Bots_WearTheAvatarsOfTheChosenSource(BotsAvatar source, int id)
        {
            EnterAsAdmin("Bots");
            Configure(("dropdownBotsAvatar", source), ("inputAvatarsIds", id), ("inputNumBots", 3));
            // The expected visualization is built from the draft or the predefined avatar with the
            // id, depending on the source.
            var expected = new AvatarVisualizationData();
            if (source == BotsAvatar.DraftIds) AvatarsModule.SetVisualization(expected, AvatarsModule.AvatarsAssets._draftAvatars.Single(a => a._id == id));
            else AvatarsModule.SetVisualization(expected, AvatarsModule.AvatarsAssets._predefinedAvatars.Single(a => a._id == id));

            ClickRow("buttonWakeUp");

            Assert.Equal(3, ActiveBots.Length);
            // Each bot's mesh indices followed by its material indices must equal the expected
            // ones, in order.
            Assert.All(ActiveBots, bot => Assert.Equal(expected.MeshesDataIndices.Concat(expected.MaterialDataIndices),
                bot.AvatarVisualization.MeshesDataIndices.Concat(bot.AvatarVisualization.MaterialDataIndices)));
        }

        [Theory]
        [InlineData(BotsKind.Moving, "containerActions containerMoving containerPositions", BotsAvatar.DraftIds, true)]
        [InlineData(BotsKind.Seat, "containerActions", BotsAvatar.DraftRolesMask, false)]
        [InlineData(BotsKind.SeatClapping, "containerClap", BotsAvatar.PredefinedIds, true)]
        [InlineData(BotsKind.Stand, "containerActions containerPositions", BotsAvatar.PredefinedRolesMask, false)]
        public void BotsPanel_ShowsTheSettingsOfTheKindAndOfTheAvatarSource(BotsKind kind, string shown, BotsAvatar avatar, bool byIds)
        {
            EnterAsAdmin("Bots");
            ClickRow("buttonSettings");

            Choose("dropdownBotsKind", kind);
            Choose("dropdownBotsAvatar", avatar);

            // shown lists the visible containers joined by spaces in this fixed order, e.g.
            // "containerActions containerPositions" for Stand.
            var containers = new[] { "containerActions", "containerClap", "containerMoving", "containerPositions" };
            Assert.Equal(shown, string.Join(" ", containers.Where(c => IsShown(Panel + c))));
            // byIds is true for DraftIds and PredefinedIds: those sources show the ids input, and
            // the others show the roles mask input.
            Assert.Equal(byIds, IsShown(Panel + "inputAvatarsIds"));
            Assert.Equal(!byIds, IsShown(Panel + "inputRolesMask"));
        }

        [Fact]
        public void BotsPanel_SendsWhatParses_DroppingBadIds_AndSendsNothingWhenANumberIsOutOfRange()
        {
            EnterAsAdmin("Bots");
            // The #n suffix picks the n-th of a row of inputs, counted from 1, as the stored
            // arrays show: #3 sets the third duration to 2.5.
            Configure(("dropdownBotsAvatar", BotsAvatar.DraftIds), ("inputAvatarsIds", "3, x,7"), ("inputsDurations#3", "2.5"),
                ("inputsProbabilities#1", 0), ("inputsPositionsExtentsMax#2", "0.25"));

            BotsSettings sent = Stored();
            Assert.Equal(BotsAvatar.DraftIds, sent.BotsAvatar);
            // "3, x,7" keeps 3 and 7 and drops x; untouched inputs keep their values, e.g.
            // durations 10 and 5.
            Assert.Equal(new[] { 3, 7 }, sent.AvatarsIds);
            Assert.Equal(new[] { 10f, 5f, 2.5f }, sent.Durations);
            Assert.Equal(new[] { 0, 10, 5 }, sent.Probabilities);
            Assert.Equal(new[] { 0.5f, 0.25f, 0.5f }, sent.PositionsExtentsMax);
            ClickRow("buttonSettings");
            // Reopened, the panel shows the ids as stored, joined by commas without spaces.
            Assert.Equal("3,7", InputText(Panel + "inputAvatarsIds"));

            // 40000 makes the send throw OverflowException, and the stored NumBots is still 100,
            // so the failed send changed nothing there.
            Type(Panel + "inputNumBots", "40000");
            Assert.Throws<OverflowException>(() => Click(Panel + "buttonSend"));
            Assert.Equal(100, Stored().NumBots);
        }

        #endregion

        #region Voting

        private static void WakeTalkingGame()
        {
            EnterAsAdmin("Default");
            ClickRow("buttonSettings", "Who am I");
            Click("WhoAmISettingsSubview/buttonSend");
            Click("WhoAmISettingsSubview/buttonBackground");
            ClickRow("buttonWakeUp", "Who am I");
            Click("adminParentSubview/buttonBackground");
        }

        /// <summary>
        /// Clicks a button of the rounds subview and waits a second for the vote to take effect.
        /// </summary>
        private static void Vote(string button)
        {
            Click("roundsSubview/" + button);
            Wait(1);
        }

        /// <summary>
        /// The activity's round as RoundsService holds it: round number, turn, state flags and
        /// whose turn it is.
        /// </summary>
        private static (short round, short turn, RoundStates states, int whoseTurn) Round()
        {
            var round = RoundsService.GetActivityRound(WhoAmI);
            return (round.Round, round.Turn, round.States, round.UserIdWhoseTurn);
        }

        /// <summary>
        /// The "votes/players" text of the numVotes&lt;kind&gt; counter, e.g. "1/2".
        /// </summary>
        private static string Votes(string kind) => Text("numVotes" + kind + "/textNum");

        [Fact]
        public void Voting_TwoPlayersVotes_CarryTheGameFromSigningUpToARoundAndItsWinner()
        {
            WakeTalkingGame();
            Assert.True(IsShown("whoAmISubview/votingSubview"));
            Assert.Equal("0/2", Votes("Next"));
            var peer = new PeerUser(UsersModel.CurrentRoomArea.RoomId);

            Vote("buttonBookIn");
            // The peer signs up and votes next for round 0, turn 0, which makes the count 1/2.
            peer.Round(RoundStates.InPreparing | RoundStates.VoteNextTurn, 0, 0);
            Assert.Equal("1/2", Votes("Next"));
            Vote("buttonVoteNext");
            // This player's vote moves the turn to 1 without starting a round, and the count still
            // reads 1/2.
            Assert.Equal((0, 1, RoundStates.InPreparing | RoundStates.VoteNextTurn, 0), Round());
            Assert.Equal("1/2", Votes("Next"));

            // The peer votes again with turn 1; this player's second vote then starts round 1 at
            // turn 2 with this player to speak, and the count goes back to 0/2.
            peer.Round(RoundStates.InPreparing | RoundStates.VoteNextTurn, 0, 1);
            Vote("buttonVoteNext");
            Assert.Equal((1, 2, RoundStates.InProgress, UsersModel.CurrentUserId), Round());
            Assert.Equal("A.", Text("whoseTurn/textNameInitials"));
            Assert.Equal("0/2", Votes("Next"));

            // The peer votes to accept the winner; this player's vote then turns the round to
            // Winning at turn 3.
            peer.Round(RoundStates.InProgress | RoundStates.VoteWinnerAccept, 1, 2);
            Assert.Equal("1/2", Votes("Winner"));
            Vote("buttonVoteWinner");
            Assert.Equal((1, 3, RoundStates.Winning, UsersModel.CurrentUserId), Round());
        }

        [Fact]
        public void Voting_APlayerVotingNextTwiceAlone_DoesNotCarryTheVote()
        {
            WakeTalkingGame();
            Vote("buttonBookIn");

            Vote("buttonVoteNext");
            Vote("buttonVoteNext");

            // Two votes by one player carry nothing: the round stays empty and the count stays at
            // 1/2.
            Assert.Equal((0, 0, RoundStates.None, 0), Round());
            Assert.Equal("1/2", Votes("Next"));
        }

        [Fact]
        public void Voting_NextTurnInARunningRound_PassesTheTurnToTheNextPlayerInTheRound()
        {
            WakeTalkingGame();
            var peer = new PeerUser(UsersModel.CurrentRoomArea.RoomId);
            Vote("buttonBookIn");
            // The peer starts round 1 with this player's turn.
            peer.StartRound(1, UsersModel.CurrentUserId);

            // After the peer's next-turn vote, this player's vote passes the turn to the peer at
            // turn 1, which is shown as "B.", the initial of the peer's badge name.
            peer.Round(RoundStates.InProgress | RoundStates.VoteNextTurn, 1, 0);
            Vote("buttonVoteNext");

            Assert.Equal((1, 1, RoundStates.InProgress, OtherUser), Round());
            Assert.Equal("B.", Text("whoseTurn/textNameInitials"));
        }

        [Theory]
        [InlineData(true, RoundStates.InProgress)]
        [InlineData(false, RoundStates.None)]
        public void Voting_APlayerWhoSignedUp_JoinsTheRoundOnceAnotherPlayersVoteStartsIt(bool bookIn, RoundStates expected)
        {
            WakeTalkingGame();
            var peer = new PeerUser(UsersModel.CurrentRoomArea.RoomId);
            if (bookIn) Vote("buttonBookIn");

            peer.StartRound(1, OtherUser);

            // Only the InProgress flag of this player's own round is compared: it is set if this
            // player signed up and clear if not. Either way, the peer's turn shows.
            Assert.Equal(expected, RoundsService.GetUserRound(UsersModel.CurrentUserId).States & RoundStates.InProgress);
            Assert.Equal("B.", Text("whoseTurn/textNameInitials"));
        }

        /// <summary>
        /// Another player nearby on the chat server: seen through its ping, then sending its round state and, when its vote
        /// carries, the game's round.
        /// </summary>
        private sealed class PeerUser
        {
            private readonly PeerClient _client;
            private readonly string _channel;
            /// <summary>
            /// Counts the peer's round updates, so each one goes out with a version one above the
            /// last, starting at 1.
            /// </summary>
            private int _version;

            public PeerUser(int room)
            {
                _channel = ChannelsUtil.GetVolatileNearbyRoomsChannelName(room);
                _client = new PeerClient(OtherUser, _channel, ChannelsUtil.GetSessionActivityChannelName(WhoAmI, 0));
                // The ping introduces OtherUser to this player with a badge named "Bob" and the
                // same room, before any round data is sent.
                Publish(_channel, new UserPingData
                {
                    SenderUserId = OtherUser, Avatar = new AvatarUserData { UserId = OtherUser }, PlayerRoles = new PlayerRolesData { UserId = OtherUser },
                    Badge = new BadgeData { UserId = OtherUser, StringArray = new[] { "Bob", "", "" }, ByteArray = new byte[3] },
                    RoomArea = new RoomAreaData { UserId = OtherUser, RoomId = room }, Sit = new SitData { UserId = OtherUser },
                    UniversalSession = new UniversalSessionUserData { UserId = OtherUser }, VoiceChat = new CommunicationData { UserId = OtherUser },
                });
            }

            public void Round(RoundStates states, short round, short turn)
            {
                // Packs the activity id, the state flags cast to a byte, the round and the turn
                // into the peer's session data.
                var session = new UniversalSessionUserData { UserId = OtherUser, Version = ++_version };
                (session.Data.Int, session.Data.Byte, session.Data.Short0, session.Data.Short1) = (WhoAmI, (byte)states, round, turn);
                Publish(_channel, session);
            }

            public void StartRound(short round, int whoseTurn)
            {
                // Marks the peer as in progress first, then publishes the activity's own session
                // data (whose turn, in-progress state, round) with version 1 on the session
                // channel.
                Round(RoundStates.InProgress, round, 0);
                var session = new UniversalSessionActivityData { ActivityId = WhoAmI, DataId = 0, Version = 1 };
                (session.Data.Int, session.Data.Byte, session.Data.Short0) = (whoseTurn, (byte)RoundStates.InProgress, round);
                Publish(ChannelsUtil.GetSessionActivityChannelName(WhoAmI, 0), session);
            }

            private void Publish(string channel, SerializedData data)
            {
                // Waits a second after each publish so the game receives it before the next step.
                _client.Publish(channel, data);
                Wait(1);
            }
        }

        #endregion
    }
}
