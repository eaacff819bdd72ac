/*
 * Voice broadcast channel keyed by the activity id. After the inherited join steps, it prepares
 * the broadcast with the voice and broadcast settings, joins it, and keeps the returned channel
 * name for the base's per-user updates. Leaving releases the broadcast for the same id.
 */
using SelviVio.Runtime.Activities.Modules.Communication.Model.Data;
using SelviVio.Runtime.Core.Models.Communication.Data;
using SelviVio.Runtime.Core.Models.Communication.Enumerations;
using SelviVio.Runtime.Core.Systems.Communication;

namespace SelviVio.Runtime.Activities.Modules.Communication.Entities
{
    public class VoiceBroadcastActivity : BaseBroadcastActivity<VoiceBroadcastSettings>
    {
        protected override CommunicationMode Mode => CommunicationMode.Voice;
        protected override VoiceOptionsData VoiceOptions => Settings.Voice;

        protected override void JoinImpl()
        {
            base.JoinImpl();
            CommunicationSystem.Voice.PrepareVoiceBroadcast(_activityId, Settings.Voice, Settings.Broadcast);
            CommunicationSystem.Voice.JoinVoiceBroadcast(_activityId, out LastChannelName);
        }

        protected override void LeaveImpl()
        {
            base.LeaveImpl();
            CommunicationSystem.Voice.LeaveVoiceBroadcast(_activityId);
        }
    }
}
