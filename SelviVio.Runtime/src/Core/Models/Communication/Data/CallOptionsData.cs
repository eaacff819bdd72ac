/*
 * Firestore-stored call options with one byte setting, AloneDuration, which ranges 0–255 and
 * defaults to 10.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data;


namespace SelviVio.Runtime.Core.Models.Communication.Data
{
    [FirestoreData]
    public class CallOptionsData : SerializedData
    {
        [FirestoreProperty]
        public byte AloneDuration { get; set; } = 10;
    }
}
