/*
 * Loader emulator that takes its assets straight from a serialized AvatarsAssetsObject. Leaving it
 * unassigned makes the base Awake skip both loading and the roles mask change.
 */
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data;
using UnityEngine;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.EditorAvatars.Components
{
    public class DirectAvatarsLoaderEmulator : BaseAvatarsLoaderEmulator
    {
        [SerializeField] private AvatarsAssetsObject _avatarsAssets;
        
        protected override AvatarsAssetsObject GetAvatarsAssets()
        {
            return _avatarsAssets;
        }
    }
}
