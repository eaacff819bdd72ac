/*
 * Video zone channel keyed by the activity id. After the inherited join steps, it prepares the
 * zone with the video and voice settings, joins it, and keeps the returned channel name for
 * distance muting and spatial updates. Leaving releases the zone for the same id.
 */
using SelviVio.Runtime.Activities.Modules.Communication.Model.Data;
using SelviVio.Runtime.Core.Models.Communication.Data;
using SelviVio.Runtime.Core.Models.Communication.Enumerations;
using SelviVio.Runtime.Core.Systems.Communication;

namespace SelviVio.Runtime.Activities.Modules.Communication.Entities
{
    public class VideoZoneActivity : BaseZoneActivity<VideoZoneSettings>
    {
        protected override CommunicationMode Mode => CommunicationMode.Video;
        protected override VoiceOptionsData VoiceOptions => Settings.Voice;

        protected override void JoinImpl()
        {
            base.JoinImpl();
            CommunicationSystem.Video.PrepareVideoZone(_activityId, Settings.Video, Settings.Voice);
            CommunicationSystem.Video.JoinVideoZone(_activityId, out LastChannelName);
        }

        protected override void LeaveImpl()
        {
            base.LeaveImpl();
            CommunicationSystem.Video.LeaveVideoZone(_activityId);
        }
    }
}
