/*
 * Static scoreboard state shared by all scoreboard activities. It keeps a registry of activities
 * by id, used to reach their scoreboard settings, and a cache of the player's own row per
 * activity. Callers change scores in visual units: values are multiplied by a per-index
 * Visual2Score factor when stored and divided when read. Each change raises OnOwnScoresChanged,
 * which ActivityWithScoreboard uses to update and send the board. Reading the board while the
 * activity runs clears it once per new run if the settings ask for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using SelviVio.Runtime.Activities.Model.Utils;
using SelviVio.Runtime.Activities.Models.Scoreboard.Data;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Activities;
using SelviVio.Runtime.Core.Models.Activities.Data;
using SelviVio.Runtime.Core.Models.Activities.Enumerations;
using SelviVio.Runtime.Core.Models.Activities.Interfaces;
using SelviVio.Runtime.Core.Models.Shared;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.EnumAttributes;
using SelviVio.Runtime.Core.Models.Users.Interfaces;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.EnumLib.Runtime.Model;

namespace SelviVio.Runtime.Activities.Models.Scoreboard
{
    public static class ScoreboardModel
    {
        private static readonly Dictionary<int, IActivityWithScoreboard> ActivityById = new();
        private static readonly Dictionary<int, ScoreboardRowData> OwnScoresByActivityId = new();

        /// <summary>
        /// Receives the cached own row itself, not a copy; its Scores array has already been
        /// changed.
        /// </summary>
        public static event Action<int, ScoreboardRowData> OnOwnScoresChanged = (_, _) => { };

        public static void AddHandler(Action<ScoreboardData> handler)
        {
            ActivitiesModel.DataEvents.AddHandler(handler);
        }

        public static void AddVisualScore(int activityId,
                                          int visualScoreToAdd = 1,
                                          int scoreIndex = 0)
        {
            // Example: a factor of 10, a stored 30 and an addition of 1 give a visual 3 + 1 = 4,
            // stored as 40.
            var score = GetOwnVisualScore(activityId, scoreIndex) + visualScoreToAdd;
            SetVisualScore(activityId, score, scoreIndex);
        }

        /// <summary>
        /// The visual value is the stored value divided by the factor: a stored 30 with a factor of
        /// 10 reads as 3.
        /// </summary>
        public static float ConvertToVisualScore(int activityId, float score, int scoreIndex = 0) =>
            score / GetVisual2Score(activityId, scoreIndex);

        /// <summary>
        /// Fallbacks apply for unregistered activities: min duration short.MaxValue, 0 rows to
        /// show, 1 winner, and further down 1 score.
        /// </summary>
        public static short GetMinDuration(int activityId) =>
            GetSettingsOrNull(activityId)?.MinDuration ?? short.MaxValue;

        public static int GetNumRowsToShow(int activityId) => GetSettingsOrNull(activityId)?.NumRows ?? 0;

        public static int GetNumWinners(int activityId) => GetSettingsOrNull(activityId)?.NumWinners ?? 1;

        public static float GetOwnVisualScore(int activityId, int scoreIndex = 0)
        {
            // scoreIndex must be below the settings' NumScores, since the Scores array is created
            // with exactly that length.
            var score = GetOrInitOwnScores(activityId).Scores[scoreIndex];
            return ConvertToVisualScore(activityId, score, scoreIndex);
        }

        public static ScoreboardData GetScoreboard(int activityId, bool resetIfNeed = true)
        {
            // Both reading and writing own scores go through here. While the activity runs, a new
            // run can empty the board and drop the cached own row.
            var scoreboard = ActivitiesModel.GetOrInitServer<ScoreboardData>(activityId, DataIds.ActivityScoreboard);
            if (resetIfNeed)
            {
                ResetScoreboardIfNeed(scoreboard, activityId);
            }

            return scoreboard;
        }

        public static ScoreKind GetScoreKind(int activityId, int scoreIndex = 0) =>
            GetSettingsOrNull(activityId)?.GetScoreKind(scoreIndex) ?? ScoreKind.Default;

        public static bool IsOwnScores(int activityId, ScoreboardRowData row) => row.OwnerId == GetOwnId(activityId);

        /// <summary>
        /// Looks only at the first NumWinners rows, so it depends on the board being sorted highest
        /// first. It reads without reset.
        /// </summary>
        public static bool IsOwnWinner(int activityId)
        {
            var numWinners = GetNumWinners(activityId);
            var rows = GetScoreboard(activityId, false).Rows;
            var numTopRows = Math.Min(numWinners, rows.Count);
            for (var i = 0; i < numTopRows; i++)
            {
                if (IsOwnScores(activityId, rows[i]))
                {
                    return true;
                }
            }

            return false;
        }

        public static void RegisterActivity(IActivityWithScoreboard activity)
        {
            ActivityById[activity.GetActivityId()] = activity;
        }

        public static void RemoveHandler(Action<ScoreboardData> handler)
        {
            ActivitiesModel.DataEvents.RemoveHandler(handler);
        }

        public static void SetVisualScore(int activityId, float visualScore, int scoreIndex = 0)
        {
            var ownScores = GetOrInitOwnScores(activityId);
            // Stored in place, so when the cache holds the board's own row object, the board
            // changes immediately too.
            ownScores.Scores[scoreIndex] = visualScore * GetVisual2Score(activityId, scoreIndex);
            OnOwnScoresChanged(activityId, ownScores);
        }

        public static void UnregisterActivity(int activityId)
        {
            ActivityById.Remove(activityId);
        }

        [CanBeNull]
        private static BaseScoreboardSettings GetSettingsOrNull(int activityId) =>
            CollectionsUtil.GetOrNull<int, IActivityWithScoreboard>(activityId, ActivityById)?.ScoreboardSettings;

        private static int GetNumScores(int activityId) => GetSettingsOrNull(activityId)?.NumScores ?? 1;

        /// <summary>
        /// Order matters: a possible reset comes first, then the cache is replaced by the owner's
        /// board row if one exists. A new row with zero scores is made only when neither is
        /// present.
        /// </summary>
        private static ScoreboardRowData GetOrInitOwnScores(int activityId)
        {
            var scoreboard = GetScoreboard(activityId);
            UpdateFromScoreboardIfCan(scoreboard, activityId);

            if (!OwnScoresByActivityId.ContainsKey(activityId))
            {
                OwnScoresByActivityId[activityId] = new ScoreboardRowData()
                {
                    OwnerEmail = SharedModel.StartEventData._userEmail,
                    OwnerId = GetOwnId(activityId),
                    OwnerName = GetOwnName(activityId),
                    Scores = new float[GetNumScores(activityId)]
                };
            }

            return OwnScoresByActivityId[activityId];
        }

        private static int GetOwnId(int activityId)
        {

            // In team mode, players with the same role share one row under the role's value as
            // OwnerId. Otherwise the user id is used.
            var teamPlayerRole = GetTeamPlayerRole(activityId);
            return teamPlayerRole ?? UsersModel.CurrentUserId;
        }

        private static string GetOwnName(int activityId)
        {
            var teamPlayerRole = GetTeamPlayerRole(activityId);
            // In team mode the role's enum name is shown instead of the user's name.
            return teamPlayerRole.HasValue ? EnumModel.GetEnumName<PlayerRoleEnumAttribute>(teamPlayerRole.Value) : UsersModel.CurrentName;
        }

        private static int? GetTeamPlayerRole(int activityId)
        {
            // Only registered activities with UseTeams enabled ask UsersModel for the current
            // user's role among the team roles; everything else yields null.
            if (ActivityById.TryGetValue(activityId, out var activityWithScore))
            {
                var scoreboardSettings = activityWithScore.ScoreboardSettings;
                if (scoreboardSettings.UseTeams)
                {
                    IEnumerable<int> teamsPlayerRolesValues = scoreboardSettings.TeamsPlayerRolesValues.Select(r => (int) r);
                    return UsersModel.GetRoleFrom(UsersModel.CurrentUserId, teamsPlayerRolesValues);
                }
            }

            return null;
        }

        private static short GetVisual2Score(int activityId, int scoreIndex) =>
            GetSettingsOrNull(activityId)?.GetVisual2Score(scoreIndex) ?? ActivitiesConstants.DefaultV2S[0];

        private static void ResetScoreboardIfNeed(ScoreboardData data, int activityId)
        {
            // Runs only while the activity is Running. The first read in a new run sees a changed
            // ActivityStartId and clears the board. Storing the new id afterwards makes later
            // reads in the same run leave the board alone.
            if (ActivitiesModel.GetActivityState(activityId) == ActivityState.Running)
            {
                var activityStartId = ActivityTimeUtil.GetActivityStartId(activityId);
                var settings = GetSettingsOrNull(activityId);
                if (settings != null && settings.ToResetScoreboard && activityStartId != data.ActivityStartId)
                {
                    data.Rows.Clear();
                    OwnScoresByActivityId.Remove(activityId);
                }

                data.ActivityStartId = activityStartId;
            }
        }

        private static void UpdateFromScoreboardIfCan(ScoreboardData scoreboard, int activityId)
        {
            var teamPlayerRole = GetTeamPlayerRole(activityId);
            var ownerId = teamPlayerRole ?? UsersModel.CurrentUserId;
            var scoreRowData = scoreboard.Rows.Find(r => r.OwnerId == ownerId);
            if (scoreRowData != null)
            {
                // The cache now points at the board's row object, not a copy, so later score
                // writes also update that row.
                OwnScoresByActivityId[activityId] = scoreRowData;
            }
        }
    }
}
