/*
 * Firestore document shape for an account profile: name, company, position and a custom photo URL,
 * each starting as an empty string rather than null.
 */
using Firebase.Firestore;

namespace SelviVio.Runtime.Core.Services.Firebase.Model.Data
{
    [FirestoreData]
    public class AccountData
    {
        [FirestoreProperty]
        public string Name { get; set; } = string.Empty;
        [FirestoreProperty]
        public string Company { get; set; } = string.Empty;
        [FirestoreProperty]
        public string Position { get; set; } = string.Empty;

        [FirestoreProperty]
        public string CustomPhotoUrl { get; set; } = string.Empty;
    }
}
