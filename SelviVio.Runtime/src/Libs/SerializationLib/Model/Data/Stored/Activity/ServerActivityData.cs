/*
 * Abstract server-side level of activity data that adds no fields of its own.
 */
using Firebase.Firestore;

namespace SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.Activity
{
    [FirestoreData]
    public abstract class ServerActivityData : ActivityStoredData
    {
    }
}
