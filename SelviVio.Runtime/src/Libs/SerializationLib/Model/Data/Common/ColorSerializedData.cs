/*
 * Converts between a Unity Color and four float channels that Firestore maps as fields and
 * SerializedData writes as four raw values, in R, G, B, A order.
 */
using Firebase.Firestore;
using UnityEngine;

namespace SelviVio.Runtime.Libs.SerializationLib.Model.Data.Common
{
    [FirestoreData]
    public class ColorSerializedData : SerializedData
    {
        [FirestoreProperty] public float R { get; set; }
        [FirestoreProperty] public float G { get; set; }
        [FirestoreProperty] public float B { get; set; }
        [FirestoreProperty] public float A { get; set; }

        public static implicit operator ColorSerializedData(Color c)
        {
            return new ColorSerializedData {R = c.r, G = c.g, B = c.b, A = c.a};
        }

        /// <summary>
        /// The float channels are copied as they are, so values outside 0 to 1 survive the round
        /// trip.
        /// </summary>
        public static implicit operator Color(ColorSerializedData c)
        {
            return new Color(c.R, c.G, c.B, c.A);
        }
    }
}
