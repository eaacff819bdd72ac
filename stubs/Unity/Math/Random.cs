// Stand-in for the Unity engine's Random (UnityEngine): seeded xorshift128 generator with a savable state.
using System;

namespace UnityEngine
{
    public static class Random
    {
        [Serializable]
        public struct State
        {
            internal uint s0, s1, s2, s3;
        }

        private static State _state = Seeded((int)DateTime.Now.Ticks);

        public static State state { get => _state; set => _state = value; }

        public static void InitState(int seed) { _state = Seeded(seed); }

        private static State Seeded(int seed)
        {
            var s = new State { s0 = (uint)seed };
            s.s1 = s.s0 * 1812433253u + 1u;
            s.s2 = s.s1 * 1812433253u + 1u;
            s.s3 = s.s2 * 1812433253u + 1u;
            if ((s.s0 | s.s1 | s.s2 | s.s3) == 0) s.s3 = 1;
            return s;
        }

        private static uint Next()
        {
            uint t = _state.s0 ^ (_state.s0 << 11);
            _state.s0 = _state.s1;
            _state.s1 = _state.s2;
            _state.s2 = _state.s3;
            _state.s3 = _state.s3 ^ (_state.s3 >> 19) ^ t ^ (t >> 8);
            return _state.s3;
        }

        public static float value => (Next() & 0x7FFFFF) / (float)0x7FFFFF;

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive) return minInclusive;
            return minInclusive + (int)(Next() % (uint)((long)maxExclusive - minInclusive));
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 v;
                do { v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); } while (v.sqrMagnitude > 1f);
                return v;
            }
        }
    }
}
