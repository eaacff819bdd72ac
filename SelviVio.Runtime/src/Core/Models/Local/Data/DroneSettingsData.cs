/*
 * Holds drone movement tuning values kept in local storage, each with a default that applies until
 * stored data overrides it.
 */
#region Using Directives

using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Local;

#endregion

namespace SelviVio.Runtime.Core.Models.Local.Data
{
  [FirestoreData]
  public class DroneSettingsData : LocalSerializedData
  {
    [FirestoreProperty("AA")]
    public float RotationFactor { get; set; } = 1.0f;

    [FirestoreProperty("AB")]
    public float Speed { get; set; } = 4.0f;

    /// <summary>
    /// Defaults to 16, four times the default Speed of 4.
    /// </summary>
    [FirestoreProperty("AC")]
    public float SpeedBoosted { get; set; } = 16.0f;
  }
}
