/*
 * Binds the flipchart settings to a text field for the leader role id and a toggle for result
 * counting, in both directions.
 */
using SelviVio.Runtime.Activities.Modules.Flipchart.Model.Data;
using SelviVio.Runtime.Activities.Subviews.Settings;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.Activities.Modules.Flipchart.Subviews
{
    public class FlipchartSettingsSubview : BaseSettingsSubview<FlipchartSettings>
    {
        [SerializeField] private TMP_InputField _inputFieldLeaderRole;
        [SerializeField] private Toggle _toggleNeedToCountResults;

        protected override void SetDataFromUI()
        {
            // int.Parse throws a FormatException on empty or non-numeric text, so the field has to
            // hold a whole number when data is read from the UI.
            Data.LeaderRoleId = int.Parse(_inputFieldLeaderRole.text);
            Data.NeedToCountResults = _toggleNeedToCountResults.isOn;
        }

        protected override void SetUIFromData(FlipchartSettings data)
        {
            _inputFieldLeaderRole.text = data.LeaderRoleId.ToString();
            _toggleNeedToCountResults.isOn = data.NeedToCountResults;
        }
    }
}
