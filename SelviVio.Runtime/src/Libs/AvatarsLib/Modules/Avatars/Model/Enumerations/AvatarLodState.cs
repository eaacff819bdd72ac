/*
 * LOD states ordered 0 to 4 from Lod0 to Invisible, so numeric comparisons follow that order.
 */
namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Enumerations {

    public enum AvatarLodState {
        Lod0,
        Lod1,
        Lod2,
        Billboards,
        Invisible
    }
}
