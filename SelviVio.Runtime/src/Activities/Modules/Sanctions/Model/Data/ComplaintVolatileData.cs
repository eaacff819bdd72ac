/*
 * Describes a complaint sent about another user as Firestore data. It carries the target's badge,
 * a free-text note and a reasons mask. The sender and activity ids come from the
 * VolatileActivityData base.
 */
using System.Collections.Generic;
using Firebase.Firestore;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Volatile;
using SelviVio.Runtime.Libs.SerializationLib.Model.Interfaces;

namespace SelviVio.Runtime.Activities.Modules.Sanctions.Model.Data
{
    [FirestoreData]
    public class ComplaintVolatileData : VolatileActivityData, IVolatileWithUserStored
    {
        [FirestoreProperty]
        public BadgeData BadgeOther { get; set; }

        [FirestoreProperty]
        public string Note { get; set; }

        [FirestoreProperty]
        public long ReasonsMask { get; set; }

        /// <summary>
        /// Adds the target's badge to the caller's list of stored user data. The explicit interface
        /// implementation keeps this hook out of the class's public members.
        /// </summary>
        void IVolatileWithUserStored.AddUserStoredTo(List<UserStoredData> userStored) => userStored.Add(BadgeOther);
    }
}
