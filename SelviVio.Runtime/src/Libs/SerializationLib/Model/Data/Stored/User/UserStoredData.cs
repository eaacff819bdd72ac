/*
 * Stored data tied to a user by an integer UserId, in addition to DataId and Version.
 */
using Firebase.Firestore;

namespace SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User
{
    [FirestoreData]
    public abstract class UserStoredData : StoredSerializedData
    {
        [FirestoreProperty] public int UserId { get; set; }
    }
}
