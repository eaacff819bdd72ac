/*
 * Edits scoreboard settings: minimum duration, row and winner counts, a reset flag, a list of
 * score kinds each paired with a number, and a list of team player roles. Each score row is two
 * pooled controls, a dropdown and an input field, both placed in the scores container and held at
 * the same index in two parallel lists. SetUIFromData rebuilds every pooled row from the data, and
 * SetDataFromUI parses the controls back into Data when sending. The remove buttons appear only
 * while removing a row is allowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Activities.Data;
using SelviVio.Runtime.Core.Models.Activities.EnumAttributes;
using SelviVio.Runtime.Core.Models.Activities.Enumerations;
using SelviVio.Runtime.Core.Models.Users.EnumAttributes;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.EnumLib.Runtime.Model;

namespace SelviVio.Runtime.Activities.Subviews.Settings
{
    public abstract class BaseScoreboardSettingsSubview<T> : BaseSettingsSubview<T>
        where T : BaseScoreboardSettings, new()
    {
        [SerializeField]
        private Button _buttonAddScore;
        [SerializeField]
        private Button _buttonAddTeamRole;
        [SerializeField]
        private Button _buttonRemoveScore;
        [SerializeField]
        private Button _buttonRemoveTeamRole;
        [SerializeField]
        private Transform _containerScores;
        [SerializeField]
        private Transform _containerTeamRoles;
        [SerializeField]
        private TMPro.TMP_InputField _inputFieldMinDuration;
        [SerializeField]
        private TMPro.TMP_InputField _inputFieldNumRows;
        [SerializeField]
        private TMPro.TMP_InputField _inputFieldNumWinners;
        [SerializeField]
        private TMPro.TMP_Dropdown _scoreKindPrefab;
        [SerializeField]
        private TMPro.TMP_Dropdown _teamRolePrefab;
        [SerializeField]
        private Toggle _toggleToResetScoreboard;
        [SerializeField]
        private TMPro.TMP_InputField _visual2ScorePrefab;

        /// <summary>
        /// _scoreKindItems and _visual2ScoreItems must keep the same length and order, since entry
        /// i of each forms one score row.
        /// </summary>
        private readonly List<TMPro.TMP_Dropdown> _scoreKindItems = new();
        private readonly List<TMPro.TMP_Dropdown> _teamRoleItems = new();
        private readonly List<TMPro.TMP_InputField> _visual2ScoreItems = new();

        #region MonoBehaviour

        protected override void OnEnable()
        {
            base.OnEnable();

            _buttonAddScore.onClick.AddListener(AddScoreHandler);
            _buttonAddTeamRole.onClick.AddListener(AddTeamRoleHandler);

            _buttonRemoveScore.onClick.AddListener(RemoveScoreHandler);
            _buttonRemoveTeamRole.onClick.AddListener(RemoveTeamRoleHandler);
        }
        protected override void OnDisable()
        {
            base.OnDisable();

            _buttonAddScore.onClick.RemoveListener(AddScoreHandler);
            _buttonAddTeamRole.onClick.RemoveListener(AddTeamRoleHandler);

            _buttonRemoveScore.onClick.RemoveListener(RemoveScoreHandler);
            _buttonRemoveTeamRole.onClick.RemoveListener(RemoveTeamRoleHandler);
        }

        #endregion

        #region Protected

        protected override void SetDataFromUI()
        {
            // short.Parse and byte.Parse throw on empty or non-numeric text and on out-of-range
            // values, for example "300" for the row count, since a byte stops at 255.
            Data.MinDuration = short.Parse(_inputFieldMinDuration.text);

            Data.NumRows = byte.Parse(_inputFieldNumRows.text);
            Data.NumWinners = byte.Parse(_inputFieldNumWinners.text);

            Data.ToResetScoreboard = _toggleToResetScoreboard.isOn;

            // The dropdown's selected index is stored as the value, narrowed to short.
            Data.ScoreKindsValues = _scoreKindItems.Select(d => (short)d.value).ToArray();
            Data.TeamsPlayerRolesValues = _teamRoleItems.Select(d => (short)d.value).ToArray();

            // Built in the same order as the score kinds, so index i pairs with kind i.
            Data.V2S = _visual2ScoreItems.Select(i => short.Parse(i.text)).ToArray();
        }
        protected override void SetUIFromData(T data)
        {
            _inputFieldMinDuration.text = data.MinDuration.ToString();

            _inputFieldNumRows.text = data.NumRows.ToString();
            _inputFieldNumWinners.text = data.NumWinners.ToString();

            _toggleToResetScoreboard.isOn = data.ToResetScoreboard;

            // All pooled rows are released before rebuilding, so applying data again does not
            // stack duplicate rows.
            _scoreKindItems.ReleaseAndClear(_scoreKindPrefab, _containerScores);
            _teamRoleItems.ReleaseAndClear(_teamRolePrefab, _containerTeamRoles);
            _visual2ScoreItems.ReleaseAndClear(_visual2ScorePrefab, _containerScores);

            foreach (var role in data.TeamsPlayerRolesValues)
            {
                AddTeamRole(role);
            }

            // NumScores sets the row count, and each row reads the kind and number for that index.
            for (var i = 0; i < data.NumScores; i++)
            {
                AddScore(data.GetScoreKind(i), data.GetVisual2Score(i));
            }

            UpdateButtonsState();
        }

        #endregion

        #region Private

        private void AddScore(ScoreKind kind, short visual2Score)
        {
            var kindItem = _scoreKindPrefab.Get(_containerScores);
            var visual2ScoreItem = _visual2ScorePrefab.Get(_containerScores);

            kindItem.InitWith(kind);
            visual2ScoreItem.text = visual2Score.ToString();

            _scoreKindItems.Add(kindItem);
            _visual2ScoreItems.Add(visual2ScoreItem);
        }
        private void AddScoreHandler()
        {
            // A new row starts with the default kind and the first default number.
            AddScore(ScoreKind.Default, ActivitiesConstants.DefaultV2S[0]);

            UpdateButtonsState();
        }
        private void AddTeamRole(int roleId)
        {
            var teamRoleItem = _teamRolePrefab.Get(_containerTeamRoles);
            teamRoleItem.InitWith<PlayerRoleEnumAttribute>(roleId);
            _teamRoleItems.Add(teamRoleItem);
        }
        private void AddTeamRoleHandler()
        {
            // Unity's integer Random.Range excludes the upper bound, so with 4 roles the new row
            // gets a random index from 0 to 3.
            AddTeamRole(UnityEngine.Random.Range(0, EnumModel.GetEnumCount<PlayerRoleEnumAttribute>()));

            UpdateButtonsState();
        }
        private void RemoveScoreHandler()
        {
            // Both lists are popped together so the remaining pairs stay aligned; this runs only
            // while the button is visible, which needs more than one row.
            var kindItem = _scoreKindItems.RemoveAndGetLast();
            var visual2ScoreItem = _visual2ScoreItems.RemoveAndGetLast();

            kindItem.Release(_scoreKindPrefab, _containerScores);
            visual2ScoreItem.Release(_visual2ScorePrefab, _containerScores);

            UpdateButtonsState();
        }
        private void RemoveTeamRoleHandler()
        {
            var roleItem = _teamRoleItems.RemoveAndGetLast();
            roleItem.Release(_teamRolePrefab, _containerTeamRoles);

            UpdateButtonsState();
        }
        private void UpdateButtonsState()
        {
            // With one score row the remove button hides, so the last row cannot be removed
            // through the UI; team roles can go down to zero.
            _buttonRemoveScore.gameObject.SetActive(_scoreKindItems.Count > 1);
            _buttonRemoveTeamRole.gameObject.SetActive(_teamRoleItems.Count > 0);
        }

        #endregion
    }
}
