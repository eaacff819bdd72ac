/*
 * Condition that holds while the linked trigger's last recorded state equals the configured
 * _state. The inherited UpdateStateImpl is registered as a state handler for the holder's trigger
 * data, so the base class re-checks the condition whenever that state is reported.
 */
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Components.Conditions;
using SelviVio.Runtime.Core.Systems.Triggering.Model.DataHolders;

namespace SelviVio.Runtime.Core.Systems.Triggering.Components
{
    public class TriggerCondition : BaseCondition
    {
        [SerializeField] private bool _state = true;
        [SerializeField, AutoSet] private TriggerHolder _holder;

        private TriggerData TriggerData => _holder._data;

        protected override void AddHandlersImpl()
        {
            TriggeringSystem.AddStateHandler(TriggerData, UpdateStateImpl);
        }
        protected override void RemoveHandlersImpl()
        {
            TriggeringSystem.RemoveStateHandler(TriggerData, UpdateStateImpl);
        }
        /// <summary>
        /// With _state set to false, the condition holds while the trigger is off.
        /// </summary>
        protected override bool IsConditionRespected() => TriggerData.LastState == _state;
    }
}
