/*
 * Runs a call channel on top of the shared join, leave and pause state machine. A call is named by
 * its creator's user id and creation ticks, and that pair feeds the channel hash and the derived
 * class's channel calls. Peers exchange private request, accept and reject packets and
 * activity-wide admin packets. Both incoming packets and local user intents from CallModel end in
 * Join, EnsureJoin or EnsureLeave. Handlers are attached in StartActivityRunning and detached in
 * FinishActivityRunning, which also leaves any active call. While joined, a timer leaves the call
 * if no other call user stays for the configured alone duration.
 */
using SelviVio.Runtime.Activities.Modules.Communication.Model.Data;
using SelviVio.Runtime.Activities.Modules.Communication.Models.Call.Data;
using SelviVio.Runtime.Activities.Modules.Communication.Models.Call.Enumerations;
using SelviVio.Runtime.Core.Models.Communication;
using SelviVio.Runtime.Core.Models.Communication.Data;
using SelviVio.Runtime.Core.Models.Communication.Enumerations;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Systems.Communication;
using System.Collections;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using CallModel = SelviVio.Runtime.Activities.Modules.Communication.Models.Call.CallModel;
namespace SelviVio.Runtime.Activities.Modules.Communication.Entities
{
    public abstract class BaseCallActivity<T> : BaseCommunicationActivity<T> where T : BaseCallSettings, new()
    {
        /// <summary>
        /// Pending alone-timeout coroutine, null when none runs. It is restarted on join and, while
        /// active, on each change of other call users.
        /// </summary>
        private Coroutine _coroutineAloneLeave;
        protected override CommunicationKind Kind => CommunicationKind.Call;
        /// <summary>
        /// With no zone options, the base never mutes call users by distance.
        /// </summary>
        protected override ZoneOptionsData ZoneOptions => null;
        /// <summary>
        /// LastCreationTicks and LastIdCreator identify the current or last joined call. Both stay
        /// 0 until the first Join and are not cleared on leave.
        /// </summary>
        protected long LastCreationTicks { get; private set; }
        protected int LastIdCreator { get; private set; }

        protected override void StartActivityRunning()
        {
            base.StartActivityRunning();

            // Packets from other clients: activity-wide admin actions and private call requests
            // and responses.
            CommunicationSystem.Data.AddHandler<CallActivityData>(CallActivityHandler);
            CommunicationSystem.Data.AddHandler<CallPrivateData>(CallPrivateHandler);

            CommunicationModel.OnChannelsState += ChannelsStateHandler;
            CommunicationModel.OnOtherUserAdded += OtherUserHandler; ;
            CommunicationModel.OnOtherUserRemoved += OtherUserHandler;

            // Local user intents raised through CallModel. Every handler below filters by Mode
            // except the leave handler.
            CallModel.OnWantAdminAction += WantAdminActionHandler;
            CallModel.OnWantCall += WantCallHandler;
            CallModel.OnWantLeaveCall += WantLeaveCallHandler;
            CallModel.OnWantResponseAccept += WantResponseAcceptHandler;
            CallModel.OnWantResponseReject += WantResponseRejectHandler;
        }

        protected override void FinishActivityRunning()
        {
            base.FinishActivityRunning();

            CommunicationSystem.Data.RemoveHandler<CallActivityData>(CallActivityHandler);
            CommunicationSystem.Data.RemoveHandler<CallPrivateData>(CallPrivateHandler);

            CommunicationModel.OnChannelsState -= ChannelsStateHandler;
            CommunicationModel.OnOtherUserAdded -= OtherUserHandler; ;
            CommunicationModel.OnOtherUserRemoved -= OtherUserHandler;

            CallModel.OnWantAdminAction -= WantAdminActionHandler;
            CallModel.OnWantCall -= WantCallHandler;
            CallModel.OnWantLeaveCall -= WantLeaveCallHandler;
            CallModel.OnWantResponseAccept -= WantResponseAcceptHandler;
            CallModel.OnWantResponseReject -= WantResponseRejectHandler;

            // The call is left after the handlers are removed, so no late packet can call Join
            // again once the activity stops.
            EnsureLeave();
        }

        protected override void JoinImpl()
        {
            base.JoinImpl();

            // Starts the alone timer if nobody else is in the call yet, then checks the user limit
            // after Settings.Common.UsersLimitDelay.
            EnsureAloneLeave();
            ProcessUsersLimitAfterDelay();
        }

        protected override void LeaveImpl()
        {
            base.LeaveImpl();
            // Stops the alone timer so it cannot fire a leave during a later call.
            EnsureAloneLeaveStopped();
        }

        protected override long GetChannelHash()
        {
            // Multiplication binds tighter than XOR, so creator id 3 and ticks 100 give 9 ^ 100 =
            // 109. The id is widened to long before squaring so large ids do not overflow int.
            return (long)LastIdCreator * LastIdCreator ^ LastCreationTicks;
        }

        private static void DispatchCallResponse(CallPrivateData data)
        {
            CallModel.DispatchCallResponse(data.CallData.Mode, data.SenderUserId);
        }

        private void EnsureAloneLeave()
        {
            // Any running timer is stopped first. A call that regains users cancels its pending
            // leave, and a call that loses its last user starts a fresh full wait.
            EnsureAloneLeaveStopped();

            if (CommunicationModel.GetOtherUsers(Kind, Mode).Count == 0)
            {
                _coroutineAloneLeave = StartCoroutine(AloneLeaveRoutine());
            }
        }

        private void EnsureAloneLeaveStopped()
        {
            CoroutinesUtil.StopIfNotNull(ref _coroutineAloneLeave, this);
        }

        private void CallActivityHandler(CallActivityData data)
        {
            // Admin packets for other activities are ignored. JoinAll joins the call named in the
            // packet, and any other admin action leaves.
            if (data.ActivityId == _activityId)
            {
                if (data.CallAdminAction == CallAdminAction.JoinAll)
                {
                    Join(data.CallData);
                }
                else
                {
                    EnsureLeave();
                }
            }
        }

        private void CallPrivateHandler(CallPrivateData data)
        {
            // Only packets for this activity's mode from another user are handled, and actions not
            // listed below are ignored.
            if (data.CallData.Mode == Mode && UsersModel.IsSenderOtherUser(data))
            {
                switch (data.CallAction)
                {
                    case CallAction.Request:

                        CallModel.DispatchCallRequest(data);
                        break;

                    case CallAction.ResponseAccept:

                        DispatchCallResponse(data);

                        // The remote side accepted, so join the call named in its reply unless
                        // already active. If the accepter was already in a call, the reply names
                        // that call.
                        JoinIfNotActive(data.CallData);
                        break;

                    case CallAction.ResponseReject:

                        DispatchCallResponse(data);

                        break;
                }
            }
        }

        private void JoinIfNotActive(CallData data)
        {
            // An active call is kept instead of switching to the one in the packet.
            if (State != ChannelState.Active)
            {
                Join(data);
            }
        }

        private void Join(CallData data)
        {
            // A different call already joined is left first, while its own creator id and ticks
            // still name it.
            if (data.IdCreator != LastIdCreator || data.CreationTicks != LastCreationTicks)
            {
                EnsureLeave();
            }

            // With the same identity and an active channel, EnsureJoin does nothing, so a repeated
            // JoinAll does not rejoin.
            LastCreationTicks = data.CreationTicks;
            LastIdCreator = data.IdCreator;

            EnsureJoin();
        }

        private void ChannelsStateHandler()
        {
            // Being in a zone pauses the call, and being in a call of a different mode leaves it.
            // Otherwise a Paused call resumes only when no pause mode is set.
            if (CommunicationModel.CallZoneState.IsInZone)
            {
                EnsurePause();
            }
            else if (CommunicationModel.CallZoneState.IsInCall && CommunicationModel.CallZoneState.Mode != Mode)
            {
                EnsureLeave();
            }
            else if (CommunicationModel.PauseMode == CommunicationPauseMode.None)
            {
                EnsureRejoin();
            }
        }

        private void OtherUserHandler(CommunicationKind kind, int _)
        {
            // Acts only while joined: a user joining stops the timer, and the last user leaving
            // starts it.
            if (kind == CommunicationKind.Call && State == ChannelState.Active)
            {
                EnsureAloneLeave();
            }
        }

        private void WantAdminActionHandler(CommunicationMode mode, CallAdminAction adminAction)
        {
            if (mode == Mode)
            {
                SendCallActivity(adminAction);
            }
        }

        private void WantCallHandler(CommunicationMode mode, int otherUserId)
        {
            if (mode == Mode)
            {
                SendCallRequest(otherUserId);
            }
        }

        /// <summary>
        /// There is no mode filter, so every running call activity leaves.
        /// </summary>
        private void WantLeaveCallHandler()
        {
            EnsureLeave();
        }

        private void WantResponseAcceptHandler(CallPrivateData data)
        {
            if (data.CallData.Mode == Mode)
            {
                UpdateAndSend(data, CallAction.ResponseAccept);

                JoinIfNotActive(data.CallData);
            }
        }

        private void WantResponseRejectHandler(CallPrivateData data)
        {
            if (data.CallData.Mode == Mode)
            {
                UpdateAndSend(data, CallAction.ResponseReject);
            }
        }

        private void SendCallActivity(CallAdminAction callAdminAction)
        {
            // Sent without a target user id, unlike the private packets. Receivers match it by
            // ActivityId.
            var packet = new CallActivityData
            {
                ActivityId = _activityId,
                CallAdminAction = callAdminAction
            };
            InitCallData(packet.CallData);

            CommunicationSystem.Data.Send(packet);
        }

        private void SendCallRequest(int otherUserId)
        {
            var packet = new CallPrivateData
            {
                CallAction = CallAction.Request
            };
            InitCallData(packet.CallData);

            CommunicationSystem.Data.Send(otherUserId, packet);
        }

        private void UpdateAndSend(CallPrivateData data, CallAction callAction)
        {
            data.CallAction = callAction;

            // An accepter already in a call answers with that call's identity, so the requester
            // joins it instead of the call it proposed.
            if (State == ChannelState.Active && callAction == CallAction.ResponseAccept)
            {
                UpdateWithLast(data.CallData);
            }

            // The received packet is reused and sent back to its sender.
            CommunicationSystem.Data.Send(data.SenderUserId, data);
        }

        private void InitCallData(CallData data)
        {
            // An active user invites others into its current call. Otherwise a new call identity
            // is made with this user as creator.
            if (State == ChannelState.Active)
            {
                UpdateWithLast(data);
            }
            else
            {
                UpdateAsCreator(data);
            }
        }

        private void UpdateAsCreator(CallData data)
        {
            // UTC ticks together with the creator id tell apart calls created by the same user.
            data.CreationTicks = System.DateTime.UtcNow.Ticks;
            data.IdCreator = UsersModel.CurrentUserId;
            data.Mode = Mode;
        }

        private void UpdateWithLast(CallData data)
        {
            data.CreationTicks = LastCreationTicks;
            data.IdCreator = LastIdCreator;
            data.Mode = Mode;
        }

        private IEnumerator AloneLeaveRoutine()
        {
            yield return CoroutinesUtil.GetWaitForSeconds(Settings.Call.AloneDuration);

            // State is checked again because the channel may have changed during the wait.
            if (State == ChannelState.Active)
            {
                EnsureLeave();
            }
        }
    }
}
