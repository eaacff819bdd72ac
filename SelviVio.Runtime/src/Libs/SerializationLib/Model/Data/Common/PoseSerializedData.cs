/*
 * Wraps a Unity Pose as a nested position and rotation. The implicit operators pass through the
 * implicit conversions of Vector3SerializedData and QuaternionSerializedData.
 */
using Firebase.Firestore;
using UnityEngine;

namespace SelviVio.Runtime.Libs.SerializationLib.Model.Data.Common
{
    [FirestoreData]
    public class PoseSerializedData : SerializedData
    {
        /// <summary>
        /// These are SerializedData subclasses, so SerializedData writes each one as its own nested
        /// object array, not as raw floats.
        /// </summary>
        [FirestoreProperty] public Vector3SerializedData Position { get; set; }
        [FirestoreProperty] public QuaternionSerializedData Rotation { get; set; }

        public static implicit operator PoseSerializedData(Pose p)
        {
            return new PoseSerializedData {Position = p.position, Rotation = p.rotation};
        }

        public static implicit operator Pose(PoseSerializedData p)
        {
            return new Pose(p.Position, p.Rotation);
        }
    }
}
