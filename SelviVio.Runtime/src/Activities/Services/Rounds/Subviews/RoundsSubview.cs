/*
 * Connects four buttons to RoundsService for the activity given by _activityIdProvider. Booking in
 * and cancelling set the local user's state through ApplyState, and the two vote buttons cast
 * votes through ApplyVote. Listeners are attached on enable and detached on disable, so
 * re-enabling the view does not register them twice.
 */
using SelviVio.Runtime.Activities.Components.Providers;
using SelviVio.Runtime.Activities.Services.Rounds.Model.Enumerations;
using SelviVio.Runtime.Core.Subviews;
using UnityEngine;
using UnityEngine.UI;


namespace SelviVio.Runtime.Activities.Services.Rounds.Subviews
{
    public class RoundsSubview : BaseSubview
    {
        [SerializeField] private ActivityIdProvider _activityIdProvider;

        [SerializeField] private Button _buttonBookIn;
        [SerializeField] private Button _buttonCancel;
        [SerializeField] private Button _buttonVoteNext;
        [SerializeField] private Button _buttonVoteWinner;
        
        private void OnEnable() => AddHandlers();
        private void OnDisable() => RemoveHandlers();

        private void AddHandlers()
        {
            _buttonBookIn.onClick.AddListener(BookInHandler);
            _buttonCancel.onClick.AddListener(CancelHandler);
            _buttonVoteNext.onClick.AddListener(VoteNextHandler);
            _buttonVoteWinner.onClick.AddListener(VoteWinnerHandler);
        }

        private void RemoveHandlers()
        {
            _buttonBookIn.onClick.RemoveListener(BookInHandler);
            _buttonCancel.onClick.RemoveListener(CancelHandler);
            _buttonVoteNext.onClick.RemoveListener(VoteNextHandler);
            _buttonVoteWinner.onClick.RemoveListener(VoteWinnerHandler);
        }

        /// <summary>
        /// Books into the next round, because ApplyState stores the activity round plus one for
        /// InPreparing.
        /// </summary>
        private void BookInHandler() => RoundsService.ApplyState(_activityIdProvider.ActivityId, RoundStates.InPreparing);

        /// <summary>
        /// None clears the state bits, but ApplyState keeps any vote flags the user already has.
        /// </summary>
        private void CancelHandler() => RoundsService.ApplyState(_activityIdProvider.ActivityId, RoundStates.None);

        private void VoteNextHandler() => RoundsService.ApplyVote(_activityIdProvider.ActivityId, RoundStates.VoteNextTurn);

        private void VoteWinnerHandler() => RoundsService.ApplyVote(_activityIdProvider.ActivityId, RoundStates.VoteWinnerAccept);
    }
}
