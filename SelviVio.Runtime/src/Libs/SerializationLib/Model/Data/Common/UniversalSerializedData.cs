/*
 * Defines Firestore-mapped data holders: a general-purpose record of fixed scalar slots and typed
 * arrays, plus two vector records that convert implicitly to and from Unity's Vector2 and Vector3
 * by copying components. Game code can therefore assign Unity vectors directly to these properties
 * and read them back.
 */
using System;
using Firebase.Firestore;

namespace SelviVio.Runtime.Libs.SerializationLib.Model.Data.Common
{
    [FirestoreData]
    public class UniversalSerializedData : SerializedData
    {
        [FirestoreProperty] public byte                                      Byte       { get; set; }
        [FirestoreProperty] public int                                       Int        { get; set; }
        [FirestoreProperty] public long                                      Long       { get; set; }
        [FirestoreProperty] public short                                     Short0     { get; set; }
        [FirestoreProperty] public short                                     Short1     { get; set; }
        /// <summary>
        /// Array properties start as shared empty arrays from Array.Empty, so reading Length before
        /// anything is assigned gives 0 rather than throwing; ByteArray instead starts as
        /// DummyByteArray.
        /// </summary>
        [FirestoreProperty] public bool[]                                    BoolArray  { get; set; } = Array.Empty<bool>();
        [FirestoreProperty] public byte[]                                    ByteArray  { get; set; } = DummyByteArray;
        [FirestoreProperty] public float[]                                   FloatArray { get; set; } = Array.Empty<float>();
        [FirestoreProperty] public int[]                                     IntArray   { get; set; } = Array.Empty<int>();
        [FirestoreProperty] public long[]                                    LongArray  { get; set; } = Array.Empty<long>();
        [FirestoreProperty] public string[]                                  StringArray { get; set; } = Array.Empty<string>();
    }

    [FirestoreData]
    public class Vector2SerializedData : SerializedData
    {
        [FirestoreProperty] public float X { get; set; }
        [FirestoreProperty] public float Y { get; set; }

        /// <summary>
        /// Each conversion copies components by value, so changing the returned object or vector
        /// leaves the source unchanged; for example, (1, 2) becomes X = 1, Y = 2 and converts back
        /// to (1, 2).
        /// </summary>
        public static implicit operator Vector2SerializedData(UnityEngine.Vector2 v) => new Vector2SerializedData { X = v.x, Y = v.y };
        public static implicit operator UnityEngine.Vector2(Vector2SerializedData v) => new UnityEngine.Vector2(v.X, v.Y);
    }
    
    [FirestoreData]
    public class Vector3SerializedData : SerializedData
    {
        [FirestoreProperty] public float X { get; set; }
        [FirestoreProperty] public float Y { get; set; }
        [FirestoreProperty] public float Z { get; set; }
        
        /// <summary>
        /// Same component-wise copy as the two-dimensional version, carrying Z as well.
        /// </summary>
        public static implicit operator Vector3SerializedData(UnityEngine.Vector3 v) => new Vector3SerializedData { X = v.x, Y = v.y, Z = v.z };
        public static implicit operator UnityEngine.Vector3(Vector3SerializedData v) => new UnityEngine.Vector3(v.X, v.Y, v.Z);
    }
}
