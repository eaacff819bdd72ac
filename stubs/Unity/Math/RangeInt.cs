// Stand-in for the Unity engine's RangeInt value type (UnityEngine): a start index and a length.
namespace UnityEngine
{
    public struct RangeInt
    {
        public int start;
        public int length;

        public RangeInt(int start, int length) { this.start = start; this.length = length; }

    }
}
