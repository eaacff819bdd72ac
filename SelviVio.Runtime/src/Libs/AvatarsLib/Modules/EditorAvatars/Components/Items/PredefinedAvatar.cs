/*
 * Avatar item whose preview applies its stored blend shapes only when _useBlendShapes is set, and
 * otherwise applies none.
 */
using System;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.EditorAvatars.Components.Items
{
    public class PredefinedAvatar : BaseAvatarItem<AvatarsAssetsData.PredefinedAvatarData>
    {
        protected override byte[] BlendShapes => _data._useBlendShapes ? _data._blendShapes : Array.Empty<byte>();
    }
}
