/*
 * Registers its zone with CullingModule on enable and unregisters it on disable, so the zone
 * follows the component's enabled state.
 */
using PrinoNo.CoreLib.Runtime.Patterns.DataHolder;

namespace PrinoNo.RenderingLib.Runtime.Modules.Culling.Model.DataHolders
{
    public class CullingZoneHolder : DataHolder<CullingZoneData>
    {
        private void OnEnable()
        {
            CullingModule.RegisterZone(_data);
        }

        private void OnDisable()
        {
            CullingModule.UnregisterZone(_data);
        }
    }
}
