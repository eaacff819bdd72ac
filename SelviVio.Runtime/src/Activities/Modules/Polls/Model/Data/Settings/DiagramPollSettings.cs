/*
 * Firestore-mapped diagram poll: a question id and answer text ids, both empty by default.
 */
using Firebase.Firestore;

namespace SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Settings
{
    [FirestoreData]
    public class DiagramPollSettings : BaseDiagramTableSettings
    {
        [FirestoreProperty]
        public string Question { get; set; } = string.Empty;

        [FirestoreProperty]
        public string[] Answers { get; set; } = new string[0];
    }
}
