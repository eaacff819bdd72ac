/*
 * Value type carrying whether a user is muted by distance, with equality and hashing based on that
 * one flag.
 */
namespace SelviVio.Runtime.Core.Models.Communication.VO
{
    public readonly struct MutingInfo
    {
        public readonly bool MutedByDistance;


        public MutingInfo (bool mutedByDistance)
        {
            MutedByDistance = mutedByDistance;
        }


        public static bool operator == (MutingInfo a, MutingInfo b) => a.MutedByDistance == b.MutedByDistance;

        public static bool operator != (MutingInfo a, MutingInfo b) => !(a == b);


        public override bool Equals (object obj)
        {
            if (obj is MutingInfo other) return this == other;

            return false;
        }

        /// <summary>
        /// Hashes the same flag the operators compare, so equal values hash equally.
        /// </summary>
        public override int GetHashCode () => MutedByDistance.GetHashCode();
    }
}
