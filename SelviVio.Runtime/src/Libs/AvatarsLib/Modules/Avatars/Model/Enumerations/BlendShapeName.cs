/*
 * Blend shape names, many in families of base, Max and Min, such as CheekMajor, CheekMax and
 * CheekMin. Values are ordinal by position, so inserting a member in the middle renumbers every
 * member after it, which breaks any value stored as an int.
 */
namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Enumerations {

    public enum BlendShapeName {
        BreastsBig,
        BreastsMax,
        BreastsMin,
        Cap,
        CheekMajor,
        CheekMax,
        CheekMin,
        ChinDimple,
        ChinMax,
        ChinMin,
        ChinWide,
        HeadLong,
        HeadLongMax,
        HeadLongMin,
        JawMax,
        JawMin,
        JawWide,
        NoseBridgeMax,
        NoseBridgeMin,
        NoseBridgeWide,
        NoseHump,
        NoseHumpSnub,
        NoseSnub,
        NoseLong,
        NoseLongMax,
        NoseLongMin,
        NoseWide,
        NoseWideMax,
        NoseWideMin,
        PelvisMax,
        PelvisMin,
        PelvisWide,
        Plump,
        PlumpMax,
        PlumpMin,
        ShouldersMax,
        ShouldersMin,
        ShouldersWide,
        Sporty,
        WaistNarrow,
    }
}
