/*
 * Loader emulator that holds an avatars assets reference. Its lookup returns null, so the base
 * Awake neither marks assets loaded nor changes the player roles mask.
 */
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.EditorAvatars.Model.Data;
using UnityEngine;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.EditorAvatars.Components
{
    public class ReferenceAvatarsLoaderEmulator : BaseAvatarsLoaderEmulator
    {
        [SerializeField] private AvatarsAssetsReference _reference;
        
        protected override AvatarsAssetsObject GetAvatarsAssets()
        {
            return null;
        }
    }
}
