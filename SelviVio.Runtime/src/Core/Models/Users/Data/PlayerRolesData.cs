/*
 * Session record holding a user's roles as a long bit mask, DataId 2; PlayerRolesUtil defines how
 * role ids map into Mask.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;

namespace SelviVio.Runtime.Core.Models.Users.Data
{
    [FirestoreData]
    public class PlayerRolesData : SessionUserData
    {
        [FirestoreProperty]
        public long Mask { get; set; }

        public PlayerRolesData()
        {
            DataId = 2;
        }
    }
}
