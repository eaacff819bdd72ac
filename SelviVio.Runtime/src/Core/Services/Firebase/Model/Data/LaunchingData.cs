/*
 * Firestore document of launch settings: the app URL, a list of app versions, available
 * localizations, and three nested option groups for input tuning, Photon Voice switches and a
 * special debug flag. Each nested class is its own FirestoreData type, so Firestore stores it as a
 * map inside the document. Every property starts with a non-null default.
 */
using Firebase.Firestore;

namespace SelviVio.Runtime.Core.Services.Firebase.Model.Data
{
  [FirestoreData]
  public class LaunchingData
  {
    [FirestoreProperty]
    public string AppUrl { get; set; } = string.Empty;

    [FirestoreProperty]
    public string[] AppVersions { get; set; } = System.Array.Empty<string>();

    [FirestoreProperty]
    public string[] Localizations { get; set; } = System.Array.Empty<string>();

    [FirestoreProperty]
    public InputOptions Input { get; set; } = new InputOptions();

    [FirestoreProperty]
    public PhotonVoiceOptions PhotonVoice { get; set; } = new PhotonVoiceOptions();

    [FirestoreProperty]
    public SpecialOptions Special { get; set; } = new SpecialOptions();

    /// <summary>
    /// Input tuning values: the two times default to 0.5 and 0.2, and every factor defaults to 1.
    /// </summary>
    [FirestoreData]
    public class InputOptions
    {
      [FirestoreProperty]
      public float AccelerationTime { get; set; } = 0.5f;
      [FirestoreProperty]
      public float BrakingTime { get; set; } = 0.2f;
      [FirestoreProperty]
      public float DraggingFactor { get; set; } = 1f;
      [FirestoreProperty]
      public float GamerModeSmooth { get; set; } = 0.5f;
      [FirestoreProperty]
      public float RestoreSpinFactor { get; set; } = 1f;
      [FirestoreProperty]
      public float RotateFactor { get; set; } = 1f;
    }

    /// <summary>
    /// Voice processing and microphone switches, all false by default.
    /// </summary>
    [FirestoreData]
    public class PhotonVoiceOptions
    {
      [FirestoreProperty]
      public bool ReliableMode { get; set; } = false;
      [FirestoreProperty]
      public bool UseAec { get; set; } = false;
      [FirestoreProperty]
      public bool UseAecHighPass { get; set; } = false;
      [FirestoreProperty]
      public bool UseAgc { get; set; } = false;
      [FirestoreProperty]
      public bool UseHighPass { get; set; } = false;
      [FirestoreProperty]
      public bool UseNoiseSuppression { get; set; } = false;
      [FirestoreProperty]
      public bool UsePhotonMicAsDefault { get; set; } = false;
      [FirestoreProperty]
      public bool UsePhotonMics { get; set; } = false;
      [FirestoreProperty]
      public bool UseVad { get; set; } = false;
      [FirestoreProperty]
      public bool UseWebRtc { get; set; } = false;
    }

    [FirestoreData]
    public class SpecialOptions
    {
      [FirestoreProperty]
      public bool UseSpecialDebug { get; set; } = false;
    }
  }
}
