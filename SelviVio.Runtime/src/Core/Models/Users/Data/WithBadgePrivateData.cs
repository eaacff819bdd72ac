/*
 * Gives volatile private data a badge object that is kept in Firestore, and implements two
 * interfaces explicitly so the badge can be read out as user stored data or replaced from user
 * stored data. These methods can only be called through the interfaces, not on the class.
 */
#region Using Directives

using System.Collections.Generic;
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Volatile;
using SelviVio.Runtime.Libs.SerializationLib.Model.Interfaces;

#endregion

namespace SelviVio.Runtime.Core.Models.Users.Data
{
  [FirestoreData]
  public abstract class WithBadgePrivateData : VolatilePrivateData, IVolatileWithUserStored, IVolatileNeedSetBadge
  {
    [FirestoreProperty]
    public BadgeData BadgeData { get; set; }

    /// <summary>
    /// Adds BadgeData even when it is null.
    /// </summary>
    void IVolatileWithUserStored.AddUserStoredTo(List<UserStoredData> userStored) => userStored.Add(BadgeData);

    /// <summary>
    /// The as cast leaves BadgeData null when the passed data is not BadgeData.
    /// </summary>
    void IVolatileNeedSetBadge.SetBadgeData(UserStoredData data) => BadgeData = data as BadgeData;
  }
}
