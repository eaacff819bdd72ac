using Firebase.Firestore;

namespace SelviVio.Runtime.Core.Services.PhotonChat.Model.Data.Messages
{
    /// <summary>
    /// The sender's room and area when the message was sent, used when the sender's current
    /// location is not known.
    /// </summary>
    [FirestoreData]
    public class LocationVisibleData : VisibleMessageData
    {
        [FirestoreProperty] public int DefaultAreaIndex { get; set; }
        [FirestoreProperty] public int DefaultRoomId { get; set; }
    }
}
