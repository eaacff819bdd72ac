/*
 * Firestore-mapped table poll; NumInTable caps the leaderboard rows and defaults to 7.
 */
using Firebase.Firestore;

namespace SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Settings
{
    [FirestoreData]
    public class TablePollSettings : BaseDiagramTableSettings
    {
        [FirestoreProperty]
        public int NumInTable { get; set; } = 7;
    }
}
