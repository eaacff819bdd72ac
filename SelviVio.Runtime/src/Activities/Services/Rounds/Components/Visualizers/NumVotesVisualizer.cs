/*
 * Shows how many votes of one configured kind this activity has, as "count/minimum". It refreshes
 * on enable and each time RoundsService finishes recounting this activity's votes.
 */
using SelviVio.Runtime.Activities.Components;
using SelviVio.Runtime.Activities.Services.Rounds.Model.VO;
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.Core.Services.Loading.Components;
using UnityEngine;

using TMPro;
using SelviVio.Runtime.Activities.Services.Rounds.Model.Enumerations;


namespace SelviVio.Runtime.Activities.Services.Rounds.Components.Visualizers
{
    public class NumVotesVisualizer : BaseActivityComponent
    {
        [SerializeField] private TMP_Text _textNum;
        [SerializeField] private RoundStates _voteState;
        
        private void OnEnable()
        {
            RoundsService.OnVotesRecalculated += VotesRecalculatedHandler;
            UpdateView();
        }

        private void OnDisable()
        {
            RoundsService.OnVotesRecalculated -= VotesRecalculatedHandler;
        }

        private void VotesRecalculatedHandler(int activityId)
        {
            if (activityId == ActivityId) UpdateView();
        }

        private void UpdateView()
        {
            // With two counted votes this shows "2/2", because MinVotes is 2. The count is the
            // figure stored by the last recount, not a fresh tally.
            _textNum.text = $"{RoundsService.GetVotesNum(ActivityId, _voteState)}/{RoundsService.MinVotes}";
        }
    }
}
