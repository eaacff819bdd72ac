/*
 * Avatar item for nails data; all of its behavior comes from BaseAvatarItem.
 */
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.EditorAvatars.Components.Items
{
    public class Nails : BaseAvatarItem<AvatarsAssetsData.NailsData>
    {
    }
}
