/*
 * Firestore-mapped flipchart settings holding a leader role id and a flag that tells whether
 * results are counted.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Core.Models.Activities.Data;

namespace SelviVio.Runtime.Activities.Modules.Flipchart.Model.Data
{
    [FirestoreData]
    public class FlipchartSettings : BaseSettings
    {
        [FirestoreProperty] public int LeaderRoleId { get; set; }
        [FirestoreProperty] public bool NeedToCountResults { get; set; }
    }
}
