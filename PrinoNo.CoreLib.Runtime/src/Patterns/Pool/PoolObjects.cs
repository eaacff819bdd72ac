/*
 * Recycles instances of T through one static stack per T. Release does not reset an object, so Get
 * may return one with leftover state.
 */
using System.Collections.Generic;

namespace PrinoNo.CoreLib.Runtime.Patterns.Pool
{
    public static class PoolObjects<T> where T : class, new()
    {
        private static readonly Stack<T> Free = new Stack<T>();

        public static T Get()
        {
            return Free.Count > 0
                ? Free.Pop()
                : new T();
        }

        public static void Release(T obj)
        {
            Free.Push(obj);
        }
        
        public static void ReleaseAndClear(ICollection<T> objects)
        {
            foreach (T element in objects)
                Release(element);

            // The collection is cleared only after the loop, because the standard collections
            // throw when changed during foreach.
            objects.Clear();
        }
    }
}
