/*
 * Firestore-stored broadcast options. AllowQuestions, AutoStartQuestions and UseBroadcastProfile
 * default to true, while UseUltraLatency keeps the bool default of false.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data;


namespace SelviVio.Runtime.Core.Models.Communication.Data
{
    [FirestoreData]
    public class BroadcastOptionsData : SerializedData
    {
        [FirestoreProperty]
        public bool UseUltraLatency { get; set; }

        [FirestoreProperty]
        public bool AllowQuestions { get; set; } = true;

        [FirestoreProperty]
        public bool AutoStartQuestions { get; set; } = true;

        [FirestoreProperty]
        public bool UseBroadcastProfile { get; set; } = true;
    }
}
