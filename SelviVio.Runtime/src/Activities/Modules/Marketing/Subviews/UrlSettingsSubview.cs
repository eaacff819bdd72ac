/*
 * Copies the URL activity settings between the URL and popup-text inputs, the browser dropdown and
 * the popup toggle. Text is stored as typed.
 */
using SelviVio.Runtime.Activities.Modules.Marketing.Model.Data;
using SelviVio.Runtime.Activities.Subviews.Settings;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.Activities.Modules.Marketing.Subviews
{
    public class UrlSettingsSubview : BaseSettingsSubview<UrlSettings>
    {
        [SerializeField] private TMP_Dropdown _dropdownBrowser;
        [SerializeField] protected TMP_InputField _inputUrl;
        [SerializeField] protected TMP_InputField _inputPopupTextId;
        [SerializeField] protected Toggle _toggleToShowPopup;
        
        protected override void SetDataFromUI()
        {
            Data.Url = _inputUrl.text;
            Data.PopupTextId = _inputPopupTextId.text;
            // The dropdown index is stored as the BrowserKind value, so the option order must
            // match the enum's numbering.
            Data.Browser = _dropdownBrowser.value;
            Data.ToShowPopup = _toggleToShowPopup.isOn;
        }

        protected override void SetUIFromData(UrlSettings data)
        {
            _inputUrl.text = data.Url;
            _inputPopupTextId.text = data.PopupTextId;
            _dropdownBrowser.value = data.Browser;
            _toggleToShowPopup.isOn = data.ToShowPopup;
        }
    }
}
