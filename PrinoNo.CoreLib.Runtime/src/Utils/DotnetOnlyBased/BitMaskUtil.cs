/*
 * Sets, tests, clears and counts bits by index in int, long and uint masks, where index n is the
 * bit 1 << n.
 */
namespace PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased
{
    public static class BitMaskUtil
    {
        public static int Add(int mask, int index) 
        {
            // C# masks the shift count to the low five bits for int and uint (six for long), so
            // index 32 on an int acts as index 0.
            var bit = 1 << index;
            return mask | bit;
        }
        
        public static long Add(long mask, int index) 
        {
            long bit = 1L << index;
            return mask | bit;
        }
        
        public static uint Add(uint mask, int index) 
        {
            uint bit = 1U << index;
            return mask | bit;
        }
        
        public static bool Contains(int mask, int index) 
        {
            var bit = 1 << index;
            return (mask & bit) == bit;
        }

        public static bool Contains(this long mask, int index) 
        {
            long bit = 1L << index;
            return (mask & bit) == bit;
        }
        
        public static bool Contains(uint mask, int index) 
        {
            uint bit = 1U << index;
            return (mask & bit) == bit;
        }
        
        public static int CountBits(int mask) 
        {
            var count = 0;
            // Each step clears the lowest set bit, so the loop runs once per set bit: 0b1011 takes
            // three steps.
            for (; mask != 0; mask &= mask - 1)
                count++;
            return count;
        }
        
        public static long Remove(int mask, int index) 
        {
            var bit = 1 << index;
            // mask & (mask ^ bit) equals mask & ~bit: mask 0b0110 with index 1 gives 0b0100, and a
            // clear bit leaves the mask unchanged. This int overload widens its result to long.
            return mask & (mask ^ bit);
        }

        public static long Remove(long mask, int index)
        {
            long bit = 1L << index;
            return mask & (mask ^ bit);
        }
        
        public static uint Remove(uint mask, int index) 
        {
            uint bit = 1U << index;
            return mask & (mask ^ bit);
        }
    }
}
