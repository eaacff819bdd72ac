/*
 * Holds a few persisted values that must survive between runs, each kept in local storage under a
 * short Firestore field name.
 */
#region Using Directives

using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Local;

#endregion

namespace SelviVio.Runtime.Core.Models.Local.Data
{
  [FirestoreData]
  public class SpecialValuesData : LocalSerializedData
  {
    [FirestoreProperty("AA")]
    public string LastContentVersion { get; set; } = string.Empty;

    /// <summary>
    /// Has no initializer, so a fresh instance holds 0.
    /// </summary>
    [FirestoreProperty("AB")]
    public int LastUserId { get; set; }
  }
}
