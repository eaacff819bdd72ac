/*
 * Popup shown to a user about their own sanction state. Show fills the note, the reasons (named by
 * the settings' ReasonIds) and the active sanction kinds. It hides the reasons or kinds section
 * when its text comes out empty, and picks a headline from the exact SanctionKinds value. OK
 * closes the popup through a listener that exists only while the popup is enabled.
 */
using System.Text;
using SelviVio.Runtime.Activities.Modules.Sanctions.Model.Utils;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Enumerations;
using SelviVio.Runtime.Core.Models.Users.VO;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Activities.Modules.Sanctions.Subviews
{
    public class UserNotificationSubview : BaseSanctionsPopupSubview
    {
        /// <summary>
        /// Static, so every instance shares one builder. Reuse works because each SanctionsUtil
        /// list method clears it and copies the text out before the next call.
        /// </summary>
        static readonly StringBuilder StringBuilder = new StringBuilder();

        [SerializeField]
        Button _buttonOk;

        [SerializeField]
        GameObject _gameObjectReasons;

        [SerializeField]
        GameObject _gameObjectSanctionKinds;

        [SerializeField]
        BaseTextLocalizer _message;

        [SerializeField]
        TMP_Text _textReasons;

        [SerializeField]
        TMP_Text _textSanctionKinds;

        [SerializeField]
        BaseTextLocalizer _textNote;

        public void Show(SanctionsInfo info)
        {
            SanctionsUtil.UpdateNote(_textNote, info.NoteId);
            SanctionsUtil.UpdateReasons(_textReasons, StringBuilder, info.ReasonsMask, Settings.ReasonIds);
            SanctionsUtil.UpdateSanctionKinds(_textSanctionKinds, StringBuilder, info.SanctionKinds);
            // Must follow the Update calls, since it checks the text they just produced. An empty
            // mask or no visible kind hides its section.
            _gameObjectReasons.EnsureState(_textReasons.text.Length > 0);
            _gameObjectSanctionKinds.EnsureState(_textSanctionKinds.text.Length > 0);
            SetMessage(_message, info.SanctionKinds);

            Show();
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            _buttonOk.onClick.AddListener(Hide);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            _buttonOk.onClick.RemoveListener(Hide);
        }

        static void SetMessage(BaseTextLocalizer localizer, SanctionKinds kinds)
        {
            // Matches the whole value, not single flags. Prevention combined with any other flag,
            // like every other combination, falls to "act.SanctionsOn".
            var id = kinds switch
            {
                SanctionKinds.None => "act.SanctionsOff",
                SanctionKinds.WasUnderSanctions => "act.SanctionsOff",
                SanctionKinds.Prevention => "act.SanctionsPrevention",
                _ => "act.SanctionsOn"
            };

            localizer.ChangeId(id);
        }
    }
}
