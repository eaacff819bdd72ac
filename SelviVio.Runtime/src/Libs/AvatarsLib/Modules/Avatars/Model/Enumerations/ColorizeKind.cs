/*
 * Colorization targets; None is 0 and is the default value.
 */
namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Enumerations {

    public enum ColorizeKind {
        None,
        Custom0,
        Custom1,
        Custom2,
        Eyes,
        Nails,
        Skin
    }
}
