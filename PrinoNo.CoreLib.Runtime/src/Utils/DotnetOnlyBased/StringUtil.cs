/*
 * String helpers: a StringBuilder append that adds a separator, cached int-to-text and name
 * simplification, a reversible text encoding through BytesUtil and Base64, and an ordinal
 * comparer. The caches are static dictionaries that only grow.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased
{
    public static class StringUtil
    {
        public static readonly StringOrdinalComparer OrdinalComparer = new StringOrdinalComparer();
        
        private static readonly Dictionary<string, string> SimplifiedByName = new Dictionary<string, string>();
        private static readonly Dictionary<int, string> TextByInt = new Dictionary<int, string>();

        /// <summary>
        /// With one argument, sb.Append(value) binds to StringBuilder's own method, so this one
        /// runs only when a separator is passed. The separator is skipped while the builder is
        /// empty.
        /// </summary>
        public static void Append(this StringBuilder stringBuilder, string value, string separator = ", ")
        {
            if (stringBuilder.Length > 0)
                stringBuilder.Append(separator);

            stringBuilder.Append(value);
        }
        
        public static string GetText(int value)
        {
            if (!TextByInt.TryGetValue(value, out string text))
            {
                text = value.ToString();
                TextByInt[value] = text;
            }

            return text;
        }
        
        /// <summary>
        /// Hours are dropped and fractions of a second are cut off, so 3700 seconds gives "01:40".
        /// </summary>
        public static string GetTimeMmSs(this float seconds) => TimeSpan.FromSeconds(seconds).ToString("mm\\:ss");
        
        public static string SimplifyName(string name, bool removeLodSuffix = true)
        {
            if (!SimplifiedByName.TryGetValue(name, out string result))
            {
                result = name;

                // The steps run in this order. "01_Rock_N_LOD2" becomes "01_Rock_N", then
                // "Rock_N", then "Rock". "Rock_LOD2_N" only loses "_N", because its LOD suffix is
                // not at the end.
                if (removeLodSuffix)
                    result = RemoveLodSuffix(result);
            
                result = RemoveNumericPrefix(result);
                result = RemoveTextureSuffix(result);
            
                SimplifiedByName[name] = result;
            }

            return result;
        }

        public static string Transform(string input)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(input);
            // Encoding goes UTF-8, then BytesUtil.Transform, then Base64; DeTransform undoes these
            // steps in reverse order.
            bytes = BytesUtil.Transform(bytes);
            return Convert.ToBase64String(bytes);
        }

        public static string DeTransform(string input)
        {
            // Input that isn't valid Base64 throws a FormatException here.
            byte[] bytes = Convert.FromBase64String(input);
            bytes = BytesUtil.DeTransform(bytes);
            return Encoding.UTF8.GetString(bytes);
        }

        public static long DeTransformToLong(string input)
        {
            // The TryParse result is ignored, so text that isn't a whole number yields 0.
            long.TryParse(DeTransform(input), out long result);
            return result;
        }
        
        private static string RemoveLodSuffix(string input)
        {
            // trailing: _lodN
            const string expression = "(?i)_LOD[0-9]{1,}$";

            bool isHit = Regex.IsMatch(input, expression);

            return isHit
                ? Regex.Replace(input, expression, string.Empty)
                : input;
        }
        
        private static string RemoveNumericPrefix(string input)
        {
            // leading: N_
            const string expression = "^[0-9]{1,}_";

            bool isHit = Regex.IsMatch(input, expression);

            return isHit
                ? Regex.Replace(input, expression, string.Empty)
                : input;
        }

        private static string RemoveTextureSuffix(string input)
        {
            // trailing: _U/_N/_AL
            const string expression = "(?i)_(AL|N|U)$";

            bool isHit = Regex.IsMatch(input, expression);

            return isHit
                ? Regex.Replace(input, expression, string.Empty)
                : input;
        }
        
        public class StringOrdinalComparer : IComparer<string>
        {
            public int Compare(string x, string y)
            {
                // Compares UTF-16 code units, so "Z" sorts before "a", and null sorts before any
                // string.
                return string.CompareOrdinal(x, y);
            }
        }
    }
}
