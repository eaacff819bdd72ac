/*
 * Shows one team's saved flipchart result after a delay. On enable it hides the visualizer and
 * waits _delay seconds (5 by default) before requesting results for the configured role. The
 * callback shows the result only when the data has placed cards and its start id is non-zero and
 * matches the current start of the parent FlipchartActivity. Card templates are collected from the
 * activity's left container and then its right one, the same left-then-right order the editing
 * popup uses to number cards, so the saved indexes pick the right templates. Disabling hides the
 * visualizer again.
 */
using System.Collections.Generic;
using SelviVio.Runtime.Activities.Modules.Flipchart.Entities;
using SelviVio.Runtime.Activities.Modules.Flipchart.Model;
using SelviVio.Runtime.Activities.Modules.Flipchart.Model.Data;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.EnumAttributes;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.EnumLib.Runtime.Model;
using PrinoNo.EnumLib.Runtime.Model.Interfaces;

namespace SelviVio.Runtime.Activities.Modules.Flipchart.Components
{
    public class FlipchartResultActivator : MonoBehaviour, IWithEnumAttributes
    {
        [PlayerRoleEnum]
        [SerializeField] private int _playerRoleId = default;
        [SerializeField] private FlipchartResultsVisualizer _resultsVisualizer = default;
        [SerializeField] private float _delay = 5f;

        private void OnEnable()
        {
            _resultsVisualizer.gameObject.SetActive(false);
            CoroutinesUtil.CallAfter(_delay, this, () =>
            {
                FlipchartModel.GetResults(_playerRoleId, OnCompleted);
            });
        }

        private void OnCompleted(FlipchartResultsData data)
        {
            var teamName = EnumModel.GetEnumName<PlayerRoleEnumAttribute>(_playerRoleId);
            List<FlipchartCard> initialCards = new List<FlipchartCard>();
            
            var activity = GetComponentInParent<FlipchartActivity>();
            var activityId = activity.GetActivityId();
            var backgrounds = activity.GetSpritesBackgrounds();
            var question = activity.GetQuestion();

            // No data, or no placed cards, leaves the visualizer hidden.
            if (data == null || data.IndexesOfUserCards.Count == 0)
                return;
            

            // A start id of 0 is rejected before the comparison with the current start.
            if (data.ActivityStartId == 0L)
                return;

            if (data.ActivityStartId != FlipchartActivity.GetActivityStartId(activityId))
                return;

            initialCards.AddRange(activity.GetLeftCards().GetComponentsInChildren<FlipchartCard>());
            initialCards.AddRange(activity.GetRightCards().GetComponentsInChildren<FlipchartCard>());

            _resultsVisualizer.gameObject.SetActive(true);
            _resultsVisualizer.Initialize(initialCards, backgrounds, teamName, question, data);
        }

        private void OnDisable()
        {
            _resultsVisualizer.gameObject.SetActive(false);
        }
    }
}
