/*
 * Builds random passwords of letters followed by digits, drawing each character from a
 * cryptographic random generator. The letter set omits i, l and o, and the digits omit 0. With the
 * defaults, the result is two lowercase letters, two uppercase letters and four digits.
 */
using System;
using System.Security.Cryptography;

namespace SelviVio.Runtime.Core.Services.Firebase.Model.Utils
{
    public static class PasswordUtil
    {
        private static readonly string LettersUpper;
        private const string Letters = "abcdefghjkmnpqrstuvwxyz";
        private const string Digits = "123456789";

        private static readonly RandomNumberGenerator Rng = RandomNumberGenerator.Create();

        public static string GeneratePassword(int lettersCount = 4, int digitsCount = 4)
        {
            var symbols = new char[lettersCount + digitsCount];

            for (var i = 0; i < lettersCount; i++)
            {
                // The first half of the letters, rounded down, is lowercase: with 5 letters,
                // indexes 0 and 1 are lowercase and 2 to 4 uppercase.
                var allowedLetters = i < lettersCount / 2 ? Letters : LettersUpper;

                symbols[i] = allowedLetters[RandomIndex(allowedLetters.Length)];
            }

            for (var i = 0; i < digitsCount; i++)
            {
                symbols[lettersCount + i] = Digits[RandomIndex(Digits.Length)];
            }

            return new string(symbols);
        }

        private static int RandomIndex(int length)
        {
            var bytes = new byte[4];
            Rng.GetBytes(bytes);
            // Reduces a random 32-bit unsigned value modulo the set size to pick an index.
            return (int)(BitConverter.ToUInt32(bytes, 0) % (uint)length);
        }

        /// <summary>
        /// The uppercase set is derived from Letters, so both sets leave out the same letters.
        /// </summary>
        static PasswordUtil() => 
            LettersUpper = Letters.ToUpper();
    }
}
