// Stand-in for the Unity engine's native collections (Unity.Collections, Unity.Collections.LowLevel.Unsafe):
// a NativeArray is a view over a pinned managed array, so its pointer stays valid; memory copies are real.
using System;
using System.Runtime.InteropServices;

namespace Unity.Collections
{
    public enum Allocator
    {
        Temp = 2,
    }

    public struct NativeArray<T> : IDisposable where T : struct
    {
        internal T[] array;

        public NativeArray(T[] array, Allocator allocator)
        {
            this.array = GC.AllocateUninitializedArray<T>(array.Length, pinned: true);
            Array.Copy(array, this.array, array.Length);
        }

        public int Length => array?.Length ?? 0;
        public bool IsCreated => array != null;

        public T this[int index]
        {
            get => array[index];
            set => array[index] = value;
        }

        public T[] ToArray() => (T[])array.Clone();

        /// <summary>
        /// Only this copy of the struct drops its array. In Unity, disposing frees the memory for
        /// every copy; here other copies still read the managed array.
        /// </summary>
        public void Dispose() => array = null;
    }
}

namespace Unity.Collections.LowLevel.Unsafe
{
    public static class NativeArrayUnsafeUtility
    {
        public static unsafe void* GetUnsafeReadOnlyPtr<T>(NativeArray<T> nativeArray) where T : struct
        {
            if (nativeArray.array == null) throw new ObjectDisposedException("NativeArray");
            return System.Runtime.CompilerServices.Unsafe.AsPointer(ref MemoryMarshal.GetArrayDataReference(nativeArray.array));
        }
    }

    public static class UnsafeUtility
    {
        public static unsafe void MemCpy(void* destination, void* source, long size) => Buffer.MemoryCopy(source, destination, size, size);
    }
}
