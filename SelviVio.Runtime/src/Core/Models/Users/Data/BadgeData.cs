/*
 * Firestore-mapped session record for a user's badge: per-item option bytes and per-item strings,
 * which BadgeDataUtil fills, plus a photo URL. It carries DataId 1, the same id as BadgeFullData;
 * UsersModel keeps the two apart in separate server and session maps.
 */
using System;
using Firebase.Firestore;
using SelviVio.Runtime.Core.Models.Users.Interfaces;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;

namespace SelviVio.Runtime.Core.Models.Users.Data
{
    [FirestoreData]
    public class BadgeData : SessionUserData, IBadgeArrays
    {
        [FirestoreProperty]
        public byte[] ByteArray { get; set; } = SerializedData.DummyByteArray;

        [FirestoreProperty]
        public string PhotoUrl { get; set; } = string.Empty;

        [FirestoreProperty]
        public string[] StringArray { get; set; } = Array.Empty<string>();

        public BadgeData()
        {
            DataId = 1;
        }
    }
}
