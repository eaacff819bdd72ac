/*
 * Holds fixed avatar data: item, color and LOD limits, grouped lists of blend shape kinds, three
 * parallel byte tables of blend shape values, and the mesh blend shape names for each kind.
 * NumBlendShapes and NumClothingKinds are computed from their enums when the class is first used,
 * while the const fields are compiled into the code that reads them. The arrays, lists and
 * dictionary are readonly only as references, so callers can still change their contents.
 */
using System.Collections.Generic;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Enumerations;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Constants
{
    public static class AvatarsConstants
    {
        public const int MinItemId = 1;
        public const int NumColors = 3;
        public const int NumLod = 3;
        
        public static readonly BlendShapesKind[] BlendShapesBody =
        {
            BlendShapesKind.BreastsBig,
            BlendShapesKind.PelvisWide,
            BlendShapesKind.Plump,
            BlendShapesKind.ShouldersWide,
            BlendShapesKind.WaistNarrow
        };

        public static readonly BlendShapesKind[] BlendShapesHead =
        {
            BlendShapesKind.CheekMajor,
            BlendShapesKind.ChinDimple,
            BlendShapesKind.ChinWide,
            BlendShapesKind.HeadLong,
            BlendShapesKind.JawWide
        };

        /// <summary>
        /// Holds the five BlendShapesHead kinds followed by the four BlendShapesNose kinds, nine in
        /// all.
        /// </summary>
        public static readonly BlendShapesKind[] BlendShapesHeadAll =
        {
            BlendShapesKind.CheekMajor,
            BlendShapesKind.ChinDimple,
            BlendShapesKind.ChinWide,
            BlendShapesKind.HeadLong,
            BlendShapesKind.JawWide,
            BlendShapesKind.NoseBridgeWide,
            BlendShapesKind.NoseHumpSnub,
            BlendShapesKind.NoseLong,
            BlendShapesKind.NoseWide
        };

        public static readonly BlendShapesKind[] BlendShapesNose =
        {
            BlendShapesKind.NoseBridgeWide,
            BlendShapesKind.NoseHumpSnub,
            BlendShapesKind.NoseLong,
            BlendShapesKind.NoseWide
        };

        /// <summary>
        /// Lists the fourteen kinds from BlendShapesBody and BlendShapesHeadAll in alphabetical
        /// order; Cap and Sporty, which have entries in NamesByBlendShape, appear in none of these
        /// lists.
        /// </summary>
        public static readonly BlendShapesKind[] BlendShapesUsed =
        {
            BlendShapesKind.BreastsBig,
            BlendShapesKind.CheekMajor,
            BlendShapesKind.ChinDimple,
            BlendShapesKind.ChinWide,
            BlendShapesKind.HeadLong,
            BlendShapesKind.JawWide,
            BlendShapesKind.NoseBridgeWide,
            BlendShapesKind.NoseHumpSnub,
            BlendShapesKind.NoseLong,
            BlendShapesKind.NoseWide,
            BlendShapesKind.PelvisWide,
            BlendShapesKind.Plump,
            BlendShapesKind.ShouldersWide,
            BlendShapesKind.WaistNarrow
        };

        /// <summary>
        /// The default, max and min tables each have sixteen entries, the same count as the keys of
        /// NamesByBlendShape, and at every position min &lt;= default &lt;= max, for example 10, 50
        /// and 90 at the first; the second and fifteenth positions are 0 in all three tables.
        /// </summary>
        public static readonly byte[] DefaultBlendShape =
        {
            50,
            0,
            50,
            50,
            50,
            50,
            50,
            50,
            50,
            50,
            50,
            50,
            50,
            50,
            0,
            50
        };

        /// <summary>
        /// Every position is 90 except the thirteenth, which is 70, and the two zero positions.
        /// </summary>
        public static readonly byte[] MaxBlendShape =
        {
            90,
            0,
            90,
            90,
            90,
            90,
            90,
            90,
            90,
            90,
            90,
            90,
            70,
            90,
            0,
            90
        };

        /// <summary>
        /// Every position is 10 except the two zero positions shared with the other tables.
        /// </summary>
        public static readonly byte[] MinBlendShape =
        {
            10,
            0,
            10,
            10,
            10,
            10,
            10,
            10,
            10,
            10,
            10,
            10,
            10,
            10,
            0,
            10
        };

        /// <summary>
        /// Each kind maps to an array of name lists: most have a pair list such as HeadLongMax and
        /// HeadLongMin followed by a one-name list, while Cap, ChinDimple, Sporty and WaistNarrow
        /// have a single list with one name. NoseHumpSnub's pair puts NoseSnub before NoseHump,
        /// unlike the Max-then-Min order of the other pairs.
        /// </summary>
        public static readonly Dictionary<BlendShapesKind, List<string>[]> NamesByBlendShape = new()
        {
            { BlendShapesKind.BreastsBig, new[] { new List<string> { "BreastsMax", "BreastsMin" }, new List<string> { "BreastsBig" } } },
            { BlendShapesKind.Cap, new[] { new List<string> { "Cap" } } },
            { BlendShapesKind.CheekMajor, new[] { new List<string> { "CheekMax", "CheekMin" }, new List<string> { "CheekMajor" } } },
            { BlendShapesKind.ChinDimple, new[] { new List<string> { "ChinDimple" } } },
            { BlendShapesKind.ChinWide, new[] { new List<string> { "ChinMax", "ChinMin" }, new List<string> { "ChinWide" } } },
            { BlendShapesKind.HeadLong, new[] { new List<string> { "HeadLongMax", "HeadLongMin" }, new List<string> { "HeadLong" } } },
            { BlendShapesKind.JawWide, new[] { new List<string> { "JawMax", "JawMin" }, new List<string> { "JawWide" } } },
            { BlendShapesKind.NoseBridgeWide, new[] { new List<string> { "NoseBridgeMax", "NoseBridgeMin" }, new List<string> { "NoseBridgeWide" } } },
            { BlendShapesKind.NoseHumpSnub, new[] { new List<string> { "NoseSnub", "NoseHump" }, new List<string> { "NoseHumpSnub" } } },
            { BlendShapesKind.NoseLong, new[] { new List<string> { "NoseLongMax", "NoseLongMin" }, new List<string> { "NoseLong" } } },
            { BlendShapesKind.NoseWide, new[] { new List<string> { "NoseWideMax", "NoseWideMin" }, new List<string> { "NoseWide" } } },
            { BlendShapesKind.PelvisWide, new[] { new List<string> { "PelvisMax", "PelvisMin" }, new List<string> { "PelvisWide" } } },
            { BlendShapesKind.Plump, new[] { new List<string> { "PlumpMax", "PlumpMin" }, new List<string> { "Plump" } } },
            { BlendShapesKind.ShouldersWide, new[] { new List<string> { "ShouldersMax", "ShouldersMin" }, new List<string> { "ShouldersWide" } } },
            { BlendShapesKind.Sporty, new[] { new List<string> { "Sporty" } } },
            { BlendShapesKind.WaistNarrow, new[] { new List<string> { "WaistNarrow" } } }
        };

        /// <summary>
        /// Computed from BlendShapesKind when the class initializes, whereas the byte tables above
        /// are fixed at sixteen entries.
        /// </summary>
        public static readonly int NumBlendShapes = EnumUtil.GetCount<BlendShapesKind>();

        public static readonly int NumClothingKinds = EnumUtil.GetCount<ClothingKind>();
    }
}
