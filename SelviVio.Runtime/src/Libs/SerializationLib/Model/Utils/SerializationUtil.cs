/*
 * Packs colours into bytes, four per colour in R, G, B, A order, and unpacks them again. Each
 * Color passes through Unity's implicit Color32 conversion, so each channel is clamped to 0 to 1
 * and rounded to a byte, and the round trip loses precision.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SelviVio.Runtime.Libs.SerializationLib.Model.Utils
{
    public static class SerializationUtil
    {
        /// <summary>
        /// The array is passed by reference, as Array.Resize gives a new array whenever the length
        /// differs.
        /// </summary>
        public static void Convert(IList<Color> from, ref byte[] to)
        {
            // Array.Resize keeps old bytes up to the new length, but every byte is overwritten
            // below.
            Array.Resize(ref to, from.Count * 4);
            
            for (int i = 0; i < from.Count; ++i)
            {
                Convert(from[i], to, i * 4);
            }
        }

        public static void Convert(byte[] from, List<Color> to)
        {
            to.Clear();

            // Trailing bytes that do not fill a whole colour are ignored. For example, 9 bytes
            // give 2 colours, and a single byte gives none.
            for (int i = 0; i < from.Length / 4; ++i)
            {
                to.Add(Convert(from, i * 4));
            }
        }

        private static void Convert(Color32 from, IList<byte> to, int index)
        {
            to[index] = from.r;
            to[index + 1] = from.g;
            to[index + 2] = from.b;
            to[index + 3] = from.a;
        }

        private static Color32 Convert(IReadOnlyList<byte> from, int index)
        {
            return new Color32(from[index], from[index + 1], from[index + 2], from[index + 3]);
        }
    }
}
