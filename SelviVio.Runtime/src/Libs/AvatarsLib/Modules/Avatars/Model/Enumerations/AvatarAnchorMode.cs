/*
 * Four avatar anchor modes; Skinned is the default (0).
 */
namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Enumerations {

    public enum AvatarAnchorMode {
        Skinned,
        HeadAnchored,
        HandAnchored,
        Root,
    }
}
