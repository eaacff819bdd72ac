/*
 * Tests for sanctions, marketing links and voice or video zones, calls and broadcasts, driven
 * through the game scene. Most tests first seed the server with `Running`, which writes each
 * activity's settings document and then the shared list of non-sleeping activities, so the
 * activities are live when `EnterGame` loads the user. Other tests have an admin change settings
 * through the admin list and read back the stored document with `Stored`. Each test then checks
 * the resulting state through `CallZoneMode`, the active channels, shown texts and messages that a
 * `PeerClient` exchanges.
 */
using System.Linq;
using PrinoNo.AgoraLib.Runtime.Model.Data;
using PrinoNo.AgoraLib.Runtime.Model.Enumerations;
using PrinoNo.AgoraLib.Runtime.Model.Interfaces;
using PrinoNo.AgoraLib.Runtime.Model.VO;
using PrinoNo.AssFramework.Runtime.App.Modules.Window;
using PrinoNo.AssFramework.Runtime.App.Modules.Window.Model.Enumerations;
using PrinoNo.CoreLib.Runtime.Components.ConditionsHandlers;
using SelviVio.Runtime.Activities.Modules.Communication.Model.Data;
using SelviVio.Runtime.Activities.Modules.Communication.Models.Call;
using SelviVio.Runtime.Activities.Modules.Communication.Models.Call.Data;
using SelviVio.Runtime.Activities.Modules.Communication.Models.Call.Enumerations;
using SelviVio.Runtime.Activities.Modules.Marketing.Entities;
using SelviVio.Runtime.Activities.Modules.Marketing.Model.Data;
using SelviVio.Runtime.Activities.Modules.Sanctions.Model;
using SelviVio.Runtime.Activities.Modules.Sanctions.Model.Data;
using SelviVio.Runtime.Activities.Subviews.Admin;
using SelviVio.Runtime.App.Services.PlayerRoles;
using SelviVio.Runtime.App.Subviews.Popups;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Activities.Data;
using SelviVio.Runtime.Core.Models.Communication;
using SelviVio.Runtime.Core.Models.Communication.Enumerations;
using SelviVio.Runtime.Core.Models.Local;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Models.Users.Enumerations;
using SelviVio.Runtime.Core.Models.Users.VO;
using SelviVio.Runtime.Core.Modules.Localization;
using SelviVio.Runtime.Core.Services.Agora.Model.Data;
using SelviVio.Runtime.Core.Services.PhotonChat;
using TMPro;
using UnityEngine;
using Xunit;
using static Game.Tests.App.AppDriver;
using static Game.Tests.App.GameDriver;
using Object = UnityEngine.Object;

namespace Game.Tests.Activities
{
    /// <summary>
    /// Sanctions, marketing and communication (voice and video zones, calls and broadcasts, screen sharing) in the game
    /// scene.
    /// </summary>
    public class ActivitiesTestsC : EngineTest
    {
        /// <summary>
        /// Activity ids that are used both as keys in the server paths and to pick the settings
        /// type in `Settings`.
        /// </summary>
        private const int SanctionsId = 19, MarketingId = 21, VoiceZoneId = 22, VideoZoneId = 23, VoiceCallId = 24, VideoCallId = 25;
        private const int VoiceBroadcastId = 26, VideoBroadcastId = 27;
        /// <summary>
        /// Id of a second user, used as a complaint target and as the peer in call tests.
        /// </summary>
        private const int Other = 777;
        /// <summary>
        /// Hierarchy path prefixes that are joined with child names for `Click`, `Text` and
        /// `IsShown`.
        /// </summary>
        private const string Panel = "PanelHudSubview(Clone)/";
        private const string Complaints = "SanctionsHudSubview(Clone)/";
        private const string Notification = "userNotificationSubview/";
        private const string Transmit = "TransmitAndBroadcastSubview/";

        private static int Me => UsersModel.CurrentUserId;
        /// <summary>
        /// Current mode of the single call or zone the user is in; `None` when the user is in
        /// neither.
        /// </summary>
        private static CallZoneMode Mode => CommunicationModel.CallZoneState.CallZoneMode;

        /// <summary>
        /// The text that the program shows for a localization id (the id where it has none).
        /// </summary>
        private static string Shown(string id) => id == null ? null : LocalizationModule.GetLocalizationFor(id);

        /// <summary>
        /// `Single` makes the test fail unless exactly one active channel matches the kind and
        /// mode.
        /// </summary>
        private static IAgoraChannel Channel(CommunicationKind kind, CommunicationMode mode) =>
            CommunicationModel.GetActiveChannels<AgoraChannelData>(kind, mode).Single().AgoraChannel;

        /// <summary>
        /// For id 22 the path is "eventsRelated/&lt;EventId&gt;/activities/22/data/" followed by
        /// the settings data id, which is the same document that `Running` writes and `Stored`
        /// reads.
        /// </summary>
        private static string SettingsPath(int id) => "eventsRelated/" + EventId + "/activities/" + id + "/data/" + DataIds.ActivitySettings;

        /// <summary>
        /// Blocks on the snapshot, so the document must already have been written, which happens
        /// when the admin's Send click completes.
        /// </summary>
        private static T Stored<T>(int id) => Server.Document(SettingsPath(id)).GetSnapshotAsync().Result.ConvertTo<T>();

        /// <summary>
        /// Settings that an admin stored earlier, for activities that run when the user enters.
        /// </summary>
        private static void Running(params BaseSettings[] settings)
        {
            // All given activities are listed as non-sleeping in one shared document, which is
            // written only after every settings document has been stored.
            var running = new ActivitiesData();
            foreach (BaseSettings s in settings)
            {
                // `DataId` is stamped on each settings object so the stored document matches what
                // an admin's Send produces.
                s.DataId = DataIds.ActivitySettings;
                Server.Document(SettingsPath(s.ActivityId)).SetAsync(s).Wait();
                running.NonSleepingActivities.Add(new ActivityData { ActivityId = s.ActivityId });
            }
            // The shared activities document replaces any earlier one, so only the activities
            // passed to this call run.
            Server.Document("eventsRelated/" + EventId + "/shared/" + DataIds.Activities).SetAsync(running).Wait();
        }

        /// <summary>
        /// Maps a communication activity id to an empty settings object of its type; any id not
        /// listed, including `VoiceBroadcastId` and `SanctionsId`, gets voice broadcast settings.
        /// </summary>
        private static BaseSettings Settings(int id)
        {
            switch (id)
            {
                case VoiceZoneId: return new VoiceZoneSettings { ActivityId = id };
                case VideoZoneId: return new VideoZoneSettings { ActivityId = id };
                case VoiceCallId: return new VoiceCallSettings { ActivityId = id };
                case VideoCallId: return new VideoCallSettings { ActivityId = id };
                case VideoBroadcastId: return new VideoBroadcastSettings { ActivityId = id };
                default: return new VoiceBroadcastSettings { ActivityId = id };
            }
        }

        /// <summary>
        /// Key O opens the admin panel, and `kind` picks the tab, so "Communication" clicks
        /// "buttonActivitiesCommunication".
        /// </summary>
        private static void OpenAdminList(string kind)
        {
            Press(KeyCode.O);
            Click("buttonActivities" + kind);
        }

        private static void ClickItem(string activity, string button)
        {
            // Finds the list row by its shown name; `Single` fails if the row is missing or the
            // name appears on more than one row.
            ActivityItem item = Object.FindObjectsOfType<ActivityItem>().Single(i => i.transform.Find("textName").GetComponent<TMP_Text>().text == activity);
            Start.Program.Click(item.transform.Find(button).gameObject);
            Wait(1);
        }

        /// <summary>
        /// What the complaint popup sends about a user (the popup does not open in this scene: its reason toggles have
        /// no label).
        /// </summary>
        private static void Complain(int userId, string note, long reasons)
        {
            // Sent as a hidden public chat message that names the target by badge; `reasons` is a
            // bit mask, so 0b10 selects reason 1.
            PhotonChatService.SendHiddenPublic(new ComplaintVolatileData { ActivityId = SanctionsId, BadgeOther = UsersModel.GetBadge(userId), Note = note, ReasonsMask = reasons });
            Wait(1);
        }

        /// <summary>
        /// What the sanctions popup's Apply asks for (that popup does not open here either).
        /// </summary>
        private static void Sanction(SanctionKinds kinds, bool notify, string note = "")
        {
            // Targets the current user with reason mask 0b10; the one-second wait lets the
            // dispatched sanction come back to the user's own client.
            SanctionsModel.DispatchWantApplySanctions(Me, new SanctionsInfo { SanctionKinds = kinds, NotifyUser = notify, NoteId = note, ReasonsMask = 0b10 });
            Wait(1);
        }

        [Fact]
        public void Sanctions_AComplaintReachesTheAdmin_WhoseSanctionsReachTheUser()
        {
            // The user holds both admin roles, so it can wake the activity and also receives the
            // complaints.
            EnterGame(Roles(PlayerRoleIds.ActivitiesAdmin, PlayerRoleIds.SanctionsAdmin));
            OpenAdminList("Default");
            // Opening the settings and sending them unchanged stores a sanctions settings document
            // before the activity is woken.
            ClickItem("Sanctions", "buttonSettings");
            Click("SanctionsSettingsSubview/buttonSend");
            Click("SanctionsSettingsSubview/buttonBackground");
            ClickItem("Sanctions", "buttonWakeUp");
            Click("adminParentSubview/buttonBackground");

            // The user complains about itself, so the same client acts as complainer, admin and
            // sanctioned user.
            Complain(Me, "rude", 0b10);
            Assert.Equal("1", Text(Complaints + "buttonComplaints/textNumComplaints"));
            Click(Complaints + "buttonComplaints");
            Click("buttonSanctionsAdminSubview");
            Click("buttonComplaintsUsers");
            Assert.Equal(Name, Text("SanctionsAdminSubview(Clone)/itemsContainer/itemPrefab/textName"));

            Sanction(SanctionKinds.Chat, true, "be nice");
            Assert.Equal(Shown("act.SanctionKind2"), Text("SanctionsAdminSubview(Clone)/itemsContainer/itemPrefab/textSanctionKinds"));
            // Reason mask 0b10 sets bit 1, which the notification shows as "act.SanctionsReason1";
            // the note is passed through `Shown` like the ids.
            Assert.Equal(new[] { "act.SanctionsOn", "act.SanctionsReason1", "act.SanctionKind2", "be nice" }.Select(Shown),
                new[] { "message", "textReasons", "textSanctionKinds", "textNote" }.Select(t => Text(Notification + t)));
            Assert.True(UsersModel.IsUnderSanctions(Me, SanctionKinds.Chat));

            // The complaint badge is expected to still show 1 after a second complaint that
            // carries an empty reason mask.
            Complain(Me, "again", 0);
            Assert.Equal("1", Text(Complaints + "buttonComplaints/textNumComplaints"));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Sanctions_OnlyASanctionsAdmin_CollectsComplaints_OneNotePerComplainer(bool sanctionsAdmin)
        {
            // Here the settings come from the server, not from the admin list, so the role alone
            // decides whether complaints are collected.
            EnterGame(Roles(sanctionsAdmin ? PlayerRoleIds.SanctionsAdmin : PlayerRoleIds.ActivitiesAdmin),
                () => Running(new SanctionsSettings { ActivityId = SanctionsId }));

            // Both complaints come from the same complainer, so the test expects the count to
            // reach 2 while only the later note, "rude", is kept.
            Complain(Other, "spam", 0b10);
            Complain(Other, "rude", 0b100);

            ComplaintsData complaints = SanctionsModel.GetComplaints(Other);
            Assert.Equal(sanctionsAdmin ? 2 : 0, complaints.NumComplaints);
            Assert.Equal(sanctionsAdmin ? new[] { "rude" } : new string[0], complaints.NoteByUserId.Values.ToArray());
            Assert.Equal(sanctionsAdmin, IsShown(Complaints + "buttonComplaints"));
        }

        [Theory]
        [InlineData(SanctionKinds.Chat, false, true, "act.SanctionsOn")]
        [InlineData(SanctionKinds.Prevention, false, true, "act.SanctionsPrevention")]
        [InlineData(SanctionKinds.Chat, true, true, "act.SanctionsOff")]
        [InlineData(SanctionKinds.Chat, false, false, null)]
        public void Sanctions_TheUserToBeNotified_IsToldWhetherSanctionsAreOnOffOrAPrevention(SanctionKinds kinds, bool cancel, bool notify, string message)
        {
            // The user has no admin role; the sanctions only have to reach it as their target.
            EnterGame(server: () => Running(new SanctionsSettings { ActivityId = SanctionsId }));

            // When the case cancels, the apply is sent without notice, so any message shown comes
            // only from the cancel.
            Sanction(kinds, notify && !cancel);
            if (cancel)
            {
                SanctionsModel.DispatchWantCancelSanctions(Me, notify);
                Wait(1);
            }

            Assert.Equal(Shown(message), IsShown(Notification + "message") ? Text(Notification + "message") : null);
            // A cancel leaves `WasUnderSanctions` instead of clearing the kinds; otherwise the
            // applied kinds stay.
            Assert.Equal(cancel ? SanctionKinds.WasUnderSanctions : kinds, UsersModel.GetSanctionsInfo(Me).SanctionKinds);
        }

        [Fact]
        public void SanctionsSettings_KeepOneReasonAtLeast_AndDropEmptyReasonsWhenSent()
        {
            EnterGame(Roles(PlayerRoleIds.ActivitiesAdmin));
            OpenAdminList("Default");
            ClickItem("Sanctions", "buttonSettings");
            // Three removals are tried, but the remove button is expected to disappear once a
            // single reason is left.
            for (int i = 0; i < 3; i++) Click("SanctionsSettingsSubview/buttonRemoveReason");
            Assert.False(IsShown("SanctionsSettingsSubview/buttonRemoveReason"));

            // The added reason is left empty, so Send has to drop it; clicking the toggle leaves
            // `AllowComplaints` false.
            Click("SanctionsSettingsSubview/buttonAddReason");
            Click("SanctionsSettingsSubview/toggleAllowComplaints");
            Click("SanctionsSettingsSubview/buttonSend");

            var stored = Stored<SanctionsSettings>(SanctionsId);
            // Only the one kept reason is stored, as a localization id and not as shown text.
            Assert.Equal(new[] { "act.SanctionsReason0" }, stored.ReasonIds);
            Assert.False(stored.AllowComplaints);
            // With one reason left after the send, removal stays unavailable.
            Assert.False(IsShown("SanctionsSettingsSubview/buttonRemoveReason"));
        }

        [Fact]
        public void Marketing_TheAdminsLinkIsStored_AndItsTriggerIsArmedOnlyWhileRunning()
        {
            EnterGame(Roles(PlayerRoleIds.ActivitiesAdmin));
            OpenAdminList("Default");
            ClickItem("Marketing link", "buttonSettings");
            // The popup text field takes the string as typed, and it is stored unchanged in
            // `PopupTextId`.
            Type("UrlSettingsSubview/inputUrl", "https://example.org/shop");
            Type("UrlSettingsSubview/inputPopupTextId", "Visit the shop?");
            Click("UrlSettingsSubview/toggleToShowPopup");
            Click("UrlSettingsSubview/buttonSend");
            Click("UrlSettingsSubview/buttonBackground");

            var stored = Stored<UrlSettings>(MarketingId);
            // Clicking the popup toggle once leaves `ToShowPopup` false in the stored settings.
            Assert.Equal(("https://example.org/shop", "Visit the shop?", false), (stored.Url, stored.PopupTextId, stored.ToShowPopup));

            // Looked up including inactive children, because the trigger object is disabled while
            // the activity sleeps.
            GameObject trigger = Object.FindObjectOfType<UrlActivity>().GetComponentInChildren<DispatchConditionsHandler>(true).gameObject;
            // Waking and then sleeping first shows that sleep disarms the trigger; the second wake
            // re-arms the same object.
            ClickItem("Marketing link", "buttonWakeUp");
            ClickItem("Marketing link", "buttonSleep");
            Assert.False(trigger.activeSelf);
            ClickItem("Marketing link", "buttonWakeUp");
            Assert.True(trigger.activeSelf);
        }

        [Fact]
        public void Zone_ARunningZone_HoldsTheUser_UntilTheAdminPutsItToSleep()
        {
            EnterGame(Roles(PlayerRoleIds.ActivitiesAdmin), () => Running(Settings(VoiceZoneId)));
            Assert.Equal(CallZoneMode.VoiceZone, Mode);
            // The zone panel lists the users in the zone, here only the current user.
            Assert.Equal(Name, Text(Panel + "scrollRect/Viewport/Content/itemPrefab/textName"));

            OpenAdminList("Communication");
            // Putting the zone to sleep takes the user out of the call state and empties the panel
            // list.
            ClickItem("Voice zone", "buttonSleep");
            Assert.Equal(CallZoneMode.None, Mode);
            Assert.False(IsShown(Panel + "scrollRect/Viewport/Content/itemPrefab"));

            ClickItem("Voice zone", "buttonWakeUp");
            Assert.Equal(CallZoneMode.VoiceZone, Mode);
        }

        /// <summary>
        /// A limit of 0 is exceeded by the single user, who leaves with the limit message; a limit
        /// of 1 fits, so the user stays and no popup is shown.
        /// </summary>
        [Theory]
        [InlineData(0, CallZoneMode.None, "act.cmu.UsersLimit")]
        [InlineData(1, CallZoneMode.VoiceZone, null)]
        public void Zone_OverItsUsersLimit_IsLeftAfterTheDelay_WithTheLimitMessage(int limit, CallZoneMode mode, string message)
        {
            var zone = new VoiceZoneSettings { ActivityId = VoiceZoneId };
            zone.Common.UsersLimit = limit;
            // A one-second delay keeps the leave short enough that it has happened by the time
            // `EnterGame` returns.
            zone.Common.UsersLimitDelay = 1;
            EnterGame(server: () => Running(zone));

            Assert.Equal(mode, Mode);
            Assert.Equal(Shown(message), IsShown("messagePopup") ? Text("messagePopup/textContent") : null);
        }

        [Fact]
        public void Zone_TheRefreshButton_LeavesTheZoneForThreeSeconds()
        {
            EnterGame(server: () => Running(Settings(VoiceZoneId)));

            // Refresh leaves the zone at once, and the user is expected back in it after a
            // three-second wait.
            Click(Panel + "buttonRefresh");
            Assert.Equal(CallZoneMode.None, Mode);
            Wait(3);
            Assert.Equal(CallZoneMode.VoiceZone, Mode);
        }

        [Fact]
        public void VideoZone_JoinsAVideoChannelWithTheStoredVideoOptions_WhichPublishesNoCameraWhereThereIsNone()
        {
            var zone = new VideoZoneSettings { ActivityId = VideoZoneId };
            // High-quality options of 640x360 at 15 fps with dual stream off are expected to reach
            // the channel unchanged, as `VideoOptions(640, 360, 15)`.
            zone.Video.WidthHigh = 640;
            zone.Video.HeightHigh = 360;
            zone.Video.FrameRateHigh = 15;
            zone.Video.UseDualStream = false;
            EnterGame(server: () => Running(zone));
            Assert.Equal(CallZoneMode.VideoZone, Mode);

            IAgoraChannel channel = Channel(CommunicationKind.Zone, CommunicationMode.Video);
            Assert.True(channel.Options.UseVideo);
            Assert.Equal(new VideoOptions(640, 360, 15), channel.Options.VideoHigh);
            // The local options are still expected to start in low video mode even though dual
            // stream is off.
            Assert.Equal((false, VideoMode.Low), (channel.LocalOptions.UseDualStream, channel.LocalOptions.VideoMode));

            // Video transmission is requested, but with no camera present the channel is expected
            // not to publish video after 1.5 seconds.
            CommunicationModel.ChangeTransmitVideo(true);
            Wait(1.5f);
            Assert.False(channel.LocalOptions.PublishVideo);
        }

        [Theory]
        [InlineData(CommunicationMode.Voice, false)]
        [InlineData(CommunicationMode.Voice, true)]
        [InlineData(CommunicationMode.Video, false)]
        public void Call_TheAdminsJoinAll_PutsTheUserInTheCallOfItsMode_LeftByExitOrLeaveAll(CommunicationMode mode, bool leaveAll)
        {
            // One theory covers both modes: the mode picks the activity id, the expected call mode
            // and whether the channel uses video.
            bool video = mode == CommunicationMode.Video;
            EnterGame(server: () => Running(Settings(video ? VideoCallId : VoiceCallId)));
            // Join All is sent by the current user from the admin button and confirmed, so it also
            // puts that user in the call.
            AdminAction(mode, CallAdminAction.JoinAll);
            Wait(1);
            Assert.Equal(video ? CallZoneMode.VideoCall : CallZoneMode.VoiceCall, Mode);
            Assert.Equal(video, Channel(CommunicationKind.Call, mode).Options.UseVideo);

            if (leaveAll) AdminAction(mode, CallAdminAction.LeaveAll);
            else
            {
                // Exit asks for confirmation with a text that depends on the mode; only Yes leaves
                // the call.
                Click(Panel + "buttonExit");
                Assert.Equal(Shown(video ? "act.cmu.ExitVideoConfirm" : "act.cmu.ExitVoiceConfirm"), Text("confirmPopup/textContent"));
                Click("confirmPopup/buttonYes");
            }
            Wait(1);
            Assert.Equal(CallZoneMode.None, Mode);
        }

        // The admin's button for the action and mode, confirmed.
        private static void AdminAction(CommunicationMode mode, CallAdminAction action)
        {
            // The button's object name joins the action and the mode, for example
            // "CallAdminButtonItemJoinAllVoice".
            Click("CallAdminButtonItem" + action + mode + "/button");
            Click("confirmPopup/buttonYes");
        }

        [Fact]
        public void Call_AUserLeftAlone_LeavesAfterTheAloneDuration()
        {
            var call = new VoiceCallSettings { ActivityId = VoiceCallId };
            // With `AloneDuration` 3, the user is still in the call after 2 seconds and out of it
            // after 3.5 seconds.
            call.Call.AloneDuration = 3;
            EnterGame(server: () => Running(call));
            AdminAction(CommunicationMode.Voice, CallAdminAction.JoinAll);

            Wait(2);
            Assert.Equal(CallZoneMode.VoiceCall, Mode);
            Wait(1.5f);
            Assert.Equal(CallZoneMode.None, Mode);
        }

        [Fact]
        public void Call_EnteringAZone_PausesTheCall_WhichResumesWhenTheZoneSleeps()
        {
            // A call and a zone run together; after Join All the zone is expected to win, so the
            // mode reads `VoiceZone`.
            EnterGame(Roles(PlayerRoleIds.ActivitiesAdmin), () => Running(Settings(VoiceCallId), Settings(VoiceZoneId)));
            AdminAction(CommunicationMode.Voice, CallAdminAction.JoinAll);
            Wait(1);
            Assert.Equal(CallZoneMode.VoiceZone, Mode);

            OpenAdminList("Communication");
            ClickItem("Voice zone", "buttonSleep");
            // Sleeping the zone brings back the paused call without a new Join All.
            Assert.Equal(CallZoneMode.VoiceCall, Mode);
        }

        [Theory]
        [InlineData(KeyCode.Y, CallAction.ResponseAccept, CallZoneMode.VoiceCall)]
        [InlineData(KeyCode.N, CallAction.ResponseReject, CallZoneMode.None)]
        public void Call_AnotherUsersRequest_IsAnsweredByKey_AndAnAcceptJoinsTheirCall(KeyCode key, CallAction answer, CallZoneMode mode)
        {
            EnterGame(server: () => Running(Settings(VoiceCallId)));
            // The peer is disposed at the end of the test, and it records what it receives in
            // `Received`.
            using var peer = new PeerClient(Other);
            RequestVoiceCall(peer);
            Assert.Equal(Shown("act.cmu.WantsVoiceCall"), Text("callRequestSubview/textContent"));

            // Y accepts and N rejects the shown request; each choice is expected to send the
            // matching response to the peer and close the request view.
            Press(key);
            Wait(1);

            // The reply keeps the requester as call creator, so an accept joins the call that
            // `Other` created.
            Assert.Contains(peer.Received, d => d is CallPrivateData c && c.CallAction == answer && c.CallData.IdCreator == Other);
            Assert.Equal(mode, Mode);
            Assert.False(IsShown("callRequestSubview"));
        }

        // The other user's request for a voice call of its own.
        private static void RequestVoiceCall(PeerClient peer)
        {
            // The request names `Other` as sender, badge and creator, which makes it a call of the
            // peer's own.
            var request = new CallPrivateData { SenderUserId = Other, BadgeData = new BadgeData { UserId = Other }, CallAction = CallAction.Request };
            request.CallData.IdCreator = Other;
            request.CallData.Mode = CommunicationMode.Voice;
            peer.SendPrivate(Me, request);
            Wait(1);
        }

        [Fact]
        public void Call_TheAdminsJoinAll_WhileInAnotherUsersCall_MovesTheUserToTheAdminsCall()
        {
            EnterGame(server: () => Running(Settings(VoiceCallId)));
            using var peer = new PeerClient(Other);
            RequestVoiceCall(peer);
            Press(KeyCode.Y);
            Wait(1);
            // The hash of the peer's accepted call is expected as 777 * 777 = 603729, with no
            // creation ticks set.
            Assert.Equal((long)Other * Other, UsersModel.CurrentCommunication.CallZoneHash);

            // Sender and creator 777 are the same user as `Other`, but creation ticks of 5 make
            // this a different call from the accepted one.
            var joinAll = new CallActivityData { ActivityId = VoiceCallId, SenderUserId = 777, CallAdminAction = CallAdminAction.JoinAll };
            joinAll.CallData.IdCreator = 777;
            joinAll.CallData.CreationTicks = 5;
            joinAll.CallData.Mode = CommunicationMode.Voice;
            // Sent as a hidden public message, as the admin's Join All goes out, so the user gets
            // it while it is in the peer's call.
            PhotonChatService.SendHiddenPublic(joinAll);
            Wait(1);

            Assert.Equal(CallZoneMode.VoiceCall, Mode);
            // `*` binds tighter than `^`, so the expected hash is 603729 XOR 5 = 603732, which
            // differs from the earlier hash and so shows the user has moved calls.
            Assert.Equal(777L * 777 ^ 5, UsersModel.CurrentCommunication.CallZoneHash);
        }

        [Fact]
        public void Call_AnOutgoingRequest_WaitsForTheAnswer_ThenJoinsTheCallersOwnCall()
        {
            EnterGame(server: () => Running(Settings(VoiceCallId)));
            using var peer = new PeerClient(Other);
            // The user calls the peer; a waiting view stays up until an answer arrives.
            CallModel.DispatchWantCall(CommunicationMode.Voice, Other);
            Wait(1);
            Assert.True(IsShown("callWaitingSubview"));

            // The test answers with the peer's received request itself, changing only sender,
            // badge and action, so the creator stays the current user.
            var request = peer.Received.OfType<CallPrivateData>().Single(c => c.CallAction == CallAction.Request);
            Assert.Equal(Me, request.CallData.IdCreator);
            request.SenderUserId = Other;
            request.BadgeData = new BadgeData { UserId = Other };
            request.CallAction = CallAction.ResponseAccept;
            peer.SendPrivate(Me, request);
            Wait(1);

            Assert.False(IsShown("callWaitingSubview"));
            // After the accept, the user is expected in its own call, the one it created with the
            // request.
            Assert.Equal(CallZoneMode.VoiceCall, Mode);
        }

        [Fact]
        public void Broadcast_AnAdditionalSpeakerGetsItWithControl_UntilTheAdminPutsItToSleep()
        {
            // The player roles admin role lets the user grant itself a role through
            // `PlayerRolesService`.
            EnterGame(Roles(PlayerRoleIds.ActivitiesAdmin, PlayerRoleIds.PlayerRolesAdmin), () => Running(Settings(VoiceBroadcastId)));
            Assert.Single(CommunicationModel.GetActiveChannels<AgoraChannelData>(CommunicationKind.Broadcast, CommunicationMode.Voice));
            OpenAdminList("Communication");

            // The new role is ORed into the current mask, so the admin roles are kept while the
            // additional speaker role is added.
            PlayerRolesService.SendCommand(Me, UsersModel.CurrentRolesMask | Roles(PlayerRoleIds.SpeakerAdditional));
            Wait(1);
            Assert.True(CommunicationModel.BroadcastBasic);
            Assert.True(IsShown("broadcastTopSubview"));

            ClickItem("Voice broadcast", "buttonSleep");
            Assert.False(CommunicationModel.BroadcastBasic);
            Assert.False(IsShown("broadcastTopSubview"));
            // Sleeping the broadcast is also expected to take the additional speaker role away and
            // close the voice broadcast channel.
            Assert.False(UsersModel.HasCurrentRole(PlayerRoleIds.SpeakerAdditional));
            Assert.Empty(CommunicationModel.GetActiveChannels<AgoraChannelData>(CommunicationKind.Broadcast, CommunicationMode.Voice));
        }

        [Fact]
        public void Broadcast_OverItsUsersLimit_IsStoppedWithTheLimitMessage()
        {
            var broadcast = new VoiceBroadcastSettings { ActivityId = VoiceBroadcastId };
            // A limit of 0 is exceeded as soon as this single user starts to broadcast.
            broadcast.Common.UsersLimit = 0;
            EnterGame(server: () => Running(broadcast));

            CommunicationModel.StartBroadcast();
            Wait(1);

            Assert.False(CommunicationModel.BroadcastBasic);
            Assert.Equal(Shown("act.cmu.UsersLimit"), Text("messagePopup/textContent"));
        }

        [Fact]
        public void VideoBroadcast_TheSpeakersStart_MakesThemItsPublisher_TheAudienceOtherwise()
        {
            EnterGame(Roles(PlayerRoleIds.SpeakerMain), () => Running(Settings(VideoBroadcastId)));
            // `local` is read once and checked again after each click, so the test expects the
            // channel to change this same object when the role switches.
            ChannelLocalOptionsData local = Channel(CommunicationKind.Broadcast, CommunicationMode.Video).LocalOptions;
            Assert.True(local.IsAudience);

            Click("BroadcastButtonItem/button");
            // Starting makes the speaker a publisher and stopping makes it audience again, with no
            // reconnect in between.
            Click(Transmit + "buttonBasicStart");
            Assert.True(CommunicationModel.BroadcastBasic);
            Assert.False(local.IsAudience);

            Click(Transmit + "buttonBasicStop");
            Assert.False(CommunicationModel.BroadcastBasic);
            Assert.True(local.IsAudience);
        }

        [Fact]
        public void PushToTalk_TheHotkeyTransmitsWhileHeld_AndATapWithinOneFrameEndsReleased()
        {
            EnterGame(Roles(PlayerRoleIds.SpeakerMain), () => Running(Settings(VideoBroadcastId)));
            // Push-to-talk is switched on before the panel opens, so transmission follows the M
            // key instead of staying on.
            LocalModel.ChangeUsePushToTalk(true);
            Click("BroadcastButtonItem/button");
            // The hotkey is read in the Hud, Middle and Popup modes, so a popup over the panel lets it through.
            BasicPopups.Message.Show("cmn.Cool", "cmn.Cool");

            // Holding M for one frame turns transmission on, and releasing it for one frame turns
            // it off.
            Input.SetKey(KeyCode.M, true);
            EngineLoop.Frame();
            Assert.True(CommunicationModel.TransmitAudio);
            Input.SetKey(KeyCode.M, false);
            EngineLoop.Frame();
            Assert.False(CommunicationModel.TransmitAudio);

            // A press and release that fall within one frame are expected to leave transmission
            // off after two frames.
            Input.SetKey(KeyCode.M, true);
            Input.SetKey(KeyCode.M, false);
            EngineLoop.Frames(2);
            Assert.False(CommunicationModel.TransmitAudio);
        }

        [Fact]
        public void ScreenShare_WithNoScreenToPick_StartsAtOnceInAFloatingWindow_UntilTheSpeakerStopsIt()
        {
            EnterGame(Roles(PlayerRoleIds.SpeakerMain), () => Running(Settings(VideoBroadcastId)));
            ChannelLocalOptionsData local = Channel(CommunicationKind.Broadcast, CommunicationMode.Video).LocalOptions;
            Click("BroadcastButtonItem/button");
            // The broadcast has to be started before the screen share button is used.
            Click(Transmit + "buttonBasicStart");

            // With no screen to choose, sharing starts without the selection view, using high
            // video without dual stream, and the floating window opens in its default size.
            Click(Transmit + "buttonScreenStart");
            Assert.True(CommunicationModel.BroadcastScreen);
            Assert.False(IsShown("selectScreenShareSubview"));
            Assert.Equal((false, VideoMode.High), (local.UseDualStream, local.VideoMode));
            Assert.Equal(FloatingMode.Default, WindowModule.FloatingMode);
            Assert.False(IsShown(Transmit + "buttonScreenStop"));

            // The floating window's buttons go from default to minimal to hidden, and only
            // `WindowModule.FloatingMode` records the change.
            Click("floatingScreenShareSubview/buttonMinimal");
            Assert.Equal(FloatingMode.Minimal, WindowModule.FloatingMode);
            Click("floatingScreenShareSubview/buttonHide");
            Assert.Equal(FloatingMode.None, WindowModule.FloatingMode);

            // Stopping the share brings back dual stream and low video mode and removes the
            // floating window button.
            Click(Transmit + "buttonScreenStop");
            Assert.False(CommunicationModel.BroadcastScreen);
            Assert.Equal((true, VideoMode.Low), (local.UseDualStream, local.VideoMode));
            Assert.False(IsShown("broadcastTopSubview/buttonFloatingWindow"));
        }

        /// <summary>
        /// Factor 1.5 is stored as 1 and -0.2 as 0; fading 12 becomes 8 and 0 becomes 1; frames 0
        /// becomes 1; "wide" does not parse and leaves 1280, while "640" is stored.
        /// </summary>
        [Theory]
        [InlineData("1.5", "12", "0", "wide", 1f, 8, 1, 1280)]
        [InlineData("-0.2", "0", "5", "640", 0f, 1, 5, 640)]
        public void CommunicationSettings_KeepTheSpatialValuesAndFramesInRange_AndWhatDoesNotParse(string factor, string fading, string frames, string width,
            float storedFactor, int storedFading, int storedFrames, int storedWidth)
        {
            const string form = "VideoZoneSettingsSubview/";
            EnterGame(Roles(PlayerRoleIds.ActivitiesAdmin));
            OpenAdminList("Communication");
            ClickItem("Video zone", "buttonSettings");
            Type(form + "inputSpatialFactor", factor);
            Type(form + "inputSpatialFading", fading);
            Type(form + "inputUsersPositionsFrames", frames);
            Type(form + "inputWidthHigh", width);
            // Surrounding spaces are expected to be trimmed, so "  act.full " is stored as
            // "act.full".
            Type(form + "inputUsersLimitMessageId", "  act.full ");
            Click(form + "buttonSend");

            var stored = Stored<VideoZoneSettings>(VideoZoneId);
            Assert.Equal((storedFactor, storedFading, storedFrames, storedWidth, "act.full"),
                (stored.Voice.SpatialFactor, (int)stored.Voice.SpatialFading, (int)stored.Common.UsersPositionsFrames, (int)stored.Video.WidthHigh, stored.Common.UsersLimitMessageId));
        }
    }
}
