/*
 * Leaderboard for the table poll, redrawn whenever the base class asks for a refresh. It reads
 * session data for the current activity start, either for all observed players or for one player
 * per configured team role. Each record with at least two floats becomes a row of score and time.
 * Rows are sorted best first, and up to Settings.NumInTable pooled row items are spawned to show
 * them. In team mode a row is named after its role; otherwise it is named after its user.
 */
using System;
using System.Collections.Generic;

using SelviVio.Runtime.Activities.Modules.Polls.Entities;
using SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Settings;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.EnumAttributes;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;

using UnityEngine;

using PrinoNo.CoreLib.Runtime.Patterns.Pool;
using PrinoNo.EnumLib.Runtime.Model;
using PrinoNo.EnumLib.Runtime.Model.Interfaces;

namespace SelviVio.Runtime.Activities.Modules.Polls.Components.Items.Table
{
    public class TableVisualizerItem : BasePollVisualizerItem<TablePollActivity, TablePollSettings>, IWithEnumAttributes
    {
        /// <summary>
        /// Row items currently spawned; they are released back to the pool before each rebuild.
        /// </summary>
        private readonly List<TableRowItem> _items = new List<TableRowItem>();

        [SerializeField]
        private TableRowItem _itemPrefab;

        [SerializeField]
        private Transform _transformItemsContainer;

        /// <summary>
        /// A null or empty list gives one row per player; otherwise rows are one per team role.
        /// </summary>
        [PlayerRoleEnum]
        [SerializeField]
        private List<int> _teams;

        protected override void UpdateView()
        {
            bool isTeams = _teams != null && _teams.Count > 0;
            IEnumerable<UniversalSessionUserData> userDataCollection = isTeams
                ? GetSuitableUserDataCollectionFor(_teams)
                : GetSuitableUserDataCollection();
            List<TableRowData> rows = GetRows(userDataCollection, _teams);

            // Example: NumInTable 7 with 3 rows spawns 3 items; with 10 rows only the best 7 are
            // shown.
            int count = Mathf.Min(Settings.NumInTable, rows.Count);
            // Releasing first keeps repeated refreshes from piling up old rows under the
            // container.
            _items.ReleaseAndClear(_itemPrefab, _transformItemsContainer);

            for (var i = 0; i < count; i++)
            {
                var rowItem = _itemPrefab.Get(_transformItemsContainer);
                rowItem.Set(rows[i]);
                _items.Add(rowItem);
            }
        }

        private static List<TableRowData> GetRows(IEnumerable<UniversalSessionUserData> userDataCollection, IReadOnlyCollection<int> teamsRoleIds = null)
        {
            var rows = new List<TableRowData>();
            foreach (UniversalSessionUserData userData in userDataCollection)
            {
                // FloatArray[0] is read as the score and FloatArray[1] as the time, so records
                // without both values are dropped.
                if (userData.Data.FloatArray == null || userData.Data.FloatArray.Length < 2)
                {
                    continue;
                }

                var row = new TableRowData
                {
                    Name = GetRowName(userData.UserId, teamsRoleIds),
                    Score = userData.Data.FloatArray[0],
                    Time = userData.Data.FloatArray[1]
                };
                rows.Add(row);
            }

            rows.Sort(CompareRows);

            return rows;
        }

        private static string GetRowName(int userId, IReadOnlyCollection<int> teamsRoleIds)
        {
            if (teamsRoleIds == null || teamsRoleIds.Count == 0)
            {
                return UsersModel.GetName(userId);
            }

            // Returns an empty name when the user has none of the team roles; the team-mode input
            // from GetSuitableUserDataCollectionFor holds only users who have one.
            int? roleId = UsersModel.GetRoleFrom(userId, teamsRoleIds);
            return roleId == null ? string.Empty : EnumModel.GetEnumName<PlayerRoleEnumAttribute>((int)roleId);
        }

        private static int CompareRows(TableRowData x, TableRowData y)
        {
            // Score is weighted by 1000 so it outranks time, and a lower time wins among equal
            // scores. Example: score 3 with time 25 gives 2975, which ranks above score 3 with
            // time 40 (2960), and both rank above score 2 with time 0 (2000).
            float xWeighted = x.Score * 1000 - x.Time;
            float yWeighted = y.Score * 1000 - y.Time;
            // Compares y to x, so the list is sorted in descending order of weight.
            return yWeighted.CompareTo(xWeighted);
        }

        public class TableRowData
        {
            public string Name { get; set; }
            public float Score { get; set; }
            public float Time { get; set; }
        }
    }
}
