/*
 * Abstract session-side level of user data that adds no fields of its own.
 */
using Firebase.Firestore;

namespace SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User
{
    [FirestoreData]
    public abstract class SessionUserData : UserStoredData
    {
    }
}
