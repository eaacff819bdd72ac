/*
 * The voice version of a zone activity. Joining prepares and joins a voice zone keyed by this
 * activity's id with its voice settings, and stores the channel name. Leaving leaves that zone.
 */
using SelviVio.Runtime.Activities.Modules.Communication.Model.Data;
using SelviVio.Runtime.Core.Models.Communication.Data;
using SelviVio.Runtime.Core.Models.Communication.Enumerations;
using SelviVio.Runtime.Core.Systems.Communication;

namespace SelviVio.Runtime.Activities.Modules.Communication.Entities
{
    public class VoiceZoneActivity : BaseZoneActivity<VoiceZoneSettings>
    {
        protected override CommunicationMode Mode
        {
            get { return CommunicationMode.Voice; }
        }

        protected override VoiceOptionsData VoiceOptions
        {
            get { return Settings.Voice; }
        }

        protected override void JoinImpl()
        {
            base.JoinImpl();

            CommunicationSystem.Voice.PrepareVoiceZone(_activityId, Settings.Voice);
            CommunicationSystem.Voice.JoinVoiceZone(_activityId, out LastChannelName);
        }

        protected override void LeaveImpl()
        {
            base.LeaveImpl();

            // This uses the same id as the join, so the zone it leaves is the one that was joined.
            CommunicationSystem.Voice.LeaveVoiceZone(_activityId);
        }
    }
}
