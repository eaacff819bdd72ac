/*
 * Shows the scoreboard of this component's activity as a list of pooled row items. OnEnable
 * rebuilds the view and then subscribes to ScoreboardModel, whose handler rebuilds only for data
 * with the same activity id; OnDisable unsubscribes. Each rebuild first returns every row to the
 * pool, then takes one row per entry up to the model's row limit, and hides the whole view when
 * there are none.
 */
using SelviVio.Runtime.Activities.Model.Utils;
using SelviVio.Runtime.Activities.Models.Scoreboard;
using SelviVio.Runtime.Activities.Models.Scoreboard.Data;
using System;
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;

namespace SelviVio.Runtime.Activities.Components.Items
{
    public class ScoreboardItem : BaseActivityComponent
    {
        [SerializeField]
        private GameObject _gameObjectView;
        [SerializeField]
        private Transform _transformItemsContainer;
        [SerializeField]
        private ScoreboardRowItem _rowPrefab;

        private readonly List<ScoreboardRowItem> _items = new();

        private void OnEnable()
        {
            UpdateView();
            AddHandlers();
        }

        private void OnDisable()
        {
            RemoveHandlers();
        }

        private void AddHandlers()
        {
            ScoreboardModel.AddHandler(ScoreboardHandler);
        }

        private void RemoveHandlers()
        {
            ScoreboardModel.RemoveHandler(ScoreboardHandler);
        }

        private void ScoreboardHandler(ScoreboardData data)
        {
            if (data.ActivityId == ActivityId)
            {
                UpdateView();
            }
        }

        private void UpdateView()
        {
            PoolPrefabs.ReleaseAndClear(_items, _rowPrefab, _transformItemsContainer);

            short maxDuration = ScoreboardModel.GetMinDuration(ActivityId);
            ScoreboardData scoreboardData = ScoreboardModel.GetScoreboard(ActivityId, true);
            // Elapsed time since the activity start, divided by the model's minimum duration and
            // clamped to 0..1, so 0 elapsed gives 0 and 90 elapsed of 60 gives 1; rows use it to
            // scale their bars.
            float durationFactor = Mathf.Clamp01(ActivityTimeUtil.GetTimeFromStart(ActivityId) / maxDuration);
            int numRowsToShow = ScoreboardModel.GetNumRowsToShow(ActivityId);

            List<ScoreboardRowData> rowsData = scoreboardData.Rows;

            // Shows the smaller of the available rows and the row limit, e.g. 3 rows with a limit
            // of 5 shows 3.
            int numRows = Mathf.Min(rowsData.Count, numRowsToShow);

            for (int i = 0; i < numRows; i++)
            {
                ScoreboardRowItem row = PoolPrefabs.Get(_rowPrefab, _transformItemsContainer, true);
                row.Set(i, rowsData, durationFactor, ActivityId);
                _items.Add(row);
            }

            _gameObjectView.SetActive(numRows > 0);
        }
    }
}
