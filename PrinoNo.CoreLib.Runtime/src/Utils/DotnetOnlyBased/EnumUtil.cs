/*
 * Wraps System.Enum lookups for an enum type T. Names and values are read once per T into lists
 * held by EnumInfo, and the same list objects are returned on every call, so changing one changes
 * what later callers get.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased
{
    public static class EnumUtil
    {
        public static T Parse<T>(string value) where T : Enum
        {
            // Enum.Parse with these arguments is case-sensitive and throws for a name it doesn't
            // find.
            return (T) Enum.Parse(typeof(T), value);
        }
        
        public static int GetCount<T>() where T : Enum =>
            Enum.GetValues(typeof(T)).Length;
        
        public static List<string> GetNames<T>() where T : Enum =>
            EnumInfo<T>.Names;

        public static List<T> GetValues<T>() where T : Enum =>
            EnumInfo<T>.Values;

        private static class EnumInfo<T> where T : Enum
        {
            public static readonly List<string> Names = Enum.GetNames(typeof(T)).ToList();
            public static readonly List<T> Values = Enum.GetValues(typeof(T)).Cast<T>().ToList();
        }
    }
}
