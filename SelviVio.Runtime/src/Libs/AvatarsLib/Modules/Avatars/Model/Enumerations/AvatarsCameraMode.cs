/*
 * Five camera modes; Default is 0, and so is default(AvatarsCameraMode).
 */
namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Enumerations {

    public enum AvatarsCameraMode {
        Default,
        Face,
        Head,
        Nails,
        Shoes
    }
}
