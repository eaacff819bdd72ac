/*
 * Server-side counterpart of BadgeData with the same two arrays but no photo URL. BadgeDataUtil
 * sets the arrays through IBadgeArrays from ItemsBadgeFull. It reuses DataId 1 and lives in
 * UsersModel's server map rather than the session map.
 */
using System;
using Firebase.Firestore;
using SelviVio.Runtime.Core.Models.Users.Interfaces;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;

namespace SelviVio.Runtime.Core.Models.Users.Data
{
    [FirestoreData]
    public class BadgeFullData : ServerUserData, IBadgeArrays
    {
        [FirestoreProperty]
        public byte[] ByteArray { get; set; } = SerializedData.DummyByteArray;

        [FirestoreProperty]
        public string[] StringArray { get; set; } = Array.Empty<string>();

        public BadgeFullData()
        {
            DataId = 1;
        }
    }
}
