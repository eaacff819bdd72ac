/*
 * Holds a timer activity's settings, mapped for Firestore by its attributes; Duration defaults to
 * 30 and the three messages default to empty strings.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Core.Models.Activities.Data;

namespace SelviVio.Runtime.Activities.Modules.Timer.Model.Data
{
  [FirestoreData]
  public class TimerSettings : BaseSettings
  {
    [FirestoreProperty] public int Duration { get; set; } = 30;
    [FirestoreProperty] public string StartMessage { get; set; } = string.Empty;
    [FirestoreProperty] public string FinishMessage { get; set; } = string.Empty;
    [FirestoreProperty] public string RunningMessage { get; set; } = string.Empty;
  }
}
