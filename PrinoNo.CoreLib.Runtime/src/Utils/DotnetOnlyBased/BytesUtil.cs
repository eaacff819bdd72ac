/*
 * Writes and reads big-endian int and short values in byte lists and arrays, and wraps byte arrays
 * with AES under a key derived from a time-based byte. Transform appends the MD5 of the key after
 * the ciphertext. DeTransform rebuilds each candidate key until one's MD5 matches the input's
 * tail. The MD5 instance, the AES instance and the scratch buffer are static and shared by all
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;

namespace PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased
{
    public static class BytesUtil
    {
        private const int NumBytesInt = 4;
        private const int NumBytesShort = 2;

        private static readonly byte[] Buffer = new byte[sizeof(long)];
        private static readonly Func<byte[], int, int> FuncToInt = BitConverter.ToInt32;
        private static readonly Func<byte[], int, short> FuncToShort = BitConverter.ToInt16;
        private static readonly bool IsLittleEndian = BitConverter.IsLittleEndian;
        
        private static readonly MD5 Md5 = MD5.Create();
        private static readonly Aes Aes = Aes.Create();
        
        public static int DeserializeInt(byte[] bytes, ref int pos)
        {
            return Deserialize(bytes, NumBytesInt, FuncToInt, ref pos);
        }
        
        public static short DeserializeShort(byte[] bytes, ref int pos)
        {
            return Deserialize(bytes, NumBytesShort, FuncToShort, ref pos);
        }
        
        public static void SerializeInt(List<byte> bytes, int value)
        {
            AddSerializedBytes(bytes, BitConverter.GetBytes(value));
        }
        
        public static void SerializeShort(List<byte> bytes, short value)
        {
            AddSerializedBytes(bytes, BitConverter.GetBytes(value));
        }

        public static byte[] Transform(byte[] input)
        {
            // Ticks % byte.MaxValue gives 0 to 254, the same range DeTransform tries; the 16-byte
            // key also serves as the IV.
            var key = GenerateKey((byte)(DateTime.Now.Ticks % byte.MaxValue));
            var hash = Md5.ComputeHash(key);
            var encrypted = Aes.CreateEncryptor(key, key).TransformFinalBlock(input,0, input.Length);
            var result = new byte[encrypted.Length + hash.Length];
            Array.Copy(encrypted, result, encrypted.Length);
            Array.Copy(hash, 0, result, encrypted.Length, hash.Length);
            return result;
        }
        
        public static byte[] DeTransform(byte[] input)
        {
            for (byte i = 0; i < byte.MaxValue; i++)
            {
                var key = GenerateKey(i);
                var hash = Md5.ComputeHash(key);
                if (!EndsWith(input, hash))
                    continue;
            
                var dec = Aes.CreateDecryptor(key, key);
                var fullInputLength = input.Length - hash.Length;
                return dec.TransformFinalBlock(input, 0, fullInputLength);
            }
            
            // No candidate matched the last 16 bytes, so an empty array is returned instead of an
            // exception.
            return Array.Empty<byte>();
        }

        private static void AddSerializedBytes(List<byte> all, byte[] bytes)
        {
            // Reversing on little-endian hosts makes the output big-endian: SerializeInt(1)
            // appends 00 00 00 01.
            if (IsLittleEndian)
                Array.Reverse(bytes);
            
            all.AddRange(bytes);
        }
        
        private static byte[] GenerateKey(byte value)
        {
            // The product stays within int for inputs 0 to 254, and its bytes are put in
            // big-endian order before hashing so the same key results on either byte order.
            var bytes = BitConverter.GetBytes((value + 255) * (value * value + 255));
            if (IsLittleEndian)
                Array.Reverse(bytes);
            
            return Md5.ComputeHash(bytes);
        }
        
        private static T Deserialize<T>(byte[] bytes, int num, Func<byte[], int, T> func, ref int pos) where T : struct
        {
            // pos advances even when the read fails, and an array that is too short yields default
            // (0). Bytes are copied reversed on little-endian hosts: 00 00 00 01 read at pos 0
            // gives 1 and leaves pos at 4.
            pos += num;

            if (bytes.Length < pos)
            {
                return default;
            }

            var lastIndex = num - 1;
            var start = pos - num;
            for (var i = 0; i < num; i++)
            {
                Buffer[i] = bytes[start + (IsLittleEndian ? lastIndex - i : i)];
            }

            return func(Buffer, 0);
        }

        private static bool EndsWith(byte[] source, byte[] match)
        {
            if (source.Length < match.Length)
                return false;
            
            for (var i = 0; i < match.Length; i++)
            {
                if (source[source.Length - match.Length + i] != match[i])
                    return false;
            }

            return true;
        }
    }
}
