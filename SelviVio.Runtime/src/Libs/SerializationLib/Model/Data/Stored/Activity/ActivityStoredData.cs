/*
 * Stored data tied to an activity by an integer ActivityId, in addition to DataId and Version.
 */
using Firebase.Firestore;

namespace SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.Activity
{
    [FirestoreData]
    public abstract class ActivityStoredData : StoredSerializedData
    {
        [FirestoreProperty] public int ActivityId { get; set; }
    }
}
