/*
 * Helpers for lists, dictionaries and collections: replacing contents, inverting a dictionary into
 * value-to-keys lists, get-or-add and get-or-default lookups, bounds-tolerant indexing, and add or
 * remove calls that report whether anything changed. Several extension overloads only forward to a
 * static helper with reordered arguments. Both inversions share AddValueElement, which creates
 * each key's list on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrinoNo.CoreLib.Runtime.Data;

namespace PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased
{
    public static class CollectionsUtil
    {
        /// <summary>
        /// from is enumerated only after to is cleared, so a sequence that reads from to yields
        /// nothing.
        /// </summary>
        public static void ReplaceWith<T>(this List<T> to, IEnumerable<T> from)
        {
            to.Clear();
            to.AddRange(@from);
        }
        
        /// <summary>
        /// Keeps the order of from; an except collection with a fast Contains, such as a HashSet,
        /// keeps each check cheap.
        /// </summary>
        public static void ReplaceWithExcept<T>(List<T> to, List<T> from, ICollection<T> except)
        {
            to.Clear();
            foreach (var item in from)
            {
                if (except.Contains(item)) continue;
                to.Add(item);
            }
        }

        /// <summary>
        /// Groups keys by their value, each list in the order the source enumerates: {a:1, b:2,
        /// c:1} gives {1:[a,c], 2:[b]}. A null value throws, since it becomes a key.
        /// </summary>
        public static Dictionary<TValue, List<TKey>> GetKeysByValue<TKey, TValue>(Dictionary<TKey, TValue> dict)
        {
            var result = new Dictionary<TValue, List<TKey>>();
            foreach (var kvp in dict)
            {
                AddValueElement(result, kvp.Value, kvp.Key);
            }
            
            return result;
        }

        /// <summary>
        /// A key is listed under every element of its sequence, and twice if the element appears
        /// twice.
        /// </summary>
        public static Dictionary<T, List<TKey>> GetKeysByValueElement<TKey, T>(Dictionary<TKey, IEnumerable<T>> dict)
        {
            var result = new Dictionary<T, List<TKey>>();
            foreach (var kvp in dict)
            {
                foreach (var element in kvp.Value)
                {
                    AddValueElement(result, element, kvp.Key);
                }
            }
            
            return result;
        }

        /// <summary>
        /// func runs only on a miss, and its result is stored even when it is null or default.
        /// </summary>
        public static TValue GetOrAdd<TKey, TValue>(TKey key, Dictionary<TKey, TValue> dictionary, Func<TKey, TValue> func)
        {
            if (dictionary.TryGetValue(key, out var value))
                return value;

            value = func(key);
            dictionary[key] = value;
            return value;
        }

        public static TValue GetOrAddNew<TKey, TValue>(TKey key, Dictionary<TKey, TValue> dictionary) where TValue : new()
        {
            if (dictionary.TryGetValue(key, out var value))
                return value;

            value = new TValue();
            dictionary[key] = value;
            return value;
        }
        
        public static TValue GetOrAddNew<TKey0, TKey1, TValue>(TKey0 key0, TKey1 key1, Dictionary<TKey0, TKey1, TValue> dictionary) where TValue : new()
        {
            if (dictionary.TryGetValue(key0, key1, out var value))
                return value;

            value = new TValue();
            dictionary.Set(key0, key1, value);
            return value;
        }
        
        /// <summary>
        /// A key stored with a null value and a missing key both give null.
        /// </summary>
        public static TValue GetOrNull<TKey, TValue>(TKey key, IReadOnlyDictionary<TKey, TValue> dictionary) where TValue : class
        {
            return dictionary.TryGetValue(key, out var val) ? val : null;
        }

        public static TValue GetOrNull<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dictionary, TKey key) where TValue : class
            => GetOrNull(key, dictionary);

        public static TValue GetOrAddNew<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key) where TValue : new()
            => GetOrAddNew(key, dictionary);
        
        /// <summary>
        /// Declared as an extension on TKey, so it can be called as key.GetOrDefault(dictionary)
        /// for any key type.
        /// </summary>
        public static TValue GetOrDefault<TKey, TValue>(this TKey key, IReadOnlyDictionary<TKey, TValue> dictionary)
        {
            return dictionary.TryGetValue(key, out var val) ? val : default;
        }

        public static TValue GetOrDefault<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dictionary, TKey key)
            => GetOrDefault(key, dictionary);
        
        public static TValue GetOrDefault<TKey0, TKey1, TValue>(TKey0 key0, TKey1 key1, Dictionary<TKey0, TKey1, TValue> dictionary)
        {
            return dictionary.TryGetValue(key0, key1, out var val) ? val : default;
        }

        /// <summary>
        /// An empty collection is indexed at -1 and throws; GetLastOrNull checks the count first.
        /// </summary>
        public static T GetLast<T>(this IReadOnlyList<T> collection)
        {
            return collection[collection.Count - 1];
        }
        
        public static T GetLastOrNull<T>(this IReadOnlyList<T> collection) where T : class
        {
            return collection.Count > 0 ? GetLast(collection) : null;
        }

        /// <summary>
        /// Accepts a null collection and any out-of-range index, returning defaultValue instead.
        /// </summary>
        public static T GetOrDefault<T>(this IReadOnlyList<T> collection, int index, T defaultValue = default)
        {
            return collection != null && HasElementAt(collection, index) ?
                collection[index] : defaultValue;
        }
        
        public static bool HasElementAt<T>(this IReadOnlyList<T> collection, int index)
        {
            return index >= 0 && index < collection.Count;
        }
        
        /// <summary>
        /// Returns true only when the item was absent and has now been added.
        /// </summary>
        public static bool EnsureAdded<T>(this ICollection<T> source, T item)
        {
            var changed = !source.Contains(item);
            if (changed)
                source.Add(item);
            return changed;
        }
        
        /// <summary>
        /// A null or too-small array is replaced by a new zero-filled one, and old contents are not
        /// carried over: length 4 with minSize 8 gives a fresh length-8 array, while length 10 is
        /// kept.
        /// </summary>
        public static void EnsureMinSize<T>(ref T[] array, int minSize)
        {
            if (array == null || array.Length < minSize)
                array = new T[minSize];
        }
        
        /// <summary>
        /// Returns whether the collection changed: Remove reports false when the item was absent,
        /// and EnsureAdded reports false when it was already present.
        /// </summary>
        public static bool EnsureAddedOrRemoved<T>(ICollection<T> source, T item, bool toAdd)
        {
            return !toAdd ? source.Remove(item) : EnsureAdded(source, item);
        }
        
        public static T RemoveAndGetLast<T>(this IList<T> collection)
        {
            return RemoveAndGet(collection, collection.Count - 1);
        }
        
        public static T RemoveAndGet<T>(IList<T> collection, int index)
        {
            var value = collection[index];
            collection.RemoveAt(index);
            return value;
        }
        
        /// <summary>
        /// Invalid or empty ranges are ignored instead of reaching RemoveRange: on a list of 5,
        /// index 3 with count 3 leaves it unchanged.
        /// </summary>
        public static void RemoveRangeIfCan<T>(this List<T> list, int index, int count)
        {
            if (index < 0 || count <= 0 || index + count > list.Count)
                return;
            
            list.RemoveRange(index, count);
        }
        
        public static int Sum(IList<int> collection)
        {
            var sum = 0;
            for (var i = 0; i < collection.Count; i++)
            {
                var e = collection[i];
                sum += e;
            }

            return sum;
        }
        
        /// <summary>
        /// Compares elements in order; elements of x must be non-null because Equals is called on
        /// them.
        /// </summary>
        public static bool AreEquals<T>(IReadOnlyList<T> x, IReadOnlyList<T> y)
        {
            if (x.Count != y.Count)
                return false;
            
            for (var i = 0; i < x.Count; ++i) 
            {
                if (!x[i].Equals(y[i])) 
                    return false;
            }
            
            return true;
        }

        /// <summary>
        /// A null list yields an empty dictionary; when two items map to the same key the later one
        /// wins, because FillDictionary assigns through the indexer.
        /// </summary>
        public static Dictionary<TKey, TValue> InitDictionary<TKey, TValue>(IEnumerable<TValue> list, Converter<TValue, TKey> converter)
        {
            var dictionary = new Dictionary<TKey, TValue>();
            
            if (list != null)
                FillDictionary(dictionary, list, converter);
            
            return dictionary;
        }

        private static void FillDictionary<TKey, TValue>(IDictionary<TKey, TValue> dictionary, IEnumerable<TValue> list, Converter<TValue, TKey> converter)
        {
            foreach (var item in list)
            {
                var key = converter(item);
                dictionary[key] = item;
            }
        }

        private static void AddValueElement<TKey, T>(IDictionary<TKey, List<T>> dictionary, TKey key, T el)
        {
            if (dictionary.TryGetValue(key, out var list))
            {
                list.Add(el);
            }
            else
            {
                dictionary[key] = new List<T>
                {
                    el
                };
            }
        }
    }
}
