/*
 * Avatar item for head data that previews with the head's own blend shape values.
 */
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.EditorAvatars.Components.Items
{
    public class Head : BaseAvatarItem<AvatarsAssetsData.HeadData>
    {
        protected override byte[] BlendShapes => _data._blendShapes;
    }
}
