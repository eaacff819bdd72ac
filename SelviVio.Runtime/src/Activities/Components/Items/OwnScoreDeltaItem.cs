/*
 * Shows how much the own visual score for this activity rose since the last own-score event, by
 * writing the gain to a text and activating a popup object; disabling hides the popup.
 */
using System.Globalization;
using SelviVio.Runtime.Activities.Models.Scoreboard;
using SelviVio.Runtime.Activities.Models.Scoreboard.Data;
using TMPro;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Components.Items
{
    public class OwnScoreDeltaItem : BaseActivityComponent
    {
        float _lastScore;

        [SerializeField]
        GameObject _gameObjectToActivate;

        [SerializeField]
        int _scoreIndex;

        [SerializeField]
        TMP_Text _textScoreDelta;

        void OnEnable()
        {
            // Reset on enable, so the first event after enabling shows the whole current score as
            // the gain.
            _lastScore = 0;
            ScoreboardModel.OnOwnScoresChanged += OwnScoresChangedHandler;
        }

        void OnDisable()
        {
            ScoreboardModel.OnOwnScoresChanged -= OwnScoresChangedHandler;
            _gameObjectToActivate.SetActive(false);
        }

        void OwnScoresChangedHandler(int activityId, ScoreboardRowData data)
        {
            float score = ScoreboardModel.GetOwnVisualScore(ActivityId, _scoreIndex);
            // Example: last 10 and now 25 gives "15". A drop still updates _lastScore, so the next
            // gain is measured from the lower value.
            float delta = score - _lastScore;
            // Only gains show the popup, with the amount gained.
            if (delta > 0f)
            {
                _textScoreDelta.text = delta.ToString(CultureInfo.InvariantCulture);
                _gameObjectToActivate.SetActive(true);
            }

            _lastScore = score;
        }
    }
}
