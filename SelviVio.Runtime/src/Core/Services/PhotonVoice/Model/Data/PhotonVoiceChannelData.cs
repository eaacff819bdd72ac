/*
 * Extends the shared channel data with Photon room-join parameters, so that each channel maps to
 * one Photon room named after the channel.
 */
using ExitGames.Client.Photon;
using SelviVio.Runtime.Core.Models.Communication.Data;
using Photon.Pun;
using Photon.Realtime;

namespace SelviVio.Runtime.Core.Services.PhotonVoice.Model.Data
{
    public class PhotonVoiceChannelData : BaseChannelData
    {
        public EnterRoomParams RoomParams { get; } = new();

        public override void Init(string channelName)
        {
            base.Init(channelName);

            RoomParams.RoomName = channelName;
            // Hidden from lobby listings, and user IDs are published so that the service can parse
            // them from remote players.
            RoomParams.RoomOptions = new RoomOptions
            {
                IsVisible = false,
                PublishUserId = true
            };
        }
    }
}
