/*
 * Admin panel for three drone movement values kept in local data. OnEnable prints them into the
 * input fields, and the save button parses the fields back and persists them with SaveAndDispatch.
 */
using System.Globalization;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Local;
using SelviVio.Runtime.Core.Models.Local.Data;
using SelviVio.Runtime.Core.Subviews;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.App.Screens.Game.Admin.Subviews.CommonAdmin
{
    public class DroneSettingsSubview : BaseSubview
    {
        [SerializeField] private Button _buttonSave;
        [SerializeField] private TMP_InputField _inputFieldRotationFactor;
        [SerializeField] private TMP_InputField _inputFieldSpeed;
        [SerializeField] private TMP_InputField _inputFieldSpeedBoosted;

        private static DroneSettingsData DroneSettings => LocalModel.GetOrInit<DroneSettingsData>(DataIds.DroneSettings);

        private void OnEnable()
        {
            // The invariant culture is used both here and when parsing, so a value such as 1.5
            // round-trips with a dot whatever the device locale.
            _inputFieldRotationFactor.text = DroneSettings.RotationFactor.ToString(CultureInfo.InvariantCulture);
            _inputFieldSpeed.text = DroneSettings.Speed.ToString(CultureInfo.InvariantCulture);
            _inputFieldSpeedBoosted.text = DroneSettings.SpeedBoosted.ToString(CultureInfo.InvariantCulture);

            _buttonSave.onClick.AddListener(SaveHandler);
        }

        private void OnDisable()
        {
            _buttonSave.onClick.RemoveListener(SaveHandler);
        }

        private void SaveHandler()
        {
            // If a field cannot be parsed as a float, float.Parse throws and SaveAndDispatch below
            // is not reached.
            DroneSettings.RotationFactor = float.Parse(_inputFieldRotationFactor.text, CultureInfo.InvariantCulture);
            DroneSettings.Speed = float.Parse(_inputFieldSpeed.text, CultureInfo.InvariantCulture);
            DroneSettings.SpeedBoosted = float.Parse(_inputFieldSpeedBoosted.text, CultureInfo.InvariantCulture);

            LocalModel.SaveAndDispatch(DroneSettings);
        }
    }
}
