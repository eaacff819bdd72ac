/*
 * Maps the shared weather record for Firestore, holding a server time, a speed and a start hour
 * that defaults to 12; the constructor sets DataId to the constant 3.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.Shared;

namespace SelviVio.Runtime.App.Modules.World.Model.Data
{
    [FirestoreData]
    public class WeatherData : ServerSharedData
    {
        [FirestoreProperty]
        public double ServerTime { get; set; }
        [FirestoreProperty]
        public float Speed { get; set; }
        [FirestoreProperty]
        public float StartHour { get; set; } = 12f;
        public WeatherData()
        {
            DataId = Id;
        }
        public const int Id = 3;
    }
}
