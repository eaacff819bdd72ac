/*
 * A condition that holds while the tracked location belongs to a configured LocationsGroup, either
 * listed directly or inside one of its inclusive ranges. It re-evaluates on every
 * OnTrackedLocationChanged event, through handlers the base class adds and removes.
 */
using SelviVio.Runtime.Core.Modules.Navigation.Model.Data;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Components.Conditions;
using PrinoNo.EnumLib.Runtime.Model.Interfaces;

namespace SelviVio.Runtime.Core.Modules.Navigation.Components
{
    public class TrackedLocationsGroupCondition : BaseCondition, IWithEnumAttributes
    {
        [SerializeField]
        private LocationsGroup _locationsGroup = new LocationsGroup();
        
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
            return _locationsGroup.Contains(NavigationModule.TrackedLocationId);
        }
    }
}
