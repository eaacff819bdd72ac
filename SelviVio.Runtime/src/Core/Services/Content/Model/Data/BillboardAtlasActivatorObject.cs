/*
 * When loaded as a content step, activates its billboard atlas in BillboardsModule and, while
 * _useForAvatars is on, registers the atlas id hash with AvatarsModule.
 */
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars;
using UnityEngine;
using PrinoNo.AddressablesLib.Runtime.Model.Data;
using PrinoNo.RenderingLib.Runtime.Modules.Billboards;
using PrinoNo.RenderingLib.Runtime.Modules.Billboards.Model.Data;

namespace SelviVio.Runtime.Core.Services.Content.Model.Data
{
    [CreateAssetMenu(fileName = "_BillboardAtlasActivator.asset", menuName = "selviVio/BillboardAtlasActivator")]
    public class BillboardAtlasActivatorObject : BaseContentObject
    {
        [SerializeField] private BillboardAtlasObject _atlasObject;
        /// <summary>
        /// On by default; when off, the atlas is still activated but is not registered for avatars.
        /// </summary>
        [SerializeField] private bool _useForAvatars = true;

        public override void HandleLoaded()
        {
            BillboardsModule.Activate(_atlasObject._data);
            
            if (_useForAvatars)
                AvatarsModule.RegisterBillboardAtlas
                (
                    _atlasObject._data._atlasIdHash
                );
        }
    }
}
