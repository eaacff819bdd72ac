/*
 * Settings editor for the sanctions activity: a toggle that allows complaints and a growable list
 * of pooled text fields, one per reason id. SetUIFromData rebuilds the fields from saved settings,
 * and SetDataFromUI writes them back. The add and remove buttons change the field list and then
 * refresh which buttons are visible.
 */
using SelviVio.Runtime.Activities.Modules.Sanctions.Model.Data;
using SelviVio.Runtime.Activities.Subviews.Settings;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;

namespace SelviVio.Runtime.Activities.Modules.Sanctions.Subviews
{
    public class SanctionsSettingsSubview : BaseSettingsSubview<SanctionsSettings>
    {
        [SerializeField] private Button _buttonAddReason;
        [SerializeField] private Button _buttonRemoveReason;
        [SerializeField] private Transform _containerReasons;
        [SerializeField] private TMP_InputField _reasonPrefab;
        [SerializeField] private Toggle _toggleAllowComplaints;

        private readonly List<TMP_InputField> _reasonItems = new List<TMP_InputField>();

        protected override void OnEnable()
        {
            base.OnEnable();
            _buttonAddReason.onClick.AddListener(AddReasonHandler);
            _buttonRemoveReason.onClick.AddListener(RemoveReasonHandler);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            _buttonAddReason.onClick.RemoveListener(AddReasonHandler);
            _buttonRemoveReason.onClick.RemoveListener(RemoveReasonHandler);
        }

        protected override void SetDataFromUI()
        {
            Data.AllowComplaints = _toggleAllowComplaints.isOn;
            // Blank fields are dropped, so the saved array can be shorter than the field list, and
            // later reasons move to lower indices.
            Data.ReasonIds = _reasonItems
                .Select(i => i.text)
                .Where(v => v.Length > 0)
                .ToArray();
        }

        protected override void SetUIFromData(SanctionsSettings data)
        {
            _toggleAllowComplaints.isOn = data.AllowComplaints;
            // Old fields go back to the pool before new ones are taken, so repeated loads do not
            // pile up fields.
            _reasonItems.ReleaseAndClear(_reasonPrefab, _containerReasons);
            foreach (var reason in data.ReasonIds)
            {
                AddReason(reason);
            }
            UpdateButtonsState();
        }

        private void AddReason(string reason)
        {
            var item = PoolPrefabs.Get(_reasonPrefab, _containerReasons, true);
            item.text = reason;
            _reasonItems.Add(item);
        }

        private void AddReasonHandler()
        {
            AddReason(string.Empty);
            UpdateButtonsState();
        }

        private void RemoveReasonHandler()
        {
            PoolPrefabs.Release(_reasonItems.RemoveAndGetLast(), _reasonPrefab, _containerReasons);
            UpdateButtonsState();
        }

        private void UpdateButtonsState()
        {
            // The list holds at most 64 fields, which matches the 64 bit positions of the long
            // mask built in BaseSanctionsPopupSubview.CalculateReasonsMask. The remove button
            // needs at least two fields, so it cannot remove the last one.
            _buttonAddReason.gameObject.SetActive(_reasonItems.Count < 64);
            _buttonRemoveReason.gameObject.SetActive(_reasonItems.Count > 1);
        }
    }
}
