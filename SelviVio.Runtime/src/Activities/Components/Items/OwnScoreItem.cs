/*
 * Keeps a text showing the own visual score at one index for the component's activity, refreshed
 * when own scores or scoreboard data for that same activity change.
 */
using System.Globalization;
using SelviVio.Runtime.Activities.Models.Scoreboard;
using SelviVio.Runtime.Activities.Models.Scoreboard.Data;
using TMPro;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Components.Items
{
    public class OwnScoreItem : BaseActivityComponent
    {
        [SerializeField]
        int _scoreIndex;

        [SerializeField]
        TMP_Text _textScore;

        void OnEnable()
        {
            // Drawn once on enable so the text is current before any event arrives.
            UpdateView();
            ScoreboardModel.OnOwnScoresChanged += OwnScoresChangedHandler;
            ScoreboardModel.AddHandler(ScoreboardHandler);
        }

        void OnDisable()
        {
            ScoreboardModel.OnOwnScoresChanged -= OwnScoresChangedHandler;
            ScoreboardModel.RemoveHandler(ScoreboardHandler);
        }

        void OwnScoresChangedHandler(int activityId, ScoreboardRowData data)
        {
            if (ActivityId == activityId)
                UpdateView();
        }

        void ScoreboardHandler(ScoreboardData data)
        {
            if (data.ActivityId == ActivityId)
                UpdateView();
        }

        void UpdateView()
        {
            float score = ScoreboardModel.GetOwnVisualScore(ActivityId, _scoreIndex);
            // Invariant culture keeps a dot as the decimal separator whatever the device locale.
            _textScore.text = score.ToString(CultureInfo.InvariantCulture);
        }
    }
}
