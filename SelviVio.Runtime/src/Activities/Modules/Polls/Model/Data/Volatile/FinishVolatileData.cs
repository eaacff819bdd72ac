/*
 * Firestore-mapped activity message with a result score and time as integers, plus one shared
 * static Instance.
 */
using Firebase.Firestore;

using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Volatile;

namespace SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Volatile
{
    [FirestoreData]
    public class FinishVolatileData : VolatileActivityData
    {
        public static readonly FinishVolatileData Instance = new FinishVolatileData();

        [FirestoreProperty]
        public int ResultScore { get; set; }

        [FirestoreProperty]
        public int ResultTime { get; set; }
    }
}
