/*
 * Firestore entry naming one activity by id, with a double server-time value stored as
 * StartServerTime.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data;


namespace SelviVio.Runtime.Core.Models.Activities.Data
{
    [FirestoreData]
    public class ActivityData : SerializedData
    {
        [FirestoreProperty]
        public int ActivityId { get; set; }

        [FirestoreProperty]
        public double StartServerTime { get; set; }
    }
}
