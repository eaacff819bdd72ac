/*
 * Two abstract condition bases share activity-state tracking. The non-generic one holds the target
 * _activityState, which defaults to Running, and forwards every OnActivityStateChanged event to
 * the inherited UpdateStateImpl, whatever activity id or states it carries. The generic subclass
 * answers the condition by asking ActivitiesModel for an activity of type T in that state.
 */
using SelviVio.Runtime.Core.Models.Activities;
using SelviVio.Runtime.Core.Models.Activities.Enumerations;
using SelviVio.Runtime.Core.Models.Activities.Interfaces;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Components.Conditions;

namespace SelviVio.Runtime.Activities.Components.Conditions
{
    public abstract class BaseActivityStateCondition : BaseCondition
    {
        [SerializeField]
        protected ActivityState _activityState = ActivityState.Running;

        protected override void AddHandlersImpl()
        {
            ActivitiesModel.OnActivityStateChanged += ActivityStateChangedHandler;
        }

        protected override void RemoveHandlersImpl()
        {
            ActivitiesModel.OnActivityStateChanged -= ActivityStateChangedHandler;
        }

        private void ActivityStateChangedHandler(int id, ActivityState oldState, ActivityState newState)
        {
            UpdateStateImpl();
        }
    }

    public abstract class BaseActivityStateCondition<T> : BaseActivityStateCondition where T : class, IActivity, new()
    {
        protected override bool IsConditionRespected()
        {
            // FindActivityId returns a nullable id, so the condition holds only when it finds one.
            return ActivitiesModel.FindActivityId<T>(_activityState).HasValue;
        }
    }
}
