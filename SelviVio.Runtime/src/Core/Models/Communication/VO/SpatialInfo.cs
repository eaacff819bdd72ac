/*
 * Immutable pan and volume pair, rounded to 0.05 steps on construction and compared with a 0.05
 * tolerance, so small changes count as equal.
 */
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;


namespace SelviVio.Runtime.Core.Models.Communication.VO
{
    public readonly struct SpatialInfo
    {
        private const float ValueStep = 0.05f;


        public readonly float Pan;
        public readonly float Volume;

        /// <summary>
        /// Pan 0 and volume 1.
        /// </summary>
        public static readonly SpatialInfo Default = new (0, 1);


        public SpatialInfo (float pan, float volume)
        {
            Pan = MathUtil.Round(pan, ValueStep);
            Volume = MathUtil.Round(volume, ValueStep);
        }


        /// <summary>
        /// Compares each component with the same 0.05 step as its tolerance.
        /// </summary>
        public static bool operator == (SpatialInfo a, SpatialInfo b) =>
            MathUtil.Approximately(a.Pan, b.Pan, ValueStep) && MathUtil.Approximately(a.Volume, b.Volume, ValueStep);

        public static bool operator != (SpatialInfo a, SpatialInfo b) => !(a == b);


        public override bool Equals (object obj)
        {
            if (obj is SpatialInfo other) return this == other;

            return false;
        }

        /// <summary>
        /// Mixes both components, using multiplication by 397 before the XOR so that swapped values
        /// hash differently.
        /// </summary>
        public override int GetHashCode () => (Pan.GetHashCode() * 397) ^ Volume.GetHashCode();
    }
}
