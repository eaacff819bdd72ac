/*
 * Path helpers over System.IO: existence-checked create and delete, case-insensitive containment
 * and prefix tests that treat backslashes as forward slashes, a common-prefix search, and file or
 * directory listings filtered by extension or name. Listings pass through GetSuitableFrom, which
 * filters the array from Directory and sorts it on request.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased
{
    public static class PathsUtil
    {
        public static bool Contains(string path, string partPart)
        {
            path = ToForwardSlash(path);
            partPart = ToForwardSlash(partPart);
            // Both sides are normalized first, so "A\B\c" contains "a/b". An empty partPart
            // matches any path.
            return path.IndexOf(partPart, StringComparison.OrdinalIgnoreCase) >= 0;
        }
	
        public static void EnsureDirectory(string path)
        {
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
        }
	
        public static void EnsureDirectoryDeleted(string path)
        {
            // The true argument also deletes the directory's files and subdirectories.
            if (Directory.Exists(path))
                Directory.Delete(path, true);
        }
	
        public static void EnsureFileDeleted(string path)
        {
            if (File.Exists(path))
                File.Delete(path);
        }
        
        /// <summary>
        /// Returns the longest shared prefix that ends at a character both paths follow with the
        /// same separator, or at the end of the shorter path where the longer one ends too or goes on
        /// with a separator. Example: "a/bc/d" and "a/bx" gives "a".
        /// </summary>
        public static string GetCommonPath(string x, string y)
        {
            // The comparison is case-sensitive and the result is cut from x, so "A/b" and "a/b"
            // share nothing.
            int minLength = Math.Min(x.Length, y.Length);
            // When the lengths are equal, the first test in the loop short-circuits, so
            // longer[minLength] is only read where that index exists.
            string longer = x.Length > y.Length ? x : y;
            int index = 0;
		
            // At a boundary both strings must use the same separator character, so '\' against '/'
            // at the same place is no boundary. On systems where both separator chars are '/', a
            // backslash is never a boundary.
            for (int i = 0; i < minLength && x[i] == y[i]; i++)
            {
                // The first test keeps a full match of the shorter string only where the longer
                // one ends or goes on with a separator, so "a/b" and "a/b/c" gives "a/b", while
                // "a/b" and "a/bc" gives "a".
                if (i == minLength - 1
                        ? x.Length == y.Length || longer[minLength] == Path.DirectorySeparatorChar || longer[minLength] == Path.AltDirectorySeparatorChar
                        : ((x[i + 1] == Path.DirectorySeparatorChar && y[i + 1] == Path.DirectorySeparatorChar) ||
                           (x[i + 1] == Path.AltDirectorySeparatorChar && y[i + 1] == Path.AltDirectorySeparatorChar)))
                {
                    index = i + 1;
                }
            }

            // For equal inputs such as "a/b" and "a/b", the last character passes the length test
            // and the whole string comes back. An empty input gives "".
            return x.Substring(0, index);
        }
	
        public static List<string> GetFilesWithExtensions(string path, SearchOption searchOption, bool toSort, params string[] extensions)
        {
            // Extensions are compared with Path.GetExtension, which includes the dot, so pass
            // ".png" rather than "png". The match ignores case.
            return GetSuitableFiles(path, searchOption, toSort, f => HasAnyOfExtensions(f, extensions));
        }

        public static List<string> GetDirectoriesWithNames(string path, SearchOption searchOption, bool toSort, params string[] names)
        {
            // A name must match the last path component in full, ignoring case, at any depth the
            // search option reaches.
            return GetSuitableDirectories(path, searchOption, toSort, d => HasAnyOfNames(d, names));
        }

        public static bool StartsWith(string path, string value)
        {
            path = ToForwardSlash(path);
            value = ToForwardSlash(value);
            // This is a plain text prefix test, so "a/bc" starts with "a/b".
            return path.StartsWith(value, StringComparison.OrdinalIgnoreCase);
        }

        public static string ToEscapedSpace(string path) => path.Replace(" ", "\\ ");
		
        public static string ToForwardSlash(string path) => path.Replace('\\', '/');
	
        private static List<string> GetSuitableDirectories(string path, SearchOption searchOption, bool toSort, Predicate<string> isSuitable)
        {
            return GetSuitableFrom(Directory.GetDirectories(path, "*", searchOption), toSort, isSuitable);
        }

        private static List<string> GetSuitableFiles(string path, SearchOption searchOption, bool toSort, Predicate<string> isSuitable)
        {
            return GetSuitableFrom(Directory.GetFiles(path, "*", searchOption), toSort, isSuitable);
        }

        private static List<string> GetSuitableFrom(string[] paths, bool toSort, Predicate<string> isSuitable)
        {
            // Without toSort, the order is whatever Directory returned; sorting uses the default
            // string comparer.
            List<string> result = new List<string>(Array.FindAll(paths, isSuitable));
            if (toSort)
                result.Sort();

            return result;
        }
	
        private static bool HasAnyOfExtensions(string path, params string[] extensions)
        {
            // A file with no extension yields "", so it matches only if "" is among the
            // extensions.
            string extension = Path.GetExtension(path) ?? string.Empty;
            return Array.Exists(extensions, e => e.Equals(extension, StringComparison.OrdinalIgnoreCase));
        }

        private static bool HasAnyOfNames(string path, params string[] names)
        {
            string name = Path.GetFileName(path) ?? string.Empty;
            return Array.Exists(names, e => e.Equals(name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
