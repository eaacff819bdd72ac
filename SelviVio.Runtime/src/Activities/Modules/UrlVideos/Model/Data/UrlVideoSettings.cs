/*
 * Holds a URL video activity's settings, stored through Firestore attributes. Time defaults to -1,
 * meaning no start time, which the activity turns into null and the settings UI shows as an
 * unchecked toggle. Chromakey left and bottom are used as frame minimums, and right and top as
 * margins subtracted from 1.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Core.Models.Activities.Data;

namespace SelviVio.Runtime.Activities.Modules.UrlVideos.Model.Data
{
  [FirestoreData]
  public class UrlVideoSettings : BaseSettings
  {
    [FirestoreProperty] public float ChromakeyLeft { get; set; }
    [FirestoreProperty] public float ChromakeyRight { get; set; }
    [FirestoreProperty] public float ChromakeyBottom { get; set; }
    [FirestoreProperty] public float ChromakeyTop { get; set; }
    [FirestoreProperty] public float ChromakeyOffsetX { get; set; }
    [FirestoreProperty] public float ChromakeyOffsetY { get; set; }
    [FirestoreProperty] public float ChromakeyOffsetZ { get; set; }
    [FirestoreProperty] public float ChromakeyPower { get; set; } = 1;
    [FirestoreProperty] public float Time { get; set; } = -1;
    [FirestoreProperty] public string Url { get; set; } = string.Empty;
    [FirestoreProperty] public string UrlAlternative { get; set; } = string.Empty;
    [FirestoreProperty] public float Volume { get; set; } = 1;
    [FirestoreProperty] public bool ChromakeyDecreaseGreen { get; set; } = true;
    [FirestoreProperty] public bool ChromakeyRotate { get; set; }
    [FirestoreProperty] public bool IsLoop { get; set; }
    [FirestoreProperty] public bool UseChromakey { get; set; }
  }
}
