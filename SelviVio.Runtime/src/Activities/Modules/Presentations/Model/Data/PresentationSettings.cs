/*
 * Firestore-mapped settings for a presentation activity. They hold the URL of the text file that
 * lists its slides.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Core.Models.Activities.Data;

namespace SelviVio.Runtime.Activities.Modules.Presentations.Model.Data {
    [FirestoreData]
    public class PresentationSettings : BaseSettings {
        [FirestoreProperty]
        public string SlidesUrl { get; set; } = string.Empty;
    }
}
