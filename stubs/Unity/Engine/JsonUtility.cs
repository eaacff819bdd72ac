// Stand-in for the Unity engine's JsonUtility (UnityEngine): public and [SerializeField] fields to and from JSON, via Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        sealed class FieldsResolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var result = new List<JsonProperty>();
                var names = new HashSet<string>();
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (var t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                    foreach (var f in t.GetFields(flags))
                    {
                        if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                        // Unity's JsonUtility skips a field whose custom class type lacks
                        // [Serializable], and also skips dictionary fields. This resolver checks
                        // neither, so Newtonsoft writes both kinds of field.
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                        if (!names.Add(f.Name)) continue;
                        var p = CreateProperty(f, memberSerialization);
                        p.Readable = p.Writable = true;
                        result.Add(p);
                    }
                return result;
            }
        }

        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Settings);
        }
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default(T);
            return JsonConvert.DeserializeObject<T>(json, Settings);
        }
    }
}
