/*
 * Firestore-mapped settings for the contest, taking all of their fields from
 * BaseScoreboardSettings.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Core.Models.Activities.Data;

namespace SelviVio.Runtime.Activities.Modules.Questions.Model.Data
{
    [FirestoreData]
    public class ContestSettings : BaseScoreboardSettings
    {
    }
}
