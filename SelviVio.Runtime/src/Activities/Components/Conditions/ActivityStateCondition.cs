/*
 * Checks one activity, picked by _activityId, against the inherited _activityState, and lets
 * _isInState invert the result; the base class handles subscribing to state changes.
 */
using SelviVio.Runtime.Core.Models.Activities;
using SelviVio.Runtime.Core.Models.Activities.EnumAttributes;
using UnityEngine;
using PrinoNo.EnumLib.Runtime.Model.Interfaces;

namespace SelviVio.Runtime.Activities.Components.Conditions
{
    public class ActivityStateCondition : BaseActivityStateCondition, IWithEnumAttributes
    {
        [SerializeField]
        private bool _isInState = true;
        [SerializeField]
        [ActivityEnum]
        private int _activityId;

        protected override bool IsConditionRespected()
        {
            bool currentState = ActivitiesModel.GetActivityState(_activityId) == _activityState;
            // With _isInState false the condition holds for any other state, e.g. target Running
            // and actual Waking gives true.
            return _isInState == currentState;
        }
    }
}
