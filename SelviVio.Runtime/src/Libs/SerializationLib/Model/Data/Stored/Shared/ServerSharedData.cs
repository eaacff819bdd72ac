/*
 * Abstract server-side level of shared data that adds no fields of its own.
 */
using Firebase.Firestore;

namespace SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.Shared
{
    [FirestoreData]
    public abstract class ServerSharedData : SharedStoredData
    {
    }
}
