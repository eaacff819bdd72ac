/*
 * Holds one admin setting that is kept in local storage, under a short Firestore field name, and
 * starts as true.
 */
#region Using Directives

using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Local;

#endregion

namespace SelviVio.Runtime.Core.Models.Local.Data
{
  [FirestoreData]
  public class AdminSettingsData : LocalSerializedData
  {
    [FirestoreProperty("AA")]
    public bool RequestActivitySettings { get; set; } = true;
  }
}
