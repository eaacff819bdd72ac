/*
 * Shared channel state machine for call, zone and broadcast activities. EnsureJoin, EnsureLeave,
 * EnsurePause and EnsureRejoin move State between Inactive, Active and Paused. They call the
 * derived JoinImpl or LeaveImpl only on real transitions, and for non-broadcast kinds they publish
 * the user's call-zone data to nearby rooms. Pause modes from CommunicationModel pause matching
 * channels, and exiting a pause mode resumes paused ones. While a channel is active with distance
 * muting or spatial voice, a coroutine spreads per-user mute and spatial updates over frames, and
 * a delayed check handles a user count above the configured limit.
 */
using SelviVio.Runtime.Activities.Entities;
using SelviVio.Runtime.Activities.Modules.Communication.Model.Data;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using SelviVio.Runtime.Core.Models.Activities.Enumerations;
using SelviVio.Runtime.Core.Models.Communication;
using SelviVio.Runtime.Core.Models.Communication.Data;
using SelviVio.Runtime.Core.Models.Communication.Enumerations;
using SelviVio.Runtime.Core.Models.Communication.VO;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Systems.Communication;
using SelviVio.Runtime.Libs.SerializationLib.Model.Enumerations;
using SelviVio.Runtime.App.Modules.Character;
using SelviVio.Runtime.App.Modules.Character.Entities;
using System.Collections;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Activities.Modules.Communication.Entities
{
    public abstract class BaseCommunicationActivity<T> : ActivityWithSettings<T> where T : BaseCommunicationSettings, new()
    {
        /// <summary>
        /// Channel name filled by the derived join call, used as the key for the muting and spatial
        /// updates.
        /// </summary>
        protected string LastChannelName;
        protected abstract CommunicationKind Kind { get; }
        protected abstract CommunicationMode Mode { get; }
        protected abstract VoiceOptionsData VoiceOptions { get; }
        protected abstract ZoneOptionsData ZoneOptions { get; }

        public override ActivityKind ActivityKind => ActivityKind.Communication;
        protected ChannelState State { get; private set; }
        /// <summary>
        /// Both flags are false when the derived class supplies no options.
        /// </summary>
        private bool ToMuteByDistance => ZoneOptions?.ToMuteByDistance ?? false;
        private bool UseSpatial => VoiceOptions?.UseSpatial ?? false;

        protected override void StartActivityRunning()
        {
            base.StartActivityRunning();

            CommunicationModel.OnEnterPauseMode += EnterPauseModeHandler;
            CommunicationModel.OnExitPauseMode += EnsureRejoin;
        }

        protected override void FinishActivityRunning()
        {
            base.FinishActivityRunning();

            CommunicationModel.OnEnterPauseMode -= EnterPauseModeHandler;
            CommunicationModel.OnExitPauseMode -= EnsureRejoin;
        }

        protected virtual void JoinImpl()
        {
            if (ToMuteByDistance || UseSpatial)
            {
                // The routine is not stored, because it ends by itself once State is no longer
                // Active.
                StartCoroutine(UsersPositionsRoutine());
            }
        }

        protected virtual void LeaveImpl() { }

        protected virtual long GetChannelHash()
        {
            // The activity id squared, XORed with ActivityStartId: id 2 and start id 5 give 4 ^ 5
            // = 1.
            return (long)_activityId * _activityId ^ ActivityStartId;
        }

        protected void EnsureRejoin()
        {
            // Only a Paused channel resumes; an Inactive one stays out.
            if (State == ChannelState.Paused)
            {
                EnsureJoin();
            }
        }

        protected void EnsureJoin()
        {
            if (State != ChannelState.Active)
            {
                // State becomes Active before JoinImpl, so the positions routine started there
                // sees Active on its first step. It is also set before ProcessCommunicationData,
                // so the new hash is published.
                State = ChannelState.Active;

                JoinImpl();
                ProcessCommunicationData();
            }
        }

        protected void EnsurePause()
        {
            EnsureLeave(true);
        }

        protected void EnsureLeave(bool pause = false)
        {
            // LeaveImpl and the publish run only for an Active channel. State changes first, so
            // the positions routine stops at its next frame.
            if (State == ChannelState.Active)
            {
                State = pause ? ChannelState.Paused : ChannelState.Inactive;

                LeaveImpl();
                ProcessCommunicationData();
            }

            // A plain leave always ends Inactive, including from Paused. A pause of a channel that
            // was not Active leaves State unchanged, so only an Active channel can become Paused.
            State = pause ? State : ChannelState.Inactive;
        }

        protected void ProcessUsersLimitAfterDelay()
        {
            // Deferred by Settings.Common.UsersLimitDelay. The State check in ProcessUsersLimit
            // covers a leave in the meantime.
            CoroutinesUtil.CallAfter(Settings.Common.UsersLimitDelay, this, ProcessUsersLimit);
        }

        protected void ProcessUsersLimit()
        {
            if (IsUsersLimitExceeded() && State == ChannelState.Active)
            {
                ProcessUsersLimitExceeded();
            }
        }

        private void ProcessCommunicationData()
        {
            // Broadcasts publish nothing here.
            if (Kind != CommunicationKind.Broadcast)
            {
                CommunicationData communicationData = UsersModel.CurrentCommunication;

                CallZoneState callZoneState = CommunicationModel.CallZoneState;
                bool match = callZoneState.Kind == Kind && callZoneState.Mode == Mode;
                bool active = State == ChannelState.Active && match;

                // The hash changes only while Active and when the call-zone state has this Kind
                // and Mode. Otherwise the previously published hash is kept, while the mode value
                // is always refreshed.
                communicationData.CallZoneHash = active ? GetChannelHash() : communicationData.CallZoneHash;
                communicationData.CallZoneModeValue = (byte)callZoneState.CallZoneMode;

                CommunicationSystem.SendSessionUser(communicationData, VolatileLevel.NearbyRooms);
            }
        }

        private bool IsUsersLimitExceeded()
        {
            // The local user counts as one: with UsersLimit 4, four other users give 5 > 4, which
            // exceeds the limit.
            int mineCount = 1;
            int otherCount = CommunicationModel.GetOtherUsers(Kind, Mode).Count;

            return mineCount + otherCount > Settings.Common.UsersLimit;
        }

        private void ProcessUsersLimitExceeded()
        {
            if (Kind == CommunicationKind.Broadcast)
            {
                CommunicationModel.StopBroadcast();
            }
            else
            {
                EnsureLeave();
            }

            Message.ShowIfNotEmpty(Settings.Common.UsersLimitMessageId, "cmn.Ok");
        }

        private void EnterPauseModeHandler()
        {
            // CallAndZone pauses the call and zone kinds in either mode. Video and Voice pause by
            // mode across all kinds, broadcasts included.
            bool match = CommunicationModel.PauseMode switch
            {
                CommunicationPauseMode.CallAndZone => Kind == CommunicationKind.Call || Kind == CommunicationKind.Zone,
                CommunicationPauseMode.Video => Mode == CommunicationMode.Video,
                CommunicationPauseMode.Voice => Mode == CommunicationMode.Voice,
                _ => false
            };

            if (match)
            {
                EnsurePause();
            }
        }

        private IEnumerator UsersPositionsRoutine()
        {
            // Read once when the routine starts: 0 when distance muting is off, and squared so
            // distances are compared without a square root.
            float muteDistance = ToMuteByDistance ? ZoneOptions.MuteDistance : 0;
            float sqrMuteDistance = muteDistance * muteDistance;

            int index = 0;
            while (State == ChannelState.Active)
            {
                MyLocalCharacterEntity character = CharacterModule.GetMyLocalCharacter();
                // Without a local character, the origin is used as the user's own position.
                Pose poseMy = character != null ? character.Pose : Pose.identity;

                var otherUsers = CommunicationModel.GetOtherUsers(Kind, Mode);
                int otherUsersCount = otherUsers.Count;
                // Per-frame round-robin budget: 10 users with UsersPositionsFrames 4 give 1 + 10 /
                // 4 = 3 updates. No users gives 0, which also avoids a modulo by zero below.
                int framesToProcess = otherUsersCount > 0 ? 1 + otherUsersCount / Settings.Common.UsersPositionsFrames : 0;

                for (var i = 0; i < framesToProcess; i++)
                {
                    // The index persists across frames, so updates resume where the previous frame
                    // stopped. The list is re-read each frame, and the modulo keeps the index in
                    // range as users come and go.
                    index = (index + 1) % otherUsersCount;
                    ProcessUserPosition(otherUsers[index], poseMy, sqrMuteDistance);
                }

                yield return null;
            }
        }

        private void ProcessUserPosition(int otherUserId, Pose poseMy, float sqrMuteDistance)
        {
            bool muteByDistance = false;

            OtherLocalCharacterEntity otherCharacter = CharacterModule.GetOtherLocalCharacter(otherUserId);
            bool otherUserCharacterExists = otherCharacter != null;
            // A missing character is placed at the origin, and its spatial data falls back to
            // SpatialInfo.Default.
            Pose otherUserPose = otherUserCharacterExists ? otherCharacter.Pose : Pose.identity;

            float sqrDist = (otherUserPose.position - poseMy.position).sqrMagnitude;

            if (ToMuteByDistance)
            {
                // Muting is sent on every update, so it is cleared once the user comes back in
                // range.
                muteByDistance = sqrDist > sqrMuteDistance;
                CommunicationModel.UpdateMuting(LastChannelName, otherUserId, new MutingInfo(muteByDistance));
            }

            // Muted users get no spatial update.
            if (!muteByDistance && UseSpatial)
            {
                SpatialInfo spatialInfo = SpatialInfo.Default;

                if (otherUserCharacterExists)
                {
                    VoiceOptionsData voiceData = VoiceOptions;

                    float maxDist = voiceData.SpatialDistanceMax;
                    float minDist = voiceData.SpatialDistanceMin;
                    float spatialFactor = voiceData.SpatialFactor;
                    byte power = voiceData.SpatialFading;

                    float spatialFactor_1 = 1 - spatialFactor;

                    Vector3 positionMy = poseMy.position;
                    Vector3 position = otherUserPose.position;
                    Quaternion inverseMyRotation = Quaternion.Inverse(poseMy.rotation);

                    float dist = Mathf.Sqrt(sqrDist);

                    // InverseLerp from max to min is 1 at or inside SpatialDistanceMin and 0 at or
                    // beyond SpatialDistanceMax. With min 2, max 10 and distance 6 it is 0.5,
                    // which is then shaped by PowFast with SpatialFading.
                    float distMult = MathUtil.PowFast(Mathf.InverseLerp(maxDist, minDist, dist), power);

                    // SpatialFactor blends the fading with a constant: factor 0.8 and distMult
                    // 0.25 give 0.2 + 0.2 = 0.4, and factor 0 gives 1 at any distance.
                    float distValue = spatialFactor * distMult + spatialFactor_1;
                    Vector3 localPosition = positionMy.ToLocalUnscaled(inverseMyRotation, position);
                    // Scaled by the factor, so a user along the right axis gives the full factor
                    // and one straight ahead gives 0.
                    float directionValue = spatialFactor * localPosition.x / localPosition.magnitude; //cos(myTransform.right, spDirection)

                    spatialInfo = new SpatialInfo(directionValue, distValue);
                }

                CommunicationModel.UpdateSpatial(LastChannelName, otherUserId, spatialInfo);
            }
        }

        /// <summary>
        /// Paused differs from Inactive only in that EnsureRejoin can resume it.
        /// </summary>
        protected enum ChannelState
        {
            Inactive,
            Active,
            Paused
        }
    }
}
