/*
 * Sanctions settings stored in Firestore. Complaints are allowed by default, and ReasonIds starts
 * as the default id array from SanctionsConstants.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Core.Models.Activities.Data;

namespace SelviVio.Runtime.Activities.Modules.Sanctions.Model.Data
{
    [FirestoreData]
    public class SanctionsSettings : BaseSettings
    {
        [FirestoreProperty]
        public bool AllowComplaints { get; set; } = true;

        [FirestoreProperty]
        public string[] ReasonIds { get; set; } = Constants.SanctionsConstants.DefaultReasonIds;
    }
}
