/*
 * Holds the shared fixture and the tests for the communication layer. NetworkTest gives every test
 * fresh program statics, a wired communication system, the current user Me, a prepared event and
 * an initialised Firebase service. At disposal it runs the queued cleanups and then disconnects.
 * The tests send data through CommunicationSystem and let the engine loop run so chat channels
 * deliver it. They then read the result from the users, shared and activities models or from
 * Firebase storage. Covered: versioning of shared data, sending before connecting, user-document
 * retries, routing by volatile level, room channel switching, ping unpacking, activity channels
 * and voice vendor switching.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Firebase;
using Game.Tests.App;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Activities;
using SelviVio.Runtime.Core.Models.Communication;
using SelviVio.Runtime.Core.Models.Communication.Enumerations;
using SelviVio.Runtime.Core.Models.Shared;
using SelviVio.Runtime.Core.Models.Shared.Data;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Models.Users.Utils;
using SelviVio.Runtime.Core.Models.Users.VO;
using SelviVio.Runtime.Core.Services.Firebase;
using SelviVio.Runtime.Core.Services.PhotonChat;
using SelviVio.Runtime.Core.Services.PhotonChat.Model.Utils;
using SelviVio.Runtime.Core.Services.PhotonVoice;
using SelviVio.Runtime.Core.Systems.Communication;
using SelviVio.Runtime.Core.Systems.Communication.Model.Data;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.Activity;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.Shared;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;
using SelviVio.Runtime.Libs.SerializationLib.Model.Enumerations;
using UnityEngine;
using Xunit;

namespace Game.Tests.Core
{
    /// <summary>The program's statics fresh, handlers wired as GameApp does, Firebase initialised as ParentApp does, user and event prepared.</summary>
    public abstract class NetworkTest : EngineTest, IDisposable
    {
        /// <summary>
        /// Fixed user ids. Me becomes the current user in the constructor, and Peer stands for
        /// other clients. Both have their sanctions cleared in every test.
        /// </summary>
        protected const int Me = 40001;
        protected const int Peer = 40002;
        /// <summary>
        /// Cleanup actions run in the order they were added when the test is disposed, before the
        /// connections close.
        /// </summary>
        private readonly List<Action> _cleanup = new List<Action>();

        protected NetworkTest()
        {
            // Statics are reset first so that Init and the preparation after it start from empty
            // state rather than from the previous test's.
            ProgramStatics.Reset();
            CommunicationSystem.Init();
            // The chat service paces subscribing by Time.time, which each test starts again from 0.
            typeof(PhotonChatService).GetField("_lastSubscribingTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -float.MaxValue);
            UsersModel.ChangeSanctions(Me, SanctionsInfo.None);
            UsersModel.ChangeSanctions(Peer, SanctionsInfo.None);
            UsersModel.PrepareCurrent(Me, 0, string.Empty);
            SharedModel.PrepareEventWith(new StartEventData { _eventId = 7 });
            FirebaseService.Init();
        }

        /// <summary>
        /// An explicit implementation, so xUnit's disposal runs the queued cleanups and
        /// DisconnectAll. The plain Dispose call inside cannot reach this explicit member by name,
        /// so it goes to the inherited base Dispose.
        /// </summary>
        void IDisposable.Dispose()
        {
            _cleanup.ForEach(a => a());
            CommunicationSystem.DisconnectAll();
            Dispose();
        }

        /// <summary>
        /// Queues a cleanup step for Dispose. xUnit disposes the test class after a failed test as
        /// well, so the steps still run.
        /// </summary>
        protected void Later(Action cleanup) => _cleanup.Add(cleanup);

        /// <summary>
        /// Connects, then gives seven seconds of engine time for connections and the first channel
        /// subscriptions to finish before the test goes on.
        /// </summary>
        protected static void ConnectAll()
        {
            CommunicationSystem.Connect();
            EngineLoop.RunFor(7f);
        }

        /// <summary>
        /// One and a half seconds of engine time, used after each send or state change so
        /// deliveries can come back.
        /// </summary>
        protected static void Settle() => EngineLoop.RunFor(1.5f);
    }

    public class CommunicationTests : NetworkTest
    {
        [Fact]
        public void ServerShared_ComesBackThroughItsChannelWithTheNextVersion_AndIsStoredInFirestore()
        {
            ConnectAll();

            // Sends values 1 and 2 in turn, settling in between so the first reply arrives before
            // the second send. Each reply carries the next version, so afterwards both the model
            // and the stored document hold version 2 and value 2.
            for (var value = 1; value <= 2; value++)
            {
                var data = new UniversalServerSharedData { DataId = 4 };
                data.Data.Int = value;
                CommunicationSystem.SendServerShared(data);
                Settle();
            }

            var received = SharedModel.GetOrInitServer<UniversalServerSharedData>(4);
            Assert.Equal((2, 2), (received.Version, received.Data.Int));
            UniversalServerSharedData stored = null;
            // stored is read right after the call, so the test expects the callback to have run
            // already.
            FirebaseService.GetShared<UniversalServerSharedData>(4, d => stored = d);
            Assert.Equal((2, 2), (stored.Version, stored.Data.Int));
        }

        [Fact]
        public void SessionShared_SentBeforeConnecting_IsPublishedOnceItsChannelIsSubscribed()
        {
            // Sent before ConnectAll. Version 1 and value 3 after connecting show it was held and
            // then published once its channel was subscribed.
            var data = new UniversalSessionSharedData { DataId = 0 };
            data.Data.Int = 3;
            CommunicationSystem.SendSessionShared(data);

            ConnectAll();

            var received = SharedModel.GetOrInitSession<UniversalSessionSharedData>(0);
            Assert.Equal((1, 3), (received.Version, received.Data.Int));
        }

        [Theory]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public void UserRequest_RetriesUntilTheDocumentExists_ButNotAfterTheServerIsUnavailable(bool offline, bool expected)
        {
            // Offline makes the first attempt fail as unavailable, and in that case no retry is
            // expected, so the document written later is never picked up. Offline is cleared after
            // one frame, so only the first attempt sees it.
            FirebaseApp.Offline = offline;
            CommunicationSystem.RequestUserUntilSuccess<UniversalServerUserData>(Peer, 0);
            EngineLoop.Frame();
            FirebaseApp.Offline = false;
            // The document does not exist yet, so the first attempt finds nothing.
            Assert.False(UsersModel.HasServerData(Peer, 0));

            FirebaseService.SetUser(new UniversalServerUserData { UserId = Peer, DataId = 0, Version = 4 }, null);
            // Gives the retry loop 3.5 seconds of engine time to find the document that now
            // exists.
            EngineLoop.RunFor(3.5f);

            Assert.Equal(expected, UsersModel.HasServerData(Peer, 0));
        }

        /// <summary>
        /// Room, Shared, and Activity with the running activity 4 are expected to reach the
        /// listener. NearbyRooms, an activity id that is not running, and NoVolatileDistribution
        /// are expected not to arrive.
        /// </summary>
        [Theory]
        [InlineData(VolatileLevel.Room, 4, true)]
        [InlineData(VolatileLevel.NearbyRooms, 4, false)]
        [InlineData(VolatileLevel.Shared, 4, true)]
        [InlineData(VolatileLevel.Activity, 4, true)]
        [InlineData(VolatileLevel.Activity, 99, false)]
        [InlineData(VolatileLevel.NoVolatileDistribution, 4, false)]
        public void SessionUser_GoesToTheChannelOfItsLevel_SignedAsTheCurrentUser(VolatileLevel level, int activityId, bool expected)
        {
            var got = new List<UniversalSessionUserData>();
            PhotonChatService.DataEvents.AddHandler<UniversalSessionUserData>(got.Add);
            // got.Add makes a new delegate each time, but it compares equal because its target and
            // method match, so RemoveHandler finds the one that was added.
            Later(() => PhotonChatService.DataEvents.RemoveHandler<UniversalSessionUserData>(got.Add));
            // Activity 4 is started below, so it is finished at cleanup.
            Later(() => PhotonChatService.HandleActivityFinish(4));
            ConnectAll();
            PhotonChatService.HandleRoomChanged(2, new List<int> { 3 });
            PhotonChatService.HandleActivityPrepareRunning(4, new List<int>(), new List<int>());
            Settle();

            // The data says UserId Peer, but the check looks for Me at version 1. The send is
            // therefore expected to sign the data as the current user and give it the first
            // version.
            CommunicationSystem.SendSessionUser(new UniversalSessionUserData { UserId = Peer }, level, activityId);
            Settle();

            Assert.Equal(expected, got.Exists(d => d.UserId == Me && d.Version == 1));
        }

        [Fact]
        public void RoomChange_LeavesTheOldRoomChannel_AndListensToTheNewOne()
        {
            ConnectAll();
            PhotonChatService.HandleRoomChanged(8, new List<int>());
            Settle();
            PhotonChatService.HandleRoomChanged(9, new List<int>());
            Settle();
            // The peer subscribes to both the left room's channel and the current room's channel,
            // so it can publish on each.
            var peer = new PeerClient(Peer, ChannelsUtil.GetVolatileRoomChannelName(8), ChannelsUtil.GetVolatileRoomChannelName(9));

            // Data is published on the left room 8 and on the current room 9. The expected RoomId
            // 9 shows only the current room's data was applied, even though room 8's carries the
            // higher version.
            peer.Publish(ChannelsUtil.GetVolatileRoomChannelName(8), new RoomAreaData { UserId = Peer, Version = 2, RoomId = 8 });
            peer.Publish(ChannelsUtil.GetVolatileRoomChannelName(9), new RoomAreaData { UserId = Peer, Version = 1, RoomId = 9 });
            Settle();

            Assert.Equal(9, UsersModel.GetRoomAreaData(Peer).RoomId);
        }

        [Fact]
        public void PeerPing_OnAnObservedRoom_FillsEveryPartOfThatUserInTheUsersModel()
        {
            ConnectAll();
            // Room 12 is given as a nearby room of room 11, so the peer publishes on the
            // nearby-rooms channel of 12.
            PhotonChatService.HandleRoomChanged(11, new List<int> { 12 });
            Settle();
            var peer = new PeerClient(Peer, ChannelsUtil.GetVolatileNearbyRoomsChannelName(12));

            // One ping bundles avatar, badge, roles, room area, sit, session and voice data, all
            // for Peer. The asserts sample roles, room area, avatar and badge.
            peer.Publish(ChannelsUtil.GetVolatileNearbyRoomsChannelName(12), new UserPingData
            {
                SenderUserId = Peer,
                Avatar = new AvatarUserData { UserId = Peer }, Badge = new BadgeData { UserId = Peer },
                PlayerRoles = new PlayerRolesData { UserId = Peer, Mask = PlayerRolesUtil.AddRole(PlayerRoleIds.SpeakerMain, 0L) },
                RoomArea = new RoomAreaData { UserId = Peer, RoomId = 12 }, Sit = new SitData { UserId = Peer },
                UniversalSession = new UniversalSessionUserData { UserId = Peer }, VoiceChat = new CommunicationData { UserId = Peer },
            });
            Settle();

            Assert.True(UsersModel.HasRole(Peer, PlayerRoleIds.SpeakerMain));
            Assert.Equal(12, UsersModel.GetRoomAreaData(Peer).RoomId);
            Assert.True(UsersModel.ContainsAvatar(Peer) && UsersModel.ContainsBadge(Peer));
        }

        [Fact]
        public void ActivityData_TravelsOnlyWhileTheActivityRuns()
        {
            ConnectAll();
            // The two lists hold 1 and 2, the same ids as the server and session data sent below.
            PhotonChatService.HandleActivityPrepareRunning(6, new List<int> { 1 }, new List<int> { 2 });
            Settle();

            CommunicationSystem.SendServerActivity(new UniversalServerActivityData { ActivityId = 6, DataId = 1 });
            CommunicationSystem.SendSessionActivity(new UniversalSessionActivityData { ActivityId = 6, DataId = 2 });
            Settle();
            Assert.Equal(1, ActivitiesModel.GetOrInitServer<UniversalServerActivityData>(6, 1).Version);
            Assert.Equal(1, ActivitiesModel.GetOrInitSession<UniversalSessionActivityData>(6, 2).Version);
            UniversalServerActivityData stored = null;
            FirebaseService.GetActivity<UniversalServerActivityData>(6, 1, d => stored = d);
            // The server activity data is also written to Firebase, and its stored version matches
            // the one in the model.
            Assert.Equal(1, stored.Version);

            // After the finish the model is reset, so version 0 shows that the later send did not
            // come back.
            PhotonChatService.HandleActivityFinish(6);
            Settle();
            ActivitiesModel.ResetDataFor(6);
            CommunicationSystem.SendSessionActivity(new UniversalSessionActivityData { ActivityId = 6, DataId = 2 });
            Settle();
            Assert.Equal(0, ActivitiesModel.GetOrInitSession<UniversalSessionActivityData>(6, 2).Version);
        }

        [Theory]
        [InlineData(1, typeof(PhotonVoiceService))]
        [InlineData(9, null)]
        public void EventSettingsVendor_SwitchesTheVoiceProvider_UnderAPauseOfThreeSeconds(byte vendor, Type expected)
        {
            // Restores the event settings with a version 2 that has no vendor and waits out the
            // three-second pause. It then destroys any voice instance that was made, so the next
            // test starts without one.
            Later(() =>
            {
                SharedModel.Handle(new EventSettingsData { Version = 2 });
                EngineLoop.RunFor(3.1f);
                if (PhotonVoiceService.HasInstance) UnityEngine.Object.DestroyImmediate(PhotonVoiceService.Instance.gameObject);
            });

            SharedModel.Handle(new EventSettingsData { Version = 1, VoiceCommunication = vendor });

            // Vendor 1 is expected to select the Photon voice service and vendor 9 to leave no
            // provider. The switch happens at once, under a Voice pause.
            Assert.Equal(expected, CommunicationSystem.Voice?.GetType());
            Assert.Equal(CommunicationPauseMode.Voice, CommunicationModel.PauseMode);
            // 3.1 seconds passes the three-second pause, after which the mode returns to None.
            EngineLoop.RunFor(3.1f);
            Assert.Equal(CommunicationPauseMode.None, CommunicationModel.PauseMode);
        }
    }
}
