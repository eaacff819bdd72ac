using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Volatile;

namespace SelviVio.Runtime.Core.Services.PhotonChat.Model.Data.Messages
{
    /// <summary>
    /// Base for messages shown in a visible channel. WasRead is local and not serialized; a message
    /// not yet read is a notification.
    /// </summary>
    [FirestoreData]
    public abstract class VisibleMessageData : VolatileVisibleChatData
    {
        public bool WasRead { get; private set; }

        public void MarkAsRead()
        {
            WasRead = true;
        }
    }
}
