using System;
using PrinoNo.CoreLib.Runtime.Data;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.EditorAvatars.Model.Data
{
    /// <summary>
    /// Serialized GUID reference that identifies an avatars assets object.
    /// </summary>
    [Serializable]
    public class AvatarsAssetsReference : GuidReference
    {
    }
}
