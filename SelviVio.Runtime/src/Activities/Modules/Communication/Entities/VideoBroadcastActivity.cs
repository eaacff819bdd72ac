/*
 * Video broadcast channel keyed by the activity id. Joining first runs the inherited join steps,
 * then prepares the broadcast with the video, voice and broadcast settings and joins it. The
 * returned channel name is stored for the base's per-user updates, and leaving releases the
 * broadcast for the same activity id.
 */
using SelviVio.Runtime.Activities.Modules.Communication.Model.Data;
using SelviVio.Runtime.Core.Models.Communication.Data;
using SelviVio.Runtime.Core.Models.Communication.Enumerations;
using SelviVio.Runtime.Core.Systems.Communication;

namespace SelviVio.Runtime.Activities.Modules.Communication.Entities
{
    public class VideoBroadcastActivity : BaseBroadcastActivity<VideoBroadcastSettings>
    {
        protected override CommunicationMode Mode => CommunicationMode.Video;
        protected override VoiceOptionsData VoiceOptions => Settings.Voice;

        protected override void JoinImpl()
        {
            base.JoinImpl();
            CommunicationSystem.Video.PrepareVideoBroadcast(_activityId, Settings.Video, Settings.Voice, Settings.Broadcast);
            CommunicationSystem.Video.JoinVideoBroadcast(_activityId, out LastChannelName);
        }

        protected override void LeaveImpl()
        {
            base.LeaveImpl();
            CommunicationSystem.Video.LeaveVideoBroadcast(_activityId);
        }
    }
}
