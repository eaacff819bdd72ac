/*
 * Admin panel for one stored admin flag. OnEnable copies RequestActivitySettings from local data
 * into the toggle, and the save button writes the toggle back and persists it.
 */
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Local;
using SelviVio.Runtime.Core.Models.Local.Data;
using SelviVio.Runtime.Core.Subviews;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.App.Screens.Game.Admin.Subviews.CommonAdmin
{
    public class AdminSettingsSubview : BaseSubview
    {
        [SerializeField] private Button _buttonSave;

        [SerializeField] private Toggle _toggleRequestActivitySettings;

        private static AdminSettingsData AdminSettings => LocalModel.GetOrInit<AdminSettingsData>(DataIds.AdminSettings);

        /// <summary>
        /// The toggle is set before the listener is attached. The listener is removed in OnDisable,
        /// so repeated enables never stack handlers.
        /// </summary>
        private void OnEnable()
        {
            _toggleRequestActivitySettings.isOn = AdminSettings.RequestActivitySettings;
            _buttonSave.onClick.AddListener(SaveHandler);
        }

        private void OnDisable()
        {
            _buttonSave.onClick.RemoveListener(SaveHandler);
        }

        private void SaveHandler()
        {
            AdminSettings.RequestActivitySettings = _toggleRequestActivitySettings.isOn;

            LocalModel.SaveAndDispatch(AdminSettings);
        }
    }
}
