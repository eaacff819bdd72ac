/*
 * Copies the gathering spawn multiplier between its input field and GatheringSettings. The base
 * class handles the shared scoreboard fields first, in both directions.
 */
using System.Globalization;
using SelviVio.Runtime.Activities.Modules.Gathering.Model.Data;
using SelviVio.Runtime.Activities.Subviews.Settings;
using TMPro;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Gathering.Subviews
{
    public class GatheringSettingsSubview : BaseScoreboardSettingsSubview<GatheringSettings>
    {
        [SerializeField] private TMP_InputField _inputFieldSpawnMultiplier;
        
        protected override void SetDataFromUI()
        {
            base.SetDataFromUI();
            // Invariant culture fixes '.' as the decimal separator on every device, matching the
            // formatting below so a saved value reads back unchanged. Empty or non-numeric text
            // makes float.Parse throw.
            Data.SpawnMultiplier = float.Parse(_inputFieldSpawnMultiplier.text, CultureInfo.InvariantCulture);
        }

        protected override void SetUIFromData(GatheringSettings data)
        {
            base.SetUIFromData(data);
            _inputFieldSpawnMultiplier.text = data.SpawnMultiplier.ToString(CultureInfo.InvariantCulture);
        }
    }
}
