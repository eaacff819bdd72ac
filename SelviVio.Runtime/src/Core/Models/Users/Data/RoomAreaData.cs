/*
 * Session record placing a user in a room and at an area index within it; it is constructed with
 * DataId 5, and both fields start at 0.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;

namespace SelviVio.Runtime.Core.Models.Users.Data
{
    [FirestoreData]
    public class RoomAreaData : SessionUserData
    {
        [FirestoreProperty]
        public int AreaIndex { get; set; }

        [FirestoreProperty]
        public int RoomId { get; set; }

        public RoomAreaData()
        {
            DataId = 5;
        }
    }
}
