/*
 * Moderator popup for one user's sanctions. UpdateView loads the user's SanctionsInfo and
 * complaint data, then rebuilds the sanction-kind and reason toggles from pooled prefabs. It draws
 * each reason's share of complaints as a Scrollbar size and lists the non-empty complaint notes.
 * Apply builds a SanctionsInfo from the controls, and Cancel sends the user id and notify flag,
 * each through a SanctionsModel dispatch after hiding the popup. UpdateView is public, so an open
 * popup can be refreshed when new complaints arrive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SelviVio.Runtime.Activities.Modules.Sanctions.Constants;
using SelviVio.Runtime.Activities.Modules.Sanctions.Model;
using SelviVio.Runtime.Activities.Modules.Sanctions.Model.Data;
using SelviVio.Runtime.Activities.Modules.Sanctions.Model.Utils;
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Enumerations;
using SelviVio.Runtime.Core.Models.Users.VO;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using SelviVio.Runtime.Core.Services.Loading.Components;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Activities.Modules.Sanctions.Subviews
{
    public class UserSanctionsSubview : BaseSanctionsPopupSubview
    {
        [SerializeField]
        Button _buttonApplySanctions;

        [SerializeField]
        Button _buttonCancelSanctions;

        [SerializeField]
        Transform _containerReasons;

        [SerializeField]
        Transform _containerSanctionKinds;

        [SerializeField]
        TMP_InputField _inputFieldNote;

        [SerializeField]
        LoadingHelperUI _loadingHelper;

        [SerializeField]
        Toggle _reasonPrefab;

        [SerializeField]
        Toggle _sanctionKindPrefab;

        [SerializeField]
        TMP_Text _textComplaintsNotes;

        [SerializeField]
        TMP_Text _textInfo;

        [SerializeField]
        TMP_Text _textName;

        [SerializeField]
        BaseTextLocalizer _textNumComplaints;

        [SerializeField]
        Toggle _toggleNotifyUser;

        /// <summary>
        /// Two slots, filled by SanctionsUtil.UpdateNumComplaints.
        /// </summary>
        readonly object[] _forFormat = new object[2];
        readonly List<Toggle> _reasonsItems = new List<Toggle>();
        readonly List<Toggle> _sanctionKindsItems = new List<Toggle>();
        readonly StringBuilder _stringBuilder = new StringBuilder();

        /// <summary>
        /// Share of complaint reasons per reason toggle, kept the same length as _reasonsItems by
        /// UpdateReasonsValues.
        /// </summary>
        float[] _reasonValues = Array.Empty<float>();

        public int UserId { get; private set; }

        public void Show(int userId)
        {
            UserId = userId;
            UpdateView();

            Show();
        }

        /// <summary>
        /// Order matters here. RecreateReasons sets the toggle count that UpdateReasonsValues sizes
        /// its array to, and UpdateReasonsItems then reads both. Calling them out of order could
        /// leave the sizes array shorter than the toggle list.
        /// </summary>
        public void UpdateView()
        {
            var sanctionsInfo = UsersModel.GetSanctionsInfo(UserId);
            var complaints = SanctionsModel.GetComplaints(UserId);

            BadgeUtil.Set(UserId, _textName, _textInfo, false, _loadingHelper);

            SanctionsUtil.UpdateNumComplaints(complaints, _textNumComplaints, _forFormat);

            RecreateSanctionKinds(sanctionsInfo.SanctionKinds);
            RecreateReasons(_reasonsItems, _reasonPrefab, _containerReasons, 0);
            UpdateReasonsValues(complaints);
            UpdateReasonsItems(sanctionsInfo);
            UpdateComplaintsNotes(complaints);

            // Compares the enum's underlying values, so the cancel button is hidden for
            // WasUnderSanctions and for every smaller value.
            _buttonCancelSanctions.gameObject.SetActive(sanctionsInfo.SanctionKinds > SanctionKinds.WasUnderSanctions);
            _inputFieldNote.text = sanctionsInfo.NoteId;
            _toggleNotifyUser.isOn = sanctionsInfo.NotifyUser;
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            _buttonApplySanctions.onClick.AddListener(ApplySanctionsHandler);
            _buttonCancelSanctions.onClick.AddListener(CancelSanctionsHandler);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            _buttonApplySanctions.onClick.RemoveListener(ApplySanctionsHandler);
            _buttonCancelSanctions.onClick.RemoveListener(CancelSanctionsHandler);
        }

        /// <summary>
        /// Toggle i maps to VisibleSanctionKinds[i]. This relies on RecreateSanctionKinds having
        /// created the toggles in that same order.
        /// </summary>
        static SanctionKinds CalculateSanctionKinds(IReadOnlyList<Toggle> items)
        {
            var result = SanctionKinds.None;

            for (var i = 0; i < items.Count; i++)
            {
                if (items[i].isOn)
                {
                    result |= SanctionsConstants.VisibleSanctionKinds[i];
                }
            }

            return result;
        }

        void ApplySanctionsHandler()
        {
            // Hide runs first, but the controls are still read afterwards to build the info that
            // is dispatched.
            Hide();

            SanctionsModel.DispatchWantApplySanctions(
                UserId,
                new SanctionsInfo
                {
                    NoteId = _inputFieldNote.text.Trim(),
                    NotifyUser = _toggleNotifyUser.isOn,
                    ReasonsMask = CalculateReasonsMask(_reasonsItems, 0),
                    SanctionKinds = CalculateSanctionKinds(_sanctionKindsItems)
                });
        }

        void CancelSanctionsHandler()
        {
            Hide();

            SanctionsModel.DispatchWantCancelSanctions(UserId, _toggleNotifyUser.isOn);
        }

        void RecreateSanctionKinds(SanctionKinds kinds)
        {
            // Returns the previous toggles to the prefab's pool before new ones are taken, so
            // repeated refreshes reuse instances instead of growing the container.
            _sanctionKindsItems.ReleaseAndClear(_sanctionKindPrefab, _containerSanctionKinds);

            for (var i = 0; i < SanctionsConstants.VisibleSanctionKinds.Length; i++)
            {
                var item = _sanctionKindPrefab.Get(_containerSanctionKinds);
                // Toggle 0 is on only when kinds is None. Every other toggle is on when its flag
                // is set, or when kinds is exactly Prevention, which turns on all toggles from 1
                // onward.
                var isOn = i != 0 && kinds.HasFlag(SanctionsConstants.VisibleSanctionKinds[i]) ||
                    i != 0 && kinds == SanctionKinds.Prevention ||
                    i == 0 && kinds == SanctionKinds.None;

                item.GetComponentInChildren<BaseTextLocalizer>().ChangeId(LocalizationId.ActVisibleSanctionKinds[i]);
                item.SetIsOnWithoutNotify(isOn);

                _sanctionKindsItems.Add(item);
            }
        }

        void UpdateComplaintsNotes(ComplaintsData complaints)
        {
            _stringBuilder.Clear();

            // Notes that are null or empty are skipped, so an empty complaint adds nothing to the
            // joined text.
            var notes = complaints.NoteByUserId.Values
                .Where(note => note?.Length > 0);

            foreach (var note in notes)
            {
                _stringBuilder.Append(note, "; ");
            }

            _textComplaintsNotes.text = _stringBuilder.ToString();
        }

        void UpdateReasonsItems(SanctionsInfo info)
        {
            for (var i = 0; i < _reasonsItems.Count; i++)
            {
                // With an empty mask, toggle 0 is switched on in place of any reason.
                var isOn = info.ReasonsMask.Contains(i) || i == 0 && info.ReasonsMask == 0;

                _reasonsItems[i].SetIsOnWithoutNotify(isOn);
                // SetIsOnWithoutNotify avoids triggering toggle listeners, and the bar length
                // shows the share computed by UpdateReasonsValues.
                _reasonsItems[i].GetComponentInChildren<Scrollbar>().size = _reasonValues[i];
            }
        }

        void UpdateReasonsValues(ComplaintsData complaints)
        {
            // Clearing after the resize drops counts left over from the previous user, because
            // Resize keeps existing elements.
            Array.Resize(ref _reasonValues, _reasonsItems.Count);
            Array.Clear(_reasonValues, 0, _reasonValues.Length);

            var totalCount = 0f;
            var enumerable = complaints.ReasonsMaskByUserId.Values;

            // Each reason index a complainer's mask contains adds one to that reason and one to
            // the total. For example, masks containing {1,2} and {2} give counts 0,1,2 with a
            // total of 3.
            foreach (var mask in enumerable)
            {
                for (var i = 0; i < _reasonValues.Length; i++)
                {
                    if (mask.Contains(i))
                    {
                        _reasonValues[i]++;
                        totalCount++;
                    }
                }
            }

            // Turns counts into fractions of all reason hits, for example 0, 0.33, 0.67. With no
            // complaints, everything stays 0 and the division is avoided.
            for (var i = 0; i < _reasonValues.Length; i++)
            {
                _reasonValues[i] = totalCount > 0 ? _reasonValues[i] / totalCount : 0;
            }

            // Bar 0 is forced to full whenever any reason was counted. This overrides its own
            // share, so in the example it becomes 1 instead of 0.
            _reasonValues[0] = totalCount > 0 ? 1f : 0f;
        }
    }
}
