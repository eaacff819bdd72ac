/*
 * Billboard-creation helper whose preview uses its serialized avatar prefab. It also serializes a
 * billboard mesh creator reference and a main id string that defaults to empty.
 */
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.DataHolders;
using UnityEngine;
using PrinoNo.RenderingLib.Runtime.Modules.EditorBillboards.Components;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.EditorAvatars.Components
{
    public class BillboardCreatorHelper: BaseWithPreview
    {
        protected override AvatarHolder PreviewAvatar => _avatarPrefab;
        
        [SerializeField, HideInInspector] private AvatarHolder _avatarPrefab;
        
        [SerializeField, HideInInspector] private BillboardMeshCreator _billboardCreator;

        [SerializeField, HideInInspector] private string _mainId = string.Empty;
    }
}
