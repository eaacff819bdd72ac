/*
 * Condition that holds only when the linked trigger is active, its last record is flagged as a
 * user action, and _minDelay has passed since its last time. It re-evaluates on every process
 * callback rather than on state changes, so the time check can turn true while the trigger stays
 * active.
 */
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Components.Conditions;
using SelviVio.Runtime.Core.Systems.Triggering.Model.DataHolders;

namespace SelviVio.Runtime.Core.Systems.Triggering.Components
{
    public class TriggerUserActionCondition : BaseCondition
    {
        [SerializeField] private float _minDelay = 0.1f;
        [SerializeField, AutoSet] private TriggerHolder _holder;

        private TriggerData TriggerData => _holder._data;

        protected override void AddHandlersImpl()
        {
            TriggeringSystem.AddProcessHandler(TriggerData, UpdateStateImpl);
        }
        protected override void RemoveHandlersImpl()
        {
            TriggeringSystem.RemoveProcessHandler(TriggerData, UpdateStateImpl);
        }
        /// <summary>
        /// For example, with _minDelay 0.1 and LastTime 2.0, the condition holds from Time.time 2.1
        /// on.
        /// </summary>
        protected override bool IsConditionRespected() => TriggerData.LastState
                                                          && TriggerData.LastIsUserAction
                                                          && Time.time >= TriggerData.LastTime + _minDelay;
    }
}
