/*
 * Server user data carrying one UniversalSerializedData payload, created up front so that
 * SerializedData fills that instance in place.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Common;

namespace SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User
{
    [FirestoreData]
    public class UniversalServerUserData : ServerUserData
    {
        [FirestoreProperty] public UniversalSerializedData Data { get; set; } = new UniversalSerializedData();
    }
}
