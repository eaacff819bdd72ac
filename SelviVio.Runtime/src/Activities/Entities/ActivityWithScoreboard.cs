/*
 * Adds a shared scoreboard to an activity that has settings. On Awake the activity registers with
 * ScoreboardModel so the model can read its scoreboard settings. While the activity runs, it
 * listens to ScoreboardModel.OnOwnScoresChanged and folds the player's own row into the board for
 * this activity. The row is updated in place or inserted, then the board is sorted, cut to
 * NumRowsToSave and sent to the server through CommunicationSystem. The activity also requests
 * ScoreboardData from the server along with the base requests, and fills the finish message with
 * the mode chosen in _finishMessageMode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.Activities.Models.Scoreboard;
using SelviVio.Runtime.Activities.Models.Scoreboard.Data;
using SelviVio.Runtime.Core.Models.Activities.Data;
using SelviVio.Runtime.Core.Models.Activities.Interfaces;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Systems.Communication;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Entities
{
    public abstract class ActivityWithScoreboard<T> : ActivityWithSettings<T>, IActivityWithScoreboard
        where T : BaseScoreboardSettings, new()
    {
        /// <summary>
        /// Chooses what goes into the finish message: the base arguments, the player's own visual
        /// score, or a comma-separated list of winners.
        /// </summary>
        private enum FinishMessageMode
        {
            Default,
            Score,
            Winners
        }

        /// <summary>
        /// Serialized so each activity can pick its mode in the Unity inspector; without an edit it
        /// shows the player's own score.
        /// </summary>
        [SerializeField]
        private FinishMessageMode _finishMessageMode = FinishMessageMode.Score;

        /// <summary>
        /// Keeps the static event subscription to at most one, and lets removal run only after a
        /// subscription was made.
        /// </summary>
        private bool _ownScoreHandlerAdded;

        BaseScoreboardSettings IActivityWithScoreboard.ScoreboardSettings => Settings;
        
        /// <summary>
        /// Extends the base list { 0, 1 } with 2, the same id passed when ScoreboardData is
        /// requested from the server.
        /// </summary>
        protected override List<int> ActivityServerDataIds { get; } = new() { 0, 1, 2 };

        protected override object[] FinishForFormat => GetFinishForFormat();

        protected override void Awake()
        {
            base.Awake();
            // Runs after base.Awake, so the activity is already registered in ActivitiesModel when
            // ScoreboardModel starts resolving its settings through ScoreboardSettings.
            ScoreboardModel.RegisterActivity(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            ScoreboardModel.UnregisterActivity(_activityId);
        }
        
        #region Private methods

        protected override void StartActivityRunning()
        {
            base.StartActivityRunning();
            AddOwnScoreHandlerIfNotYet();
        }

        protected override void FinishActivityRunning()
        {
            base.FinishActivityRunning();
            RemoveOwnScoreHandlerIfNeed();
        }

        protected override void RequestActivityDataFromServer()
        { 
            base.RequestActivityDataFromServer(); 
            // Keeps requesting this activity's ScoreboardData, with id 2 and 5f as arguments, next
            // to the base settings request.
            CommunicationSystem.RequestActivityUntilSuccess<ScoreboardData>(_activityId, 2, 5f);
        }

        private static void SortByScore(List<ScoreboardRowData> rows)
        {
            // The comparison sorts totals in descending order, so index 0 holds the highest total;
            // GetWinners and ScoreboardModel.IsOwnWinner depend on this order.
            rows.Sort(ScoreboardRowData.Comparison);
        }

        /// <summary>
        /// Finds a row with the same OwnerId and overwrites its Scores. It returns true even if the
        /// values did not change, so the caller still re-sorts and resends the board.
        /// </summary>
        private static bool UpdateInScoreboardIfNeed(List<ScoreboardRowData> rows, ScoreboardRowData ownScore)
        {
            var inScoreboard = rows.Find(r => r.OwnerId == ownScore.OwnerId);
            if (inScoreboard != null)
            {
                inScoreboard.Scores = ownScore.Scores;
                return true;
            }
            return false;
        }

        private void AddOwnScoreHandlerIfNotYet()
        {
            if (!_ownScoreHandlerAdded)
            {
                ScoreboardModel.OnOwnScoresChanged += OwnScoresChangedHandler;
                _ownScoreHandlerAdded = true;
            }
        }

        /// <summary>
        /// A row is added when the board has free space or when any existing total is lower.
        /// Example: NumRowsToSave 3, totals 9, 7, 5 and an own total of 6 gives an add, a sort to
        /// 9, 7, 6, 5 and a trim to 9, 7, 6. An own total of 4 is not added.
        /// </summary>
        private bool AddToScoreboardIfNeed(List<ScoreboardRowData> rows, ScoreboardRowData scores)
        {
            var ownTotalScore = scores.TotalScore;
            if (rows.Exists(r => r.TotalScore < ownTotalScore) || rows.Count < Settings.NumRowsToSave)
            {
                rows.Add(scores);
                return true;
            }
            return false;
        }

        private object[] GetFinishForFormat()
        {
            return _finishMessageMode switch
            {
                FinishMessageMode.Default => base.FinishForFormat,
                FinishMessageMode.Score => new object[] { ScoreboardModel.GetOwnVisualScore(_activityId) },
                FinishMessageMode.Winners => new object[] { GetWinners() },
                _ => Array.Empty<object>()
            };
        }

        /// <summary>
        /// Admins see each winner's email in parentheses. Reading with resetIfNeed false means
        /// building the message never clears the board. An empty board gives an empty string.
        /// </summary>
        private string GetWinners()
        {
            var isAdmin = UsersModel.HasCurrentAdminRole;
            var scoreboard = ScoreboardModel.GetScoreboard(_activityId, false);
            var numTopRows = Mathf.Min(Settings.NumWinners, scoreboard.Rows.Count);
            var winners = Enumerable.Range(0, numTopRows)
                                    .Select(i => scoreboard.Rows[i])
                                    .Select(r => isAdmin ? $"{r.OwnerName} ({r.OwnerEmail})" : r.OwnerName);
            return string.Join(", ", winners);
        }

        private void ModifyScoreboardIfNeed(ScoreboardRowData scores)
        {
            var scoreboard = ScoreboardModel.GetScoreboard(_activityId);
            var rows = scoreboard.Rows;
            // The || short-circuits, so an insert is tried only when the owner has no row yet.
            // This keeps one row per OwnerId.
            if (UpdateInScoreboardIfNeed(rows, scores) || AddToScoreboardIfNeed(rows, scores))
            {
                SortByScore(rows);
                // The trim runs after the sort, so the rows dropped are always the lowest totals.
                TruncateIfNeed(rows);
                CommunicationSystem.SendServerActivity(scoreboard);
            }
        }

        private void OwnScoresChangedHandler(int activityId, ScoreboardRowData scores)
        {
            // The event is static and shared by every scoreboard activity, so rows for other
            // activities are ignored. A total of zero or less never creates or changes a row.
            if (_activityId == activityId && scores.TotalScore > 0)
            {
                ModifyScoreboardIfNeed(scores);
            }
        }

        private void RemoveOwnScoreHandlerIfNeed()
        {
            if (_ownScoreHandlerAdded)
            {
                ScoreboardModel.OnOwnScoresChanged -= OwnScoresChangedHandler;
                _ownScoreHandlerAdded = false;
            }
        }

        private void TruncateIfNeed(List<ScoreboardRowData> rows)
        {
            if (rows.Count > Settings.NumRowsToSave)
            {
                rows.RemoveRange(Settings.NumRowsToSave, rows.Count - Settings.NumRowsToSave);
            }
        }

        #endregion
    }
}
