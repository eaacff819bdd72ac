/*
 * Firestore document holding a single integer Id, 0 by default.
 */
using Firebase.Firestore;

namespace SelviVio.Runtime.Core.Services.Firebase.Model.Data
{
    [FirestoreData]
    public class UserIdData
    {
        [FirestoreProperty]
        public int Id { get; set; } = 0;
    }
}
