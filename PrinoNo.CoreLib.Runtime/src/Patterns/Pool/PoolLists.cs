/*
 * Recycles List<T> instances through one static stack per T: Release clears a list and pushes it,
 * and Get pops one or creates a new list.
 */
using System.Collections.Generic;

namespace PrinoNo.CoreLib.Runtime.Patterns.Pool
{
    public static class PoolLists<T>
    {
        private static readonly Stack<List<T>> Free = new Stack<List<T>>();
        
        public static List<T> Get(int capacity)
        {
            // A reused list keeps whatever capacity it had, so the capacity argument only applies
            // when a new list is made.
            return Free.Count > 0
                ? Free.Pop()
                : new List<T>(capacity);
        }
        
        public static void ReleaseAndSetNull(ref List<T> list)
        {
            Release(list);
            list = null;
        }

        public static void Release(List<T> list)
        {
            list.Clear();
            Free.Push(list);
        }
    }
}
