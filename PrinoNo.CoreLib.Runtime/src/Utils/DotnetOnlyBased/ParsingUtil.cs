/*
 * Converts between tab-separated text and rows of columns, carrying line breaks inside a column as
 * escape sequences. CreateTsvLine writes each newline as space, backslash, space, n, space.
 * ParseTsv turns that form, and also backslash, n, space, back into real newlines.
 */
using System.Collections.Generic;
using System.Linq;

namespace PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased
{
    public static class ParsingUtil
    {
        private const string ConditionalLineDelimiter = "\\n ";
        private const string ConditionalLineDelimiterTranslated = " \\ n ";

        public static List<string[]> ParseTsv(string source)
        {
            // Lines are split on '\n' only, so with Windows line endings each row's last column
            // keeps a trailing '\r'.
            return ParseTsv(source.Split('\n'));
        }

        public static List<string[]> ParseTsv(IEnumerable<string> lines)
        {
            List<string[]> result = new List<string[]>();

            foreach (string line in lines)
            {
                string[] arrayOfColumns = line.Split('\t');

                for (int index = 0; index < arrayOfColumns.Length; index++)
                {
                    arrayOfColumns[index] = ApplyConditionalLineDelimiters(arrayOfColumns[index]);
                }
				
                result.Add(arrayOfColumns);
            }
		
            return result;
        }

        public static string CreateTsvLine(params string[] columns)
        {
            string[] source = new string[columns.Length];
		
            for (int index = 0; index < columns.Length; index++)
            {
                string text = columns[index];
                text = text.Replace("\n", ConditionalLineDelimiterTranslated);
                source[index] = text;
            }

            // Tabs inside a column are not escaped, so a column must contain no tab to be read
            // back as one column.
            return string.Join("\t", source);
        }

        private static string ApplyConditionalLineDelimiters(string value)
        {
            value = value.Replace(ConditionalLineDelimiter, "\n");
            return value.Replace(ConditionalLineDelimiterTranslated, "\n");
        }
    }
}
