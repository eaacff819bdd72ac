/*
 * Adds DataId and Version, which StoredDataContainer uses to key entries and to decide whether an
 * update is newer.
 */
using Firebase.Firestore;

namespace SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored
{
    [FirestoreData]
    public abstract class StoredSerializedData : SerializedData
    {
        [FirestoreProperty] public int DataId { get; set; }
        [FirestoreProperty] public int Version { get; set; }
    }
}
