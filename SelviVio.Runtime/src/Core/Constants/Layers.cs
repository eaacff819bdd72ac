/*
 * Resolves layer names to Unity layer indexes and bit masks once, when the class is first used,
 * from the project's layer settings. NameToLayer gives -1 for a name that is not defined, and
 * GetMask adds no bit for such a name. Masks fit physics queries, and indexes fit GameObject.layer
 * and equality checks.
 */
using UnityEngine;

namespace SelviVio.Runtime.Core.Constants
{
    public static class Layers
    {
        private const string CharactersName = "Characters";
        private const string Distance20Name = "Distance20m";
        private const string DistanceFarName = "DistanceFar";
        private const string FloorName = "Floor";
        private const string SimpleObstacleName = "SimpleObstacle";
        private const string TriggerBlockerName = "TriggerBlocker";
        private const string UIName = "UI";
        private const string WallName = "Wall";
        private const string WallTriggerBlockerName = "WallTriggerBlocker";

        public static readonly LayerMask CharactersMask = LayerMask.GetMask(CharactersName);
        public static readonly LayerMask FloorMask = LayerMask.GetMask(FloorName);
        /// <summary>
        /// WallTriggerBlocker is in both this mask and Walls, so an object on that layer matches
        /// both. For example, if Wall were layer 8 and WallTriggerBlocker layer 9, Walls would be
        /// (1 &lt;&lt; 8) | (1 &lt;&lt; 9) = 768.
        /// </summary>
        public static readonly LayerMask TriggerBlockers = LayerMask.GetMask(TriggerBlockerName, WallTriggerBlockerName);
        public static readonly LayerMask UIMask = LayerMask.GetMask(UIName);
        public static readonly LayerMask Walls = LayerMask.GetMask(WallName, WallTriggerBlockerName);

        /// <summary>
        /// These are plain layer indexes, not masks. To test an index against a mask, shift it
        /// first: (mask &amp; (1 &lt;&lt; index)) != 0.
        /// </summary>
        public static readonly int Characters = LayerMask.NameToLayer(CharactersName);
        public static readonly int Distance20 = LayerMask.NameToLayer(Distance20Name);
        public static readonly int DistanceFar = LayerMask.NameToLayer(DistanceFarName);
        public static readonly int Floor = LayerMask.NameToLayer(FloorName);
        public static readonly int UI = LayerMask.NameToLayer(UIName);
        public static readonly int WallTriggerBlocker = LayerMask.NameToLayer(WallTriggerBlockerName);

        /// <summary>
        /// One single-layer mask for each index from 0 to 3. An index past 3 throws.
        /// </summary>
        public static readonly LayerMask[] Activities =
        {
            LayerMask.GetMask("Activities0"),
            LayerMask.GetMask("Activities1"),
            LayerMask.GetMask("Activities2"),
            LayerMask.GetMask("Activities3"),
        };

        /// <summary>
        /// Layer indexes, not masks. The last entry reuses Floor, which C# initializes first
        /// because static initializers run in textual order and Floor is declared above.
        /// </summary>
        public static readonly int[] TriggeringLayers =
        {
            LayerMask.NameToLayer("Trigger5m"),
            LayerMask.NameToLayer("Trigger25m"),
            LayerMask.NameToLayer("Trigger50m"),
            LayerMask.NameToLayer("Trigger100m"),
            LayerMask.NameToLayer("Trigger500m"),
            Floor
        };
    }
}
