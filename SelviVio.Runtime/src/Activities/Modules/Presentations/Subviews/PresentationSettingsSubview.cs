/*
 * Settings editor for a presentation activity. It copies the slides URL from PresentationSettings
 * into a text input when shown, and back from the input into the settings as typed.
 */
using SelviVio.Runtime.Activities.Modules.Presentations.Model.Data;
using SelviVio.Runtime.Activities.Subviews.Settings;
using TMPro;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Presentations.Subviews {
    public class PresentationSettingsSubview : BaseSettingsSubview<PresentationSettings> {
        [SerializeField]
        private TMP_InputField _inputFieldSlidesUrl;

        protected override void SetDataFromUI() {
            Data.SlidesUrl = _inputFieldSlidesUrl.text;
        }

        protected override void SetUIFromData(PresentationSettings data) {
            _inputFieldSlidesUrl.text = data.SlidesUrl;
        }
    }
}
