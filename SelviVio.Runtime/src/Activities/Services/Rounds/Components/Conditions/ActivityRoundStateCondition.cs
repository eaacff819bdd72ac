/*
 * A condition that passes when the state flags of this component's activity round match the
 * configured flags. It is re-checked each time RoundsService reports a state change for that
 * activity.
 */
using SelviVio.Runtime.Activities.Components.Conditions;
using SelviVio.Runtime.Activities.Services.Rounds.Model.Enumerations;
using UnityEngine;
using SelviVio.Runtime.Activities.Services.Rounds.Model.VO;

namespace SelviVio.Runtime.Activities.Services.Rounds.Components.Conditions
{
    public class ActivityRoundStateCondition : BaseActivityCondition
    {
        [SerializeField] private RoundStates _states;
        [SerializeField] private bool _hasStates = true;

        protected override void AddHandlersImpl()
        {
            RoundsService.OnActivityRoundStates += ActivityRoundStatesHandler;
        }

        protected override void RemoveHandlersImpl()
        {
            RoundsService.OnActivityRoundStates -= ActivityRoundStatesHandler;
        }

        protected override bool IsConditionRespected()
        {
            ActivityRound round = RoundsService.GetActivityRound(ActivityId);
            
            // HasFlag is true only when every flag in _states is set, and always true when _states
            // is None. A false _hasStates inverts the test, so _states InProgress with _hasStates
            // false passes while the activity is not in progress.
            return _hasStates == round.States.HasFlag(_states);
        }
        
        private void ActivityRoundStatesHandler(int activityId)
        {
            // The event fires for every activity, so changes to other activities are ignored here.
            if (ActivityId == activityId) UpdateStateImpl();
        }
    }
}
