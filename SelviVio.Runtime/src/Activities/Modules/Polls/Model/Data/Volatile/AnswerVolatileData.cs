/*
 * Firestore-mapped activity message carrying a step index with an integer and a string answer; one
 * shared static Instance is exposed, so whatever one caller sets on it, the next caller of
 * Instance sees.
 */
using Firebase.Firestore;

using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Volatile;

namespace SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Volatile
{
    [FirestoreData]
    public class AnswerVolatileData : VolatileActivityData
    {
        public static readonly AnswerVolatileData Instance = new AnswerVolatileData();

        [FirestoreProperty]
        public int AnswerInt { get; set; }

        [FirestoreProperty]
        public int StepIndex { get; set; }

        [FirestoreProperty]
        public string AnswerString { get; set; } = string.Empty;
    }
}
