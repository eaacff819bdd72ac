/*
 * Converts between a Unity Quaternion and four float fields mapped for Firestore, which
 * SerializedData writes as raw values.
 */
using Firebase.Firestore;
using UnityEngine;

namespace SelviVio.Runtime.Libs.SerializationLib.Model.Data.Common
{
    [FirestoreData]
    public class QuaternionSerializedData : SerializedData
    {
        [FirestoreProperty] public float X { get; set; }
        [FirestoreProperty] public float Y { get; set; }
        [FirestoreProperty] public float Z { get; set; }
        [FirestoreProperty] public float W { get; set; }

        public static implicit operator QuaternionSerializedData(Quaternion q)
        {
            return new QuaternionSerializedData {X = q.x, Y = q.y, Z = q.z, W = q.w};
        }

        public static implicit operator Quaternion(QuaternionSerializedData q)
        {
            // The components are copied unchanged with no normalisation, so a non-unit quaternion
            // stays non-unit.
            return new Quaternion(q.X, q.Y, q.Z, q.W);
        }
    }
}
