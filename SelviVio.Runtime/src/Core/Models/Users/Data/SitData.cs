/*
 * Session record saying whether a user sits and in which pose, tagged DataId 4. SitPose is not
 * initialized, so a new instance holds that type's default value.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Common;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;

namespace SelviVio.Runtime.Core.Models.Users.Data
{
    [FirestoreData]
    public class SitData : SessionUserData
    {
        [FirestoreProperty]
        public bool IsSit { get; set; }

        [FirestoreProperty]
        public PoseSerializedData SitPose { get; set; }

        public SitData()
        {
            DataId = 4;
        }
    }
}
