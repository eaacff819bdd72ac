/*
 * Fills one scoreboard row from the full row list so it can compare against the first row, which
 * it treats as the best. Set marks the own row and winner rows, where a winner's index is below
 * the model's winner count. It then sets the name through the localizer and passes score columns
 * to SetScores.
 */
using SelviVio.Runtime.Activities.Models.Scoreboard;
using SelviVio.Runtime.Activities.Models.Scoreboard.Data;
using SelviVio.Runtime.Core.Models.Activities.Enumerations;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using System;
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;

namespace SelviVio.Runtime.Activities.Components.Items
{
    public class ScoreboardRowItem : MonoBehaviour
    {
        [SerializeField]
        private GameObject _gameObjectIsOwn;
        [SerializeField]
        private GameObject _gameObjectIsWinner;
        [SerializeField]
        private BaseTextLocalizer _textName;
        [SerializeField]
        private Scrollbar[] _scrollbarsScores = Array.Empty<Scrollbar>();
        [SerializeField]
        private TMP_Text[] _textsScores = Array.Empty<TMP_Text>();

        public void Set(int index, List<ScoreboardRowData> rows, float durationFactor, int activityId)
        {
            ScoreboardRowData scoreboardRowData = rows[index];

            bool isMyRow = ScoreboardModel.IsOwnScores(activityId, scoreboardRowData);
            bool isWinner = index < ScoreboardModel.GetNumWinners(activityId);

            _textName.ChangeId(scoreboardRowData.OwnerName);
            _gameObjectIsOwn.SetActive(isMyRow);
            _gameObjectIsWinner.SetActive(isWinner);
            SetScores(rows[0], scoreboardRowData.Scores, durationFactor, activityId);
        }

        private void SetScores(ScoreboardRowData best, IReadOnlyList<float> scores, float durationFactor, int activityId)
        {
            // Writes only as many columns as both the scores and the text fields allow; a column
            // beyond _scrollbarsScores still gets its text but no bar.
            int numScores = Mathf.Min(scores.Count, _textsScores.Length);

            for (int i = 0; i < numScores; i++)
            {
                float score = scores[i];
                float visualScore = ScoreboardModel.ConvertToVisualScore(activityId, score, i);
                ScoreKind scoreKind = ScoreboardModel.GetScoreKind(activityId, i);

                TMP_Text textScore = _textsScores[i];
                // Time scores go through GetTimeMmSs; others use the invariant culture so the
                // decimal separator does not follow the device locale.
                textScore.text = scoreKind == ScoreKind.Time ? visualScore.GetTimeMmSs() : visualScore.ToString(CultureInfo.InvariantCulture);

                if (i < _scrollbarsScores.Length)
                {
                    Scrollbar scoreScrollbar = _scrollbarsScores[i];
                    // Only RelativeToBest gets a bar: durationFactor times this score over the
                    // first row's score, e.g. 0.5 with 40 against 80 gives 0.25.
                    scoreScrollbar.size = scoreKind == ScoreKind.RelativeToBest ? durationFactor * (score / best.Scores[i]) : 0.0f;
                }
            }
        }
    }
}
