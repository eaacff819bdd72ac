/*
 * Adds a string Key, stored under the Firestore field name "A", to local serialized data.
 */
using Firebase.Firestore;

namespace SelviVio.Runtime.Libs.SerializationLib.Model.Data.Local
{
    [FirestoreData]
    public abstract class LocalSerializedData : SerializedData
    {
        [FirestoreProperty("A")] public string Key { get; set; }
    }
}
