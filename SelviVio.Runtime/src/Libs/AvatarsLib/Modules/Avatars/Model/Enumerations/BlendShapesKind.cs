/*
 * Sixteen shape kinds whose names all occur in BlendShapeName with different ordinals, such as Cap
 * 1 here and 3 there, so they convert by name, not by cast.
 */
namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Enumerations {

    public enum BlendShapesKind {
        BreastsBig,
        Cap,
        CheekMajor,
        ChinDimple,
        ChinWide,
        HeadLong,
        JawWide,
        NoseBridgeWide,
        NoseHumpSnub,
        NoseLong,
        NoseWide,
        PelvisWide,
        Plump,
        ShouldersWide,
        Sporty,
        WaistNarrow,
    }
}
