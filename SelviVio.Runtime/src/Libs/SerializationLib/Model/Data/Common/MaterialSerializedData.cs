/*
 * Holds a material's property data as parallel arrays, with indices and values grouped by kind:
 * colour, float, int, texture and vector. Texture values are split across three arrays: indices,
 * offsets and scales. Every array starts empty rather than null, so a new instance serializes a
 * value in each slot.
 */
using System;
using Firebase.Firestore;

namespace SelviVio.Runtime.Libs.SerializationLib.Model.Data.Common
{
    [FirestoreData]
    public class MaterialSerializedData : SerializedData
    {
        [FirestoreProperty] public string Id { get; set; } = string.Empty;

        [FirestoreProperty] public int[] IndicesColor { get; set; } = Array.Empty<int>();
        [FirestoreProperty] public int[] IndicesFloat { get; set; } = Array.Empty<int>();
        [FirestoreProperty] public int[] IndicesInt { get; set; } = Array.Empty<int>();
        [FirestoreProperty] public int[] IndicesTexture { get; set; } = Array.Empty<int>();
        [FirestoreProperty] public int[] IndicesVector { get; set; } = Array.Empty<int>();

        /// <summary>
        /// Starts as the shared one-byte DummyByteArray instead of empty. SerializationUtil unpacks
        /// four bytes per colour, so this default decodes to no colours (1 / 4 = 0).
        /// </summary>
        [FirestoreProperty] public byte[] ValuesColor { get; set; } = DummyByteArray;

        [FirestoreProperty] public float[] ValuesFloat { get; set; } = Array.Empty<float>();
        [FirestoreProperty] public int[] ValuesInt { get; set; } = Array.Empty<int>();

        [FirestoreProperty] public short[] ValuesTextureIndices { get; set; } = Array.Empty<short>();
        [FirestoreProperty] public float[] ValuesTextureOffset { get; set; } = Array.Empty<float>();
        [FirestoreProperty] public float[] ValuesTextureScale { get; set; } = Array.Empty<float>();

        [FirestoreProperty] public float[] ValuesVector { get; set; } = Array.Empty<float>();
    }
}
