/*
 * Checks the static user, shared and activity models through their public calls, using the Me and
 * Peer ids. Each test subscribes a local handler to a static event or handler list and records
 * what reaches it. The unsubscription is handed to Later, so the handler does not stay attached to
 * the shared model after the test. Several tests feed data carrying version numbers and expect a
 * copy to reach handlers only when it is newer than the one already stored. The role tests work on
 * plain long bit masks.
 */
using System;
using System.Collections.Generic;
using PrinoNo.AssFramework.Runtime.App.Modules.Config;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Activities;
using SelviVio.Runtime.Core.Models.Activities.Enumerations;
using SelviVio.Runtime.Core.Models.Shared;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Configs;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Models.Users.Enumerations;
using SelviVio.Runtime.Core.Models.Users.Utils;
using SelviVio.Runtime.Core.Models.Users.VO;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.Activity;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.Shared;
using Xunit;

namespace Game.Tests.Core
{
    public class ModelsTests : NetworkTest
    {
        /// <summary>
        /// Adding a role together with WantsAsk to an empty mask must give the role's bit plus
        /// 2048, which is the WantsAsk bit. For SuperAdmin that is 128 | 2048 = 2176. Id 0 sets no
        /// bit, yet HasRole(0, 0) is true, so every mask counts as holding it.
        /// </summary>
        [Theory]
        [InlineData(0, 0L)]
        [InlineData(PlayerRoleIds.SanctionsAdmin, 1L)]
        [InlineData(PlayerRoleIds.SuperAdmin, 128L)]
        [InlineData(PlayerRoleIds.Reserved, 4096L)]
        public void RoleId_IsTheMaskBitOneBelow_AndIdZeroIsHeldByEveryMask(int roleId, long bit)
        {
            var mask = PlayerRolesUtil.AddRoles(new[] { roleId, PlayerRoleIds.WantsAsk }, 0L);

            Assert.Equal(bit | 2048L, mask);
            Assert.Equal(roleId == 0, PlayerRolesUtil.HasRole(roleId, 0L));
            // Removing the role clears only its own bit and leaves the 2048 from WantsAsk; for id
            // 0 there is no bit to clear.
            Assert.Equal(2048L, PlayerRolesUtil.RemoveRole(roleId, mask));
        }

        /// <summary>
        /// A fresh PlayerRolesConfig is loaded first, so the expected flags are those of its
        /// defaults. Both admin roles count as admin, SpeakerMain gives global voice and network,
        /// SpeakerAdditional gives only voice, and SpeakersModerator gives none of the three.
        /// </summary>
        [Theory]
        [InlineData(PlayerRoleIds.SanctionsAdmin, true, false, false)]
        [InlineData(PlayerRoleIds.SuperAdmin, true, false, false)]
        [InlineData(PlayerRoleIds.SpeakersModerator, false, false, false)]
        [InlineData(PlayerRoleIds.SpeakerMain, false, true, true)]
        [InlineData(PlayerRoleIds.SpeakerAdditional, false, true, false)]
        public void CurrentRole_DecidesAdminAndTheConfiguredGlobalVoiceAndNetworkRoles(int roleId, bool admin, bool voice, bool network)
        {
            ConfigModule.UpdateConfig(new PlayerRolesConfig());
            // Me becomes the current user with a mask that holds only this role, and the three
            // flags are read from that.
            UsersModel.PrepareCurrent(Me, PlayerRolesUtil.AddRole(roleId, 0L), string.Empty);

            Assert.Equal((admin, voice, network), (UsersModel.HasCurrentAdminRole, UsersModel.HasCurrentGlobalVoiceRole, UsersModel.HasCurrentGlobalNetworkRole));
        }

        [Fact]
        public void Sanctions_AreAnnouncedOnlyWhenTheKindsChange_AndAskingForSeveralKindsNeedsAll()
        {
            var changed = new List<int>();
            Action<int, SanctionsInfo> onChanged = (id, _) => changed.Add(id);
            UsersModel.OnSanctionsChanged += onChanged;
            Later(() => UsersModel.OnSanctionsChanged -= onChanged);

            UsersModel.ChangeSanctions(Peer, new SanctionsInfo { SanctionKinds = SanctionKinds.Chat | SanctionKinds.Interaction, NoteId = "a" });
            UsersModel.ChangeSanctions(Peer, new SanctionsInfo { SanctionKinds = SanctionKinds.Chat | SanctionKinds.Interaction, NoteId = "b" });

            // The second call repeats the same kinds with another NoteId, so only the first call
            // raises the event.
            Assert.Equal(new[] { Peer }, changed);
            // The stored info is not replaced by the second call either.
            Assert.Equal("a", UsersModel.GetSanctionsInfo(Peer).NoteId);
            Assert.True(UsersModel.IsUnderSanctions(Peer, SanctionKinds.Chat | SanctionKinds.Interaction));
            // When several kinds are asked for, all of them must be set; BadgePhoto is missing, so
            // this check fails.
            Assert.False(UsersModel.IsUnderSanctions(Peer, SanctionKinds.Chat | SanctionKinds.BadgePhoto));
            // Sanctions on Peer do not make the current user sanctioned.
            Assert.False(UsersModel.IsCurrentUnderSanctions(SanctionKinds.Chat));
        }

        /// <summary>
        /// A request for Peer goes through when the sanction falls on id 0. It is dropped when the
        /// target is Me, or when either Peer or Me carries the Interaction sanction.
        /// </summary>
        [Theory]
        [InlineData(Peer, 0, true)]
        [InlineData(Me, 0, false)]
        [InlineData(Peer, Peer, false)]
        [InlineData(Peer, Me, false)]
        public void WantInteract_IsDroppedForOneselfAndWhenEitherSideIsUnderInteractionSanction(int target, int sanctioned, bool expected)
        {
            var wanted = new List<int>();
            Action<int> onWant = wanted.Add;
            UsersModel.OnWantInteractWith += onWant;
            Later(() => UsersModel.OnWantInteractWith -= onWant);
            // The sanction is applied first, so HandleWantInteractWith already sees it.
            UsersModel.ChangeSanctions(sanctioned, new SanctionsInfo { SanctionKinds = SanctionKinds.Interaction });

            UsersModel.HandleWantInteractWith(target);

            Assert.Equal(expected, wanted.Contains(target));
        }

        [Fact]
        public void CurrentUserHandlers_FollowTheCurrentId_AndOnlyNewerVersionsAreDispatched()
        {
            var versions = new List<int>();
            Action<SitData> onSit = d => versions.Add(d.Version);
            UsersModel.AddHandlerForCurrent(onSit);
            Later(() => UsersModel.RemoveHandlerForCurrent(onSit));

            // Trace: Me v1 reaches the handler, and the repeated v1 is not newer, so it is
            // dropped. Peer v2 is stored but not dispatched while Me is current. After
            // PrepareCurrent(Peer) the handler follows Peer, so v3 is dispatched, while v2 is now
            // older than the stored 3 and is dropped.
            UsersModel.Handle(new SitData { UserId = Me, Version = 1 });
            UsersModel.Handle(new SitData { UserId = Me, Version = 1 });
            UsersModel.Handle(new SitData { UserId = Peer, Version = 2 });
            UsersModel.PrepareCurrent(Peer, 0L, string.Empty);
            UsersModel.Handle(new SitData { UserId = Peer, Version = 3 });
            UsersModel.Handle(new SitData { UserId = Peer, Version = 2 });

            Assert.Equal(new[] { 1, 3 }, versions);
            // GetSit returns the newest stored copy, which is 3 even though v2 arrived last.
            Assert.Equal(3, UsersModel.GetSit(Peer).Version);
        }

        [Fact]
        public void SharedData_IsDispatchedOnlyWhenNewer_WithServerAndSessionKeptApart()
        {
            var got = new List<string>();
            Action<SharedStoredData> onData = d => got.Add(d.GetType().Name + d.Version);
            // The handler is registered for the base SharedStoredData type, so it sees both server
            // and session data.
            SharedModel.DataEvents.AddAbstractHandler(onData);
            Later(() => SharedModel.DataEvents.RemoveAbstractHandler(onData));

            // Server v2 is dispatched and the older server v1 is not. Session v1 with the same
            // DataId 0 still goes through, because server and session data keep separate versions.
            // Server v3 is newer than 2, so it is dispatched too.
            SharedModel.Handle(new UniversalServerSharedData { DataId = 0, Version = 2 });
            SharedModel.Handle(new UniversalServerSharedData { DataId = 0, Version = 1 });
            SharedModel.Handle(new UniversalSessionSharedData { DataId = 0, Version = 1 });
            SharedModel.Handle(new UniversalServerSharedData { DataId = 0, Version = 3 });

            Assert.Equal(new[] { "UniversalServerSharedData2", "UniversalSessionSharedData1", "UniversalServerSharedData3" }, got);
            Assert.Equal(3, SharedModel.GetOrInitServer<UniversalServerSharedData>(0).Version);
        }

        [Fact]
        public void ActivityData_OlderVersionsAreIgnored_UntilTheActivitysDataIsReset()
        {
            var versions = new List<int>();
            Action<UniversalServerActivityData> onData = d => versions.Add(d.Version);
            ActivitiesModel.DataEvents.AddHandler(onData);
            Later(() => ActivitiesModel.DataEvents.RemoveHandler(onData));

            // v2 is dispatched and the older v1 is dropped. ResetDataFor(3) forgets what activity
            // 3 had stored, so the same v1 is accepted afterwards.
            ActivitiesModel.Handle(new UniversalServerActivityData { ActivityId = 3, DataId = 1, Version = 2 });
            ActivitiesModel.Handle(new UniversalServerActivityData { ActivityId = 3, DataId = 1, Version = 1 });
            ActivitiesModel.ResetDataFor(3);
            ActivitiesModel.Handle(new UniversalServerActivityData { ActivityId = 3, DataId = 1, Version = 1 });

            Assert.Equal(new[] { 2, 1 }, versions);
        }

        [Fact]
        public void ActivityState_GoesThroughPrepareStartFinish_AndFinishLeavesASleepingOneAsleep()
        {
            const int id = 31;
            var changes = new List<(int, ActivityState, ActivityState)>();
            Action<int, ActivityState, ActivityState> onChanged = (i, from, to) => changes.Add((i, from, to));
            ActivitiesModel.OnActivityStateChanged += onChanged;
            Later(() => ActivitiesModel.OnActivityStateChanged -= onChanged);

            // Finishing an activity that is still Sleeping raises no change, so the list starts at
            // the Prepare step. A later Finish on a running activity moves it to Waking, not
            // straight back to Sleeping.
            ActivitiesModel.FinishActivityRunning(id);
            ActivitiesModel.PrepareActivityRunning(id);
            ActivitiesModel.StartActivityRunning(id);
            ActivitiesModel.FinishActivityRunning(id);

            Assert.Equal(new[]
            {
                (id, ActivityState.Sleeping, ActivityState.PreparingToRun),
                (id, ActivityState.PreparingToRun, ActivityState.Running),
                (id, ActivityState.Running, ActivityState.Waking),
            }, changes);
        }
    }
}
