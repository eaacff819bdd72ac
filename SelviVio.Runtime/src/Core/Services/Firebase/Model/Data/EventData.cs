/*
 * Firestore document describing one event: its id, private and actual flags, two version counters,
 * localization strings for name, date and about text, picture and page URLs, and a
 * ContentStepsAddress string. Numbers start at 0, flags start false and strings start empty, so no
 * field starts null.
 */
using Firebase.Firestore;

namespace SelviVio.Runtime.Core.Services.Firebase.Model.Data
{
  [FirestoreData]
  public class EventData
  {
    [FirestoreProperty]
    public int EventId { get; set; } = 0;


    [FirestoreProperty]
    public bool IsPrivate { get; set; } = false;
    [FirestoreProperty]
    public bool IsActual { get; set; } = false;
    [FirestoreProperty]
    public int EventVersion { get; set; } = 0;
    [FirestoreProperty]
    public int EventsGeneration { get; set; } = 0;

    [FirestoreProperty]
    public string NameLocalizations { get; set; } = string.Empty;
    [FirestoreProperty]
    public string DateLocalizations { get; set; } = string.Empty;
    [FirestoreProperty]
    public string AboutLocalizations { get; set; } = string.Empty;

    [FirestoreProperty]
    public string PictureUrl { get; set; } = string.Empty;
    [FirestoreProperty]
    public string PageUrl { get; set; } = string.Empty;
    [FirestoreProperty]
    public string ContentStepsAddress { get; set; } = string.Empty;
  }
}
