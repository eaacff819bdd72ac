/*
 * Holds when at least one listed trigger is in the wanted state. With _state true, that means any
 * holder whose trigger is currently active; with _state false, any whose trigger is not.
 * UpdateStateImpl is registered as a state handler for each holder's trigger data.
 */
using SelviVio.Runtime.Core.Systems.Triggering.Model.DataHolders;
using System;
using System.Linq;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Components.Conditions;

namespace SelviVio.Runtime.Core.Systems.Triggering.Components
{
    public class AnyTriggerCondition : BaseCondition
    {
        /// <summary>
        /// Kept as static delegates, so IsConditionRespected passes an existing delegate to Any
        /// instead of building a new lambda on each evaluation.
        /// </summary>
        private static readonly Func<TriggerHolder, bool> FuncStateTrue = h => h._data.LastState;
        private static readonly Func<TriggerHolder, bool> FuncStateFalse = h => !h._data.LastState;
        
        [SerializeField]
        private TriggerHolder[] _holders = Array.Empty<TriggerHolder>();
        [SerializeField]
        private bool _state = true;

        protected override void AddHandlersImpl()
        {
            foreach (TriggerHolder holder in _holders)
            {
                Systems.Triggering.TriggeringSystem.AddStateHandler(holder._data, UpdateStateImpl);
            }
        }

        protected override void RemoveHandlersImpl()
        {
            foreach (TriggerHolder holder in _holders)
            {
                Systems.Triggering.TriggeringSystem.RemoveStateHandler(holder._data, UpdateStateImpl);
            }
        }

        /// <summary>
        /// An empty _holders array makes Any return false, whatever _state is.
        /// </summary>
        protected override bool IsConditionRespected() => _holders.Any(_state ? FuncStateTrue : FuncStateFalse);
    }
}
