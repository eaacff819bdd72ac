/*
 * A condition that holds while the navigation module's tracked location id equals the configured
 * location id. It re-evaluates whenever OnTrackedLocationChanged fires, through handlers the base
 * class adds and removes.
 */
using SelviVio.Runtime.Core.Modules.Navigation.Model.EnumAttributes;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Components.Conditions;
using PrinoNo.EnumLib.Runtime.Model.Interfaces;

namespace SelviVio.Runtime.Core.Modules.Navigation.Components
{
    public class TrackedLocationCondition : BaseCondition, IWithEnumAttributes
    {
        [LocationEnum]
        [SerializeField]
        private int _locationId;
        
        protected override void AddHandlersImpl()
        {
            NavigationModule.OnTrackedLocationChanged += UpdateStateImpl;
        }

        protected override void RemoveHandlersImpl()
        {
            NavigationModule.OnTrackedLocationChanged -= UpdateStateImpl;
        }

        protected override bool IsConditionRespected()
        {
            return NavigationModule.TrackedLocationId == _locationId;
        }
    }
}
