/*
 * Firestore-stored zone options: whether muting by distance applies and the distance used,
 * defaulting to off and 20.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data;


namespace SelviVio.Runtime.Core.Models.Communication.Data
{
    [FirestoreData]
    public class ZoneOptionsData : SerializedData
    {
        [FirestoreProperty]
        public bool ToMuteByDistance { get; set; }

        [FirestoreProperty]
        public float MuteDistance { get; set; } = 20;
    }
}
