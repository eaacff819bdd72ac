/*
 * Firestore-mapped session record of a user's call zone, stored as a long hash and a byte mode
 * value, tagged DataId 6.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;

namespace SelviVio.Runtime.Core.Models.Users.Data
{
    [FirestoreData]
    public class CommunicationData : SessionUserData
    {
        [FirestoreProperty]
        public long CallZoneHash { get; set; }

        [FirestoreProperty]
        public byte CallZoneModeValue { get; set; }

        public CommunicationData()
        {
            DataId = 6;
        }
    }
}
