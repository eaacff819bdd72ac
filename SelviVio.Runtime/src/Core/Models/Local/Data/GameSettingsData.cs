/*
 * Holds the player's game settings as one locally stored object whose properties map to short
 * Firestore field names. LocalModel loads a single cached instance under DataIds.GameSettings,
 * changes it through its Change methods and persists it through SaveGameSettings. Any property
 * that stored data does not supply keeps its initializer default.
 */
#region Using Directives

using System;
using Firebase.Firestore;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Local;

#endregion

namespace SelviVio.Runtime.Core.Models.Local.Data
{
  [FirestoreData]
  public class GameSettingsData : LocalSerializedData
  {
    /// <summary>
    /// Has no initializer, so a fresh instance holds 0.
    /// </summary>
    [FirestoreProperty("AF")]
    public int Localization { get; set; }

    /// <summary>
    /// Still mapped to a field name, so stored data can carry it, though the attribute marks it
    /// obsolete.
    /// </summary>
    [FirestoreProperty("AL")]
    [Obsolete]
    public int LastResolutionY { get; set; }

    /// <summary>
    /// LocalModel.ChangeSpecialObjectLocalIds removes duplicates before it assigns this array; a
    /// direct assignment does not.
    /// </summary>
    [FirestoreProperty("AA")]
    public int[] SpecialObjectLocalIds { get; set; } = Array.Empty<int>();

    [FirestoreProperty("AB")]
    public bool ShowBadges { get; set; } = true;

    [FirestoreProperty("AC")]
    public bool ShowChatNotifications { get; set; } = true;

    [FirestoreProperty("AD")]
    public bool ShowHotKeys { get; set; } = true;

    [FirestoreProperty("AE")]
    [Obsolete]
    public string Localizations { get; set; } = string.Empty;

    /// <summary>
    /// Takes its default from the shared Values constants, the same as NoiseReduction below.
    /// </summary>
    [FirestoreProperty("AG")]
    public bool UsePushToTalk { get; set; } = Values.DefaultPushToTalk;

    [FirestoreProperty("AH")]
    public float NoiseReduction { get; set; } = Values.DefaultNoiseReduction;

    [FirestoreProperty("AI")]
    public float RotateSensitivity { get; set; } = 0.5f;

    [FirestoreProperty("AJ")]
    public bool UseThirdPersonCamera { get; set; } = true;

    /// <summary>
    /// A fresh instance starts at -1 rather than 0.
    /// </summary>
    [FirestoreProperty("AK")]
    public int ResolutionVariant { get; set; } = -1;

    /// <summary>
    /// Empty until set; LocalModel.ChangeMicrophoneName passes the new name to its listeners.
    /// </summary>
    [FirestoreProperty("AM")]
    public string MicrophoneName { get; set; } = string.Empty;

    [FirestoreProperty("AN")]
    public float VideosVolume { get; set; } = 1.0f;

    [FirestoreProperty("AO")]
    public string CameraName { get; set; } = string.Empty;
  }
}
