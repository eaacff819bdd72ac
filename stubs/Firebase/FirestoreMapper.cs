// Stand-in for Cloud Firestore's value mapping (Firebase.Firestore): turns maps, lists, numbers, texts, bytes,
// times and [FirestoreData]/[FirestoreProperty] objects into stored values and back, by reflection.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Firebase.Firestore
{
    internal static class FirestoreMapper
    {
        private static readonly ConcurrentDictionary<Type, PropertyInfo[]> Properties = new ConcurrentDictionary<Type, PropertyInfo[]>();

        public static Dictionary<string, object> ToDocument(object data, DateTimeOffset now)
        {
            if (ToStored(data, now) is Dictionary<string, object> map) return map;
            throw new ArgumentException("A document must be a map or a [FirestoreData] object, not " + (data?.GetType().Name ?? "null") + ".");
        }

        public static object ToStored(object value, DateTimeOffset now)
        {
            if (value == null) return null;
            // The server timestamp comes from the caller's clock at the time of the write, not
            // from a server, and is cut to whole microseconds.
            if (value is FieldValue) return Truncate(now);
            Type type = value.GetType();
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean:
                case TypeCode.String:
                    return value;
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    return Convert.ToInt64(value, CultureInfo.InvariantCulture);
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                case TypeCode.DateTime:
                    DateTime time = (DateTime)value;
                    return Truncate(time.Kind == DateTimeKind.Unspecified ? new DateTimeOffset(time, TimeSpan.Zero) : new DateTimeOffset(time.ToUniversalTime()));
            }
            if (value is DateTimeOffset offset) return Truncate(offset);
            if (value is byte[] bytes) return bytes.Clone();
            Dictionary<string, object> map = new Dictionary<string, object>();
            if (IsData(type))
            {
                foreach (PropertyInfo property in MappedProperties(type)) map[NameOf(property)] = ToStored(property.GetValue(value), now);
                return map;
            }
            if (value is IDictionary dictionary)
            {
                foreach (DictionaryEntry entry in dictionary) map[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = ToStored(entry.Value, now);
                return map;
            }
            if (value is IEnumerable list) return list.Cast<object>().Select(item => ToStored(item, now)).ToList();
            throw new ArgumentException("A value of type " + type.FullName + " can't be stored in Firestore.");
        }

        public static object FromStored(object value, Type type)
        {
            // Read into object, times come back as DateTimeOffset and bytes as byte[], whereas
            // Cloud Firestore gives its own Timestamp and Blob types.
            if (type == typeof(object)) return Copy(value);
            Type underlying = Nullable.GetUnderlyingType(type);
            if (value == null) return type.IsValueType && underlying == null ? Activator.CreateInstance(type) : null;
            type = underlying ?? type;
            if (type.IsEnum && (value is long || value is double)) return Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean:
                case TypeCode.String:
                    if (type.IsInstanceOfType(value)) return value;
                    break;
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    if (value is long || value is double) return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                    break;
                case TypeCode.DateTime:
                    if (value is DateTimeOffset storedTime) return storedTime.UtcDateTime;
                    break;
            }
            if (type == typeof(DateTimeOffset) && value is DateTimeOffset time) return time;
            if (type == typeof(byte[]) && value is byte[] bytes) return bytes.Clone();
            if (value is Dictionary<string, object> map)
            {
                if (IsData(type)) return ToData(map, type);
                Type valueType = DictionaryValueType(type);
                if (valueType != null)
                {
                    IDictionary result = (IDictionary)Activator.CreateInstance(type.IsInterface ? typeof(Dictionary<,>).MakeGenericType(typeof(string), valueType) : type);
                    foreach (KeyValuePair<string, object> pair in map) result[pair.Key] = FromStored(pair.Value, valueType);
                    return result;
                }
            }
            if (value is List<object> list)
            {
                if (type.IsArray && type.GetArrayRank() == 1)
                {
                    Type elementType = type.GetElementType();
                    Array array = Array.CreateInstance(elementType, list.Count);
                    for (int i = 0; i < list.Count; i++) array.SetValue(FromStored(list[i], elementType), i);
                    return array;
                }
                Type[] arguments = type.IsGenericType ? type.GetGenericArguments() : Type.EmptyTypes;
                if (arguments.Length == 1 && type.IsAssignableFrom(typeof(List<>).MakeGenericType(arguments[0])))
                {
                    IList result = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(arguments[0]));
                    foreach (object item in list) result.Add(FromStored(item, arguments[0]));
                    return result;
                }
            }
            throw new ArgumentException("A stored " + value.GetType().Name + " can't be converted to " + type.FullName + ".");
        }

        private static object ToData(Dictionary<string, object> map, Type type)
        {
            object data = Activator.CreateInstance(type, true);
            foreach (PropertyInfo property in MappedProperties(type))
            {
                if (property.CanWrite && map.TryGetValue(NameOf(property), out object value))
                    property.SetValue(data, FromStored(value, property.PropertyType));
            }
            return data;
        }

        private static object Copy(object value)
        {
            switch (value)
            {
                case Dictionary<string, object> map:
                    return map.ToDictionary(pair => pair.Key, pair => Copy(pair.Value));
                case List<object> list:
                    return list.Select(Copy).ToList();
                case byte[] bytes:
                    return bytes.Clone();
                default:
                    return value;
            }
        }

        private static bool IsData(Type type)
        {
            return type.IsDefined(typeof(FirestoreDataAttribute), true);
        }

        private static PropertyInfo[] MappedProperties(Type type)
        {
            return Properties.GetOrAdd(type, t => t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                                                   .Where(property => property.IsDefined(typeof(FirestorePropertyAttribute), true) && property.GetIndexParameters().Length == 0)
                                                   .ToArray());
        }

        private static string NameOf(PropertyInfo property)
        {
            return property.GetCustomAttribute<FirestorePropertyAttribute>(true).Name ?? property.Name;
        }

        private static Type DictionaryValueType(Type type)
        {
            Type[] arguments = type.IsGenericType ? type.GetGenericArguments() : Type.EmptyTypes;
            return arguments.Length == 2 && arguments[0] == typeof(string) && type.IsAssignableFrom(typeof(Dictionary<,>).MakeGenericType(arguments))
                ? arguments[1]
                : null;
        }

        private static DateTimeOffset Truncate(DateTimeOffset time)
        {
            long ticks = time.UtcTicks;
            return new DateTimeOffset(ticks - ticks % 10, TimeSpan.Zero);
        }
    }
}
