namespace SelviVio.Runtime.Core.Services.PhotonChat.Model.Data
{
    /// <summary>
    /// A channel shown in the chat. A public one is a Photon channel named ChannelName; a private
    /// one is the conversation with UserId, and its ChannelName is that user id.
    /// </summary>
    public class VisibleChannel
    {
        public VisibleChannel(string channelName, string shownNameId, bool isPermanent, bool isSpecialChannel)
        {
            ChannelName = channelName;
            ShownNameId = shownNameId;
            IsPublic = true;
            IsPermanent = isPermanent;
            IsSpecialChannel = isSpecialChannel;
        }

        public VisibleChannel(int userId)
        {
            ChannelName = userId.ToString();
            UserId = userId;
        }

        public string ChannelName { get; }
        public bool IsPermanent { get; }
        public bool IsPublic { get; }
        public bool IsSpecialChannel { get; }
        public string ShownNameId { get; }
        public int UserId { get; }
    }
}
