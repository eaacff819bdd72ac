/*
 * Recycles arrays of T by length: Release pushes an array onto the stack kept for its exact
 * length, and Get(n) pops from the stack for n or allocates a new array. The dictionary is a
 * static field of a generic class, so each element type T has its own pool.
 */
using System;
using System.Collections.Generic;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;

namespace PrinoNo.CoreLib.Runtime.Patterns.Pool
{
    public static class PoolArrays<T>
    {
        private static readonly Dictionary<int, Stack<T[]>> FreeByLength = new Dictionary<int, Stack<T[]>>();

        public static T[] Get(int length)
        {
            Stack<T[]> free = GetFree(length);

            return free.Count > 0
                ? free.Pop()
                : new T[length];
        }
        
        public static void ReleaseAndSetNull(ref T[] array, bool toClearArray = true)
        {
            Release(array, toClearArray);
            array = null;
        }

        public static void Release(T[] array, bool toClearArray = true)
        {
            Stack<T[]> free = GetFree(array.Length);
            // If this is false, the clear is skipped and the next Get of that length sees the old
            // elements.
            if (toClearArray)
                System.Array.Clear(array, 0, array.Length);

            free.Push(array);
        }

        private static Stack<T[]> GetFree(int length)
        {
            return CollectionsUtil.GetOrAddNew(length, FreeByLength);
        }
    }
}
