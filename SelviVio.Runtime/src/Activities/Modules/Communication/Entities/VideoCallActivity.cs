/*
 * Video call channel keyed by the call creator's id and creation ticks, not by the activity id.
 * Joining runs the inherited call steps, then prepares and joins that call and keeps the returned
 * channel name. Leaving uses the same pair, so the base must leave an old call before overwriting
 * the pair.
 */
using SelviVio.Runtime.Activities.Modules.Communication.Model.Data;
using SelviVio.Runtime.Core.Models.Communication.Data;
using SelviVio.Runtime.Core.Models.Communication.Enumerations;
using SelviVio.Runtime.Core.Systems.Communication;

namespace SelviVio.Runtime.Activities.Modules.Communication.Entities
{
    public class VideoCallActivity : BaseCallActivity<VideoCallSettings>
    {
        protected override CommunicationMode Mode => CommunicationMode.Video;
        protected override VoiceOptionsData VoiceOptions => Settings.Voice;

        protected override void JoinImpl()
        {
            base.JoinImpl();
            CommunicationSystem.Video.PrepareVideoCall(LastIdCreator, LastCreationTicks, Settings.Video, Settings.Voice);
            CommunicationSystem.Video.JoinVideoCall(LastIdCreator, LastCreationTicks, out LastChannelName);
        }

        protected override void LeaveImpl()
        {
            base.LeaveImpl();
            CommunicationSystem.Video.LeaveVideoCall(LastIdCreator, LastCreationTicks);
        }
    }
}
