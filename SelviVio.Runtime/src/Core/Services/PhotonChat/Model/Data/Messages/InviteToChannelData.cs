using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Volatile;

namespace SelviVio.Runtime.Core.Services.PhotonChat.Model.Data.Messages
{
    /// <summary>
    /// Sent privately to each member of a new users channel, so that it becomes visible for them.
    /// </summary>
    [FirestoreData]
    public class InviteToChannelData : VolatilePrivateData
    {
        [FirestoreProperty] public string ChannelName { get; set; }
        [FirestoreProperty] public string ShownNameId { get; set; }
    }
}
