/*
 * Holds server-shared event settings with defaults for timing intervals, player limits and search
 * and voice options. With no name argument on FirestoreProperty, each field is stored under its
 * property name. SharedModel reads it through EventSettings, and any field the server does not
 * send keeps its default.
 */
#region Using Directives

using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.Shared;

#endregion

namespace SelviVio.Runtime.Core.Models.Shared.Data
{
  [FirestoreData]
  public class EventSettingsData : ServerSharedData
  {
    /// <summary>
    /// Values here and below are floats with no unit in the code.
    /// </summary>
    [FirestoreProperty]
    public float DelayHandleRoom { get; set; } = 1.0f;

    [FirestoreProperty]
    public float KeepConnectionInterval { get; set; } = 2.0f;

    [FirestoreProperty]
    public short EventVersion { get; set; }

    /// <summary>
    /// Defaults to int.MaxValue unless the server supplies a value.
    /// </summary>
    [FirestoreProperty]
    public int MaxPlayers { get; set; } = int.MaxValue;

    /// <summary>
    /// A byte, so the value can only range from 0 to 255.
    /// </summary>
    [FirestoreProperty]
    public byte MinSearchLength { get; set; } = 3;

    [FirestoreProperty]
    public float PhotonObserverInterval { get; set; } = 3f;

    [FirestoreProperty]
    public float RequestServerInterval { get; set; } = 20f;

    [FirestoreProperty]
    public bool UseNearbyRooms { get; set; } = true;

    [FirestoreProperty]
    public float UserPingInterval { get; set; } = 20.0f;

    /// <summary>
    /// A byte with no initializer, so it starts at 0.
    /// </summary>
    [FirestoreProperty]
    public byte VoiceCommunication { get; set; }

    /// <summary>
    /// Every new instance starts with DataId 1.
    /// </summary>
    public EventSettingsData() => DataId = 1;
  }
}
