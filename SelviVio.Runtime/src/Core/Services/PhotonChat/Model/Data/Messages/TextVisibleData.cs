/*
 * Adds a Firestore-mapped text string to the visible chat message base.
 */
using Firebase.Firestore;

namespace SelviVio.Runtime.Core.Services.PhotonChat.Model.Data.Messages
{
    [FirestoreData]
    public class TextVisibleData : VisibleMessageData
    {
        [FirestoreProperty] public string Text { get; set; }
    }
}
