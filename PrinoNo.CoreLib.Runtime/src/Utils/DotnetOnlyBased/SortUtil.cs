/*
 * Compares strings in natural order. Each string is split into runs of digits and runs of other
 * characters. Text runs are compared ignoring case and digit runs by numeric value, so "file2"
 * sorts before "file10".
 */
using System;
using System.Text.RegularExpressions;

namespace PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased
{
    public static class SortUtil
    {
        public static int CompareAlphanumeric(string x, string y)
        {
            // The mask has '0' for each ASCII digit and '_' for every other character, so "ab12"
            // gives "__00".
            string xMask = GetAlphanumericMask(x);
            string yMask = GetAlphanumericMask(y);
            
            // Both strings must be non-empty, because the first mask characters are read before
            // any length check.
            return CompareAlphanumeric(x, xMask, 0, y, yMask, 0);
        }
      
        private static int CompareAlphanumeric(string x, string xMask, int xIndex, string y, string yMask, int yIndex)
        {
            bool xIsNonFinished;
            bool yIsNonFinished;
            
            do
            {
                bool xNonNumeric = xMask[xIndex].ToString().Equals("_");
                bool yNonNumeric = yMask[yIndex].ToString().Equals("_");

                // When one string has a digit run and the other a text run at the same step, the
                // digit run sorts first.
                if (xNonNumeric != yNonNumeric)
                    return xNonNumeric.CompareTo(yNonNumeric);
                
                int comparisonResult = CompareAlphanumericParts(x, xMask, ref xIndex, y, yMask, ref yIndex, xNonNumeric, out xIsNonFinished, out yIsNonFinished);
                
                if (comparisonResult != 0)
                    return comparisonResult;
                
            } while (xIsNonFinished && yIsNonFinished);

            // When all runs are equal and one string runs out first, that string sorts first.
            // Strings that differ only in letter case or leading zeros, like "a07" and "a7",
            // compare equal.
            return xIsNonFinished.CompareTo(yIsNonFinished);
        }

        private static int CompareAlphanumericParts(string x, string xMask, ref int xIndex, string y, string yMask, ref int yIndex,
            bool isNonNumeric, out bool xIsNonFinished, out bool yIsNonFinished)
        {
            // A run ends at the first mask character of the other kind, '0' for a text run and '_'
            // for a digit run, or at the end of the string.
            string nextXSymbol = isNonNumeric ? "0" : "_";
            string nextYSymbol = isNonNumeric ? "0" : "_";

            string xPart = GetAlphanumericPart(x, xMask, xIndex, nextXSymbol);
            string yPart = GetAlphanumericPart(y, yMask, yIndex, nextYSymbol);

            xIndex += xPart.Length;
            yIndex += yPart.Length;
            
            xIsNonFinished = xIndex < x.Length;
            yIsNonFinished = yIndex < y.Length;

            return isNonNumeric
                ? string.Compare(xPart, yPart, StringComparison.OrdinalIgnoreCase)
                : long.Parse(xPart).CompareTo(long.Parse(yPart));
        }
        
        private static string GetAlphanumericPart(string s, string mask, int index, string nextSymbol)
        {
            int nextDelimiterIndex = mask.IndexOf(nextSymbol, index, StringComparison.Ordinal);
            int endIndex = nextDelimiterIndex >= 0
                ? nextDelimiterIndex
                : s.Length;
            int count = endIndex - index;
            return s.Substring(index, count);
        }
        
        private static string GetAlphanumericMask(string s)
        {
            s = Regex.Replace(s, "[0-9]", "0");
            return Regex.Replace(s, "[^0-9]", "_");
        }
    }
}
