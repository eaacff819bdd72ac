/*
 * At Awake, asks the subclass for an avatars assets object. Only when one is returned does it mark
 * that object loaded and then apply the serialized player roles mask through AvatarsModule.
 */
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data;
using UnityEngine;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.EditorAvatars.Components
{
    public abstract class BaseAvatarsLoaderEmulator : MonoBehaviour
    {
        [SerializeField] private long _playerRolesMask;
        
        private void Awake()
        {
            var assets = GetAvatarsAssets();

            if (assets != null)
            {
                assets.HandleLoaded();
                
                AvatarsModule.ChangePlayerRolesMask(_playerRolesMask);
            }
        }

        protected abstract AvatarsAssetsObject GetAvatarsAssets();
    }
}
