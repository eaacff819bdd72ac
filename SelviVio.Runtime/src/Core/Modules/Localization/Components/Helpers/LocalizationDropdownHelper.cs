/*
 * Binds a TMP dropdown to the localization module in both directions. Picking an option calls
 * ChangeLocalization with the option's index, and module events refill the options or reselect the
 * current one. Handlers are attached in OnEnable and detached in OnDisable, so a disabled dropdown
 * neither reacts nor stays subscribed.
 */
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using TMPro;
using UnityEngine;

namespace SelviVio.Runtime.Core.Modules.Localization.Components.Helpers
{
    public class LocalizationDropdownHelper : MonoBehaviour
    {
        [SerializeField]
        private TMP_Dropdown _dropdown;

        private void OnEnable()
        {
            AddHandlers();
        }

        private void Start()
        {
            UpdateDropdown();
            // The options are filled at once, but the current selection is applied only on the
            // next frame.
            CoroutinesUtil.CallNextFrame(this, UpdateDropdownValue);
        }

        private void OnDisable()
        {
            RemoveHandlers();
        }

        private void UpdateDropdown()
        {
            _dropdown.ClearOptions();
            _dropdown.AddOptions(LocalizationModule.Localizations);
        }

        private void UpdateDropdownValue()
        {
            // Uses the non-notifying setter so that showing a change made elsewhere does not fire
            // onValueChanged, which would call ChangeLocalization again and save the settings a
            // second time.
            _dropdown.SetValueWithoutNotify(LocalizationModule.CurrentLocalization);
        }

        private void AddHandlers()
        {
            _dropdown.onValueChanged.AddListener(LocalizationModule.ChangeLocalization);
            
            LocalizationModule.OnLocalizationsChanged += UpdateDropdown;
            LocalizationModule.OnLocalizationChanged += UpdateDropdownValue;
        }

        private void RemoveHandlers()
        {
            _dropdown.onValueChanged.RemoveListener(LocalizationModule.ChangeLocalization);
            
            LocalizationModule.OnLocalizationsChanged -= UpdateDropdown;
            LocalizationModule.OnLocalizationChanged -= UpdateDropdownValue;
        }
    }
}
