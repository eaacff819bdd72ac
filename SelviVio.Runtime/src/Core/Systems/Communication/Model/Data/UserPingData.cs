/*
 * Firestore-mapped ping payload that extends the nearby-rooms data with the user's stored parts:
 * avatar, badge, roles, room area, seat, universal session and voice chat. Through the interface,
 * it exposes these parts as UserStoredData entries for code that collects them.
 */
using System.Collections.Generic;
using Firebase.Firestore;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Volatile;
using SelviVio.Runtime.Libs.SerializationLib.Model.Interfaces;

namespace SelviVio.Runtime.Core.Systems.Communication.Model.Data
{
    [FirestoreData]
    public class UserPingData : VolatileNearbyRoomsData, IVolatileWithUserStored
    {
        /// <summary>
        /// One shared static instance, so every user of Instance reads and writes the same
        /// properties.
        /// </summary>
        public static readonly UserPingData Instance = new UserPingData();
        
        [FirestoreProperty]
        public AvatarUserData     Avatar          { get; set; }
        [FirestoreProperty]
        public BadgeData          Badge           { get; set; }
        [FirestoreProperty]
        public PlayerRolesData    PlayerRoles     { get; set; }
        [FirestoreProperty]
        public RoomAreaData       RoomArea        { get; set; }
        [FirestoreProperty]
        public SitData            Sit             { get; set; }
        [FirestoreProperty]
        public UniversalSessionUserData UniversalSession { get; set; }
        [FirestoreProperty]
        public CommunicationData  VoiceChat       { get; set; }

        /// <summary>
        /// Appends all seven parts in a fixed order. Parts that are still unset are added as null
        /// entries.
        /// </summary>
        void IVolatileWithUserStored.AddUserStoredTo(List<UserStoredData> userStored)
        {
            userStored.Add(Avatar);
            userStored.Add(Badge);
            userStored.Add(PlayerRoles);
            userStored.Add(RoomArea);
            userStored.Add(Sit);
            userStored.Add(UniversalSession);
            userStored.Add(VoiceChat);
        }
    }
}
