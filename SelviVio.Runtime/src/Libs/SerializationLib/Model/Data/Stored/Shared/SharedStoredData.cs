/*
 * Abstract base for shared stored data that adds no fields to DataId and Version.
 */
using Firebase.Firestore;

namespace SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.Shared
{
    [FirestoreData]
    public abstract class SharedStoredData : StoredSerializedData
    {
    }
}
