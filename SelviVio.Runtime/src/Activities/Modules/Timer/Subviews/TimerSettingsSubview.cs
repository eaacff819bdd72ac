/*
 * Moves timer settings between the UI and the data object: SetUIFromData writes the duration as
 * text and copies the three messages, and SetDataFromUI reads them back.
 */
using SelviVio.Runtime.Activities.Modules.Timer.Model.Data;
using SelviVio.Runtime.Activities.Subviews.Settings;
using TMPro;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Timer.Subviews
{
  public class TimerSettingsSubview : BaseSettingsSubview<TimerSettings>
  {
    [SerializeField] private TMP_InputField _inputFieldDuration;
    [SerializeField] private TMP_InputField _inputFieldStartMessage;
    [SerializeField] private TMP_InputField _inputFieldFinishMessage;
    [SerializeField] private TMP_InputField _inputFieldRunningMessage;

    protected override void SetDataFromUI()
    {
      // int.Parse uses the current culture and throws on empty or non-integer text, so the
      // duration field must hold a whole number.
      Data.Duration = int.Parse(_inputFieldDuration.text);
      Data.StartMessage = _inputFieldStartMessage.text;
      Data.FinishMessage = _inputFieldFinishMessage.text;
      Data.RunningMessage = _inputFieldRunningMessage.text;
    }

    protected override void SetUIFromData(TimerSettings data)
    {
      _inputFieldDuration.text = data.Duration.ToString();
      _inputFieldStartMessage.text = data.StartMessage;
      _inputFieldFinishMessage.text = data.FinishMessage;
      _inputFieldRunningMessage.text = data.RunningMessage;
    }
  }
}
