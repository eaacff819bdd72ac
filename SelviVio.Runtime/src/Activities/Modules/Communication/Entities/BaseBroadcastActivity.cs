/*
 * Runs a communication activity of the broadcast kind and keeps the local user's broadcast state
 * in step with their speaker roles. Starting subscribes to role changes of the current user and to
 * basic-broadcast changes, then joins; finishing unsubscribes, stops broadcast control and the
 * broadcast, strips the asker roles and leaves. Every role change goes through HandleCurrentRole:
 * additional speakers get broadcast control and, if the settings ask, an auto-started basic
 * broadcast. Users with neither speaker role have the broadcast stopped. Turning basic broadcast
 * on triggers the user limit check.
 */
using SelviVio.Runtime.Activities.Modules.Communication.Model.Data;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.App.Services.PlayerRoles;
using SelviVio.Runtime.Core.Models.Communication;
using SelviVio.Runtime.Core.Models.Communication.Data;
using SelviVio.Runtime.Core.Models.Communication.Enumerations;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Models.Users.Utils;

namespace SelviVio.Runtime.Activities.Modules.Communication.Entities
{
    /// <summary>
    ///     Базовый класс активности для кастомной активности "Трансляция".
    /// </summary>
    public abstract class BaseBroadcastActivity<T> : BaseCommunicationActivity<T>
        where T : BaseBroadcastSettings, new()
    {
        protected override CommunicationKind Kind => CommunicationKind.Broadcast;

        /// <summary>
        /// Broadcasts supply no zone options, unlike zone activities whose settings carry a Zone
        /// block.
        /// </summary>
        protected override ZoneOptionsData ZoneOptions => null;

        protected override void StartActivityRunning()
        {
            base.StartActivityRunning();
            UsersModel.AddHandlerForCurrent<PlayerRolesData>(PlayerRoleHandler);
            CommunicationModel.OnBroadcastBasicChanged += BroadcastHandler;
            // Subscriptions come first, so any role or broadcast change raised while joining
            // already reaches the handlers.
            EnsureJoin();
        }

        protected override void FinishActivityRunning()
        {
            base.FinishActivityRunning();
            UsersModel.RemoveHandlerForCurrent<PlayerRolesData>(PlayerRoleHandler);
            CommunicationModel.OnBroadcastBasicChanged -= BroadcastHandler;
            // Control is stopped here for everyone, moderators included, unlike HandleNotSpeaker,
            // which spares speaker moderators.
            CommunicationModel.DispatchStopBroadcastControl();
            CommunicationModel.StopBroadcast();
            ResetAskerRoles();
            EnsureLeave(false);
        }

        /// <summary>
        /// Clears WantsAsk and SpeakerAdditional from the current mask so no ask or extra-speaker
        /// state outlives the activity.
        /// </summary>
        private static void ResetAskerRoles()
        {
            var oldMask = UsersModel.CurrentRolesMask;
            var newMask = oldMask;
            newMask = PlayerRolesUtil.RemoveRole(PlayerRoleIds.WantsAsk, newMask);
            newMask = PlayerRolesUtil.RemoveRole(PlayerRoleIds.SpeakerAdditional, newMask);
            // A mask holding neither role is unchanged, so nothing is sent for users who never
            // asked or spoke.
            if (newMask == oldMask)
            {
                return;
            }

            PlayerRolesService.SendCommand(UsersModel.CurrentUserId, newMask);
        }

        private static void HandleCurrentRole(T settings)
        {
            // SpeakerAdditional is checked first, so a user holding both speaker roles takes the
            // additional path. A main speaker without it matches neither branch and nothing
            // changes.
            if ( UsersModel.HasCurrentRole(PlayerRoleIds.SpeakerAdditional))
            {
                HandleSpeakerAdditional(settings);
            }
            else if (!UsersModel.HasCurrentRole(PlayerRoleIds.SpeakerMain))
            {
                HandleNotSpeaker();
            }
        }

        private static void HandleSpeakerAdditional(T settings)
        {
            if (settings.Broadcast.AutoStartQuestions)
            {
                CommunicationModel.ChangeBroadcastBasic(true);
            }
            CommunicationModel.DispatchStartBroadcastControl();
        }

        private static void HandleNotSpeaker()
        {
            // Speaker moderators keep broadcast control even though their own broadcast stops.
            if (!UsersModel.HasCurrentRole(PlayerRoleIds.SpeakersModerator))
            {
                CommunicationModel.DispatchStopBroadcastControl();
            }

            CommunicationModel.StopBroadcast();
        }

        /// <summary>
        /// The role data argument is ignored; roles are read again from UsersModel and applied with
        /// the activity's current Settings.
        /// </summary>
        private void PlayerRoleHandler(PlayerRolesData a)
        {
            HandleCurrentRole(Settings);
        }

        private void BroadcastHandler()
        {
            // The event fires on every change, but the user limit is processed only when basic
            // broadcast is on.
            if (CommunicationModel.BroadcastBasic)
            {
                ProcessUsersLimit();
            }
        }
    }
}
