/*
 * Extends base channel data with the Agora channel of the same name, which Init looks up after the
 * base initialization.
 */
using SelviVio.Runtime.Core.Models.Communication.Data;
using PrinoNo.AgoraLib.Runtime;
using PrinoNo.AgoraLib.Runtime.Model.Interfaces;

namespace SelviVio.Runtime.Core.Services.Agora.Model.Data
{
    public class AgoraChannelData : BaseChannelData
    {
        public IAgoraChannel AgoraChannel { get; private set; }

        public override void Init(string channelName)
        {
            base.Init(channelName);

            AgoraChannel = AgoraWrapper.GetChannel(channelName);
        }
    }
}
