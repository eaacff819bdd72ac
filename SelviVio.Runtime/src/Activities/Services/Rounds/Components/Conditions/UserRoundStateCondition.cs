/*
 * A condition that passes when the round state flags of this component's user match the configured
 * flags. It is re-checked when RoundsService reports a state change for that user.
 */
using SelviVio.Runtime.Activities.Services.Rounds.Model.Enumerations;
using SelviVio.Runtime.Activities.Services.Rounds.Model.VO;
using SelviVio.Runtime.Core.Components.Conditions;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Services.Rounds.Components.Conditions
{
    public class UserRoundStateCondition : BaseUserCondition
    {
        [SerializeField] private RoundStates _states;
        [SerializeField] private bool _hasStates = true;
        
        protected override void AddHandlersImpl()
        {
            RoundsService.OnUserRoundStates += UserRoundStatesHandler;
        }

        protected override void RemoveHandlersImpl()
        {
            RoundsService.OnUserRoundStates -= UserRoundStatesHandler;
        }

        protected override bool IsConditionRespected()
        {
            UserRound round = RoundsService.GetUserRound(UserId);
            
            // The flags come from the cached UserRound. With _hasStates false the result is
            // inverted, so the check passes while the user lacks the flags.
            return _hasStates == round.States.HasFlag(_states);
        }
        
        private void UserRoundStatesHandler(int userId)
        {
            if (userId == UserId) UpdateStateImpl();
        }
    }
}
