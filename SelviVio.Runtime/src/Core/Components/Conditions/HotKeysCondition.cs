/*
 * Condition that holds when the local ShowHotKeys setting equals _showHotKeys, so a false
 * _showHotKeys makes it hold while hot keys are hidden. It is re-evaluated on every
 * ShowHotKeysChanged event.
 */
using SelviVio.Runtime.Core.Models.Local;
using PrinoNo.CoreLib.Runtime.Components.Conditions;
using UnityEngine;

namespace SelviVio.Runtime.Core.Components.Conditions
{
    public class HotKeysCondition : BaseCondition
    {
        [SerializeField] private bool _showHotKeys = true;

        protected override void AddHandlersImpl()
        {
            LocalModel.OnShowHotKeysChanged += UpdateStateImpl;
        }

        protected override void RemoveHandlersImpl()
        {
            LocalModel.OnShowHotKeysChanged -= UpdateStateImpl;
        }

        protected override bool IsConditionRespected()
        {
            return LocalModel.ShowHotKeys == _showHotKeys;
        }
    }
}
