/*
 * Firestore-mapped session record that holds a user's avatar as raw bytes. The constructor stamps
 * DataId 3, and Bytes starts as SerializedData.DummyByteArray instead of null.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;

namespace SelviVio.Runtime.Core.Models.Users.Data
{
    [FirestoreData]
    public class AvatarUserData : SessionUserData
    {
        [FirestoreProperty]
        public byte[] Bytes { get; set; } = SerializedData.DummyByteArray;

        public AvatarUserData()
        {
            DataId = 3;
        }
    }
}
