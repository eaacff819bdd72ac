/*
 * Scene component that serializes an avatars assets object to save, a billboard atlas reference
 * and a Mode of either Art or TechLevelDesign. It has no behavior of its own.
 */
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data;
using UnityEngine;
using PrinoNo.RenderingLib.Runtime.Modules.Billboards.Model.Data;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.EditorAvatars.Components.Creators
{
    public class AvatarsAssetsObjectCreator : MonoBehaviour
    {
        [HideInInspector] public BillboardAtlasReference _billboardAtlas;
        
        [HideInInspector] public AvatarsAssetsObject _objectToSave;

        public Mode _mode;

        public enum Mode
        {
            Art,
            TechLevelDesign,
        }
    }
}
