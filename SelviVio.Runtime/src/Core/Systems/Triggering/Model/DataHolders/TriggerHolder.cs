/*
 * Registers its trigger data with TriggeringSystem while the component is enabled and unregisters
 * it when disabled. On each enable it first flags the zone for a value refresh.
 */
using SelviVio.Runtime.Libs.GeometryLib.Model.Utils;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Patterns.DataHolder;

namespace SelviVio.Runtime.Core.Systems.Triggering.Model.DataHolders
{
    public class TriggerHolder : DataHolder<TriggerData>
    {
        private void OnEnable()
        {
            ZoneUtil.MarkAsNeedUpdateValues(_data._zone);
            TriggeringSystem.RegisterTrigger(_data);
        }
        
        private void OnDisable()
        {
            TriggeringSystem.UnregisterTrigger(_data);
        }
    }
}
