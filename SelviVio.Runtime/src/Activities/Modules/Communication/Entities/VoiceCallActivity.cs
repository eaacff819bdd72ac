/*
 * The voice version of a call activity. Joining prepares and then joins a voice call identified by
 * the creator id and the creation ticks, and the channel name returned by the join is stored in
 * LastChannelName. Leaving leaves the same call.
 */
using SelviVio.Runtime.Activities.Modules.Communication.Model.Data;
using SelviVio.Runtime.Core.Models.Communication.Data;
using SelviVio.Runtime.Core.Models.Communication.Enumerations;
using SelviVio.Runtime.Core.Systems.Communication;

namespace SelviVio.Runtime.Activities.Modules.Communication.Entities
{
    public class VoiceCallActivity : BaseCallActivity<VoiceCallSettings>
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
            // The base work runs first, then preparation with the voice options, then the join.
            base.JoinImpl();

            CommunicationSystem.Voice.PrepareVoiceCall(LastIdCreator, LastCreationTicks, Settings.Voice);
            CommunicationSystem.Voice.JoinVoiceCall(LastIdCreator, LastCreationTicks, out LastChannelName);
        }

        protected override void LeaveImpl()
        {
            base.LeaveImpl();

            CommunicationSystem.Voice.LeaveVoiceCall(LastIdCreator, LastCreationTicks);
        }
    }
}
