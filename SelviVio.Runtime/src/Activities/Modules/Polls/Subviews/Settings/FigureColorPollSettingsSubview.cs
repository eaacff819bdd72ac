/*
 * Edits figure color poll settings, which expose only the DelayBefore number.
 */
using SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Settings;
using SelviVio.Runtime.Activities.Subviews.Settings;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Polls.Subviews.Settings
{
    public class FigureColorPollSettingsSubview : BaseSettingsSubview<FigureColorSettings>
    {
        [SerializeField] private TMPro.TMP_InputField _inputFieldDelayBefore;
        
        protected override void SetDataFromUI()
        {
            // int.Parse throws on empty or non-numeric input.
            Data.DelayBefore = int.Parse(_inputFieldDelayBefore.text);
        }
        
        protected override void SetUIFromData(FigureColorSettings data)
        {
            _inputFieldDelayBefore.text = data.DelayBefore.ToString();
        }
    }
}
