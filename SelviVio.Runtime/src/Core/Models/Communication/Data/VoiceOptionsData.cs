/*
 * Firestore-stored voice options covering speaking indication (VAD flag, interval, smoothing,
 * volume) and spatial audio (factor, distances, fading).
 */
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data;


namespace SelviVio.Runtime.Core.Models.Communication.Data
{
    [FirestoreData]
    public class VoiceOptionsData : SerializedData
    {
        [FirestoreProperty]
        public bool IndicationVad { get; set; }

        /// <summary>
        /// Stored as a short, so it is at most 32767. It defaults to 1000.
        /// </summary>
        [FirestoreProperty]
        public short IndicationInterval { get; set; } = 1000;

        [FirestoreProperty]
        public byte IndicationSmooth { get; set; } = 3;

        [FirestoreProperty]
        public byte IndicationVolume { get; set; } = 100;


        [FirestoreProperty]
        public float SpatialFactor { get; set; }

        /// <summary>
        /// Spatial audio is on only for a positive factor, so the default of 0, or any negative
        /// value, leaves it off.
        /// </summary>
        public bool UseSpatial => SpatialFactor > 0;

        [FirestoreProperty]
        public float SpatialDistanceMax { get; set; } = 10;

        /// <summary>
        /// By default the minimum distance is 1 and the maximum is 10.
        /// </summary>
        [FirestoreProperty]
        public float SpatialDistanceMin { get; set; } = 1;

        [FirestoreProperty]
        public byte SpatialFading { get; set; } = 2;
    }
}
