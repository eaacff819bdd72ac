/*
 * Shows the badge initials of the user whose turn it is in this component's activity. On enable it
 * reads the cached activity round. After that it takes the user id directly from RoundsService's
 * whose-turn event, filtered to this activity.
 */
using SelviVio.Runtime.Activities.Components;
using SelviVio.Runtime.Activities.Services.Rounds.Model.VO;
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.Core.Services.Loading.Components;
using TMPro;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Services.Rounds.Components.Visualizers
{
    public class WhoseTurnVisualizer : BaseActivityComponent
    {
        [SerializeField] private BaseLoadingHelper _loadingHelper;
        
        [SerializeField] private TMP_Text _textNameInitials;
        
        private void OnEnable()
        {
            RoundsService.OnWhoseTurn += WhoseTurnHandler;
            UpdateView();
        }

        private void OnDisable()
        {
            RoundsService.OnWhoseTurn -= WhoseTurnHandler;
        }

        private void WhoseTurnHandler(int activityId, int userId)
        {
            // This uses the id carried by the event. RoundsService stores the new round in its
            // cache before raising the event, so the id and the cache agree.
            if (activityId == ActivityId) UpdateView(userId);
        }
        
        private void UpdateView()
        {
            ActivityRound activityRound = RoundsService.GetActivityRound(ActivityId);
            
            UpdateView(activityRound.UserIdWhoseTurn);
        }

        private void UpdateView(int userId)
        {
            BadgeUtil.Set(userId, _textNameInitials, null, true, _loadingHelper);
        }
    }
}
