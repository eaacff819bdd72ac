// Stand-in for the Unity engine's PlayerPrefs (UnityEngine): key/value settings kept in memory for the run.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public static void SetString(string key, string value) { values[key] = value; }
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out var v) ? v : defaultValue; }
        public static void DeleteAll() { values.Clear(); }
        public static void Save() { }
    }
}
