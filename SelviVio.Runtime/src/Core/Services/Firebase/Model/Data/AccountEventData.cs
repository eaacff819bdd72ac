/*
 * Firestore document linking an account to an event by EventId, with a 64-bit StartPlayerRolesMask
 * and per-event name, position and company strings that start empty.
 */
using Firebase.Firestore;

namespace SelviVio.Runtime.Core.Services.Firebase.Model.Data
{
    [FirestoreData]
    public class AccountEventData
    {
        [FirestoreProperty]
        public int EventId { get; set; } = 0;
        [FirestoreProperty]
        public long StartPlayerRolesMask { get; set; } = 0;

        [FirestoreProperty]
        public string SpecialName { get; set; } = string.Empty;
        [FirestoreProperty]
        public string SpecialPosition { get; set; } = string.Empty;
        [FirestoreProperty]
        public string SpecialCompany { get; set; } = string.Empty;
    }
}
