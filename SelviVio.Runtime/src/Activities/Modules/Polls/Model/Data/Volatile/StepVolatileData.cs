/*
 * Firestore-mapped activity message that carries only a step index, plus one shared static
 * Instance.
 */
using Firebase.Firestore;

using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Volatile;

namespace SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Volatile
{
    [FirestoreData]
    public class StepVolatileData : VolatileActivityData
    {
        public static readonly StepVolatileData Instance = new StepVolatileData();

        [FirestoreProperty]
        public int StepIndex { get; set; }
    }
}
