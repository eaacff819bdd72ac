/*
 * Shows a localized message with one confirm button and reports closing and confirmation
 * separately. The OK button sets a flag before hiding. OnDisable then runs onHide, and runs onOk
 * only when that flag is set. Show clears the flag, so each showing starts unconfirmed.
 */
using System;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using SelviVio.Runtime.Core.Subviews;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.App.Subviews.Popups.Message
{
    public class MessagePopupSubview : BasePopupSubview
    {
        [SerializeField] private Button _buttonOk;
        [SerializeField] private BaseTextLocalizer _textButton;
        [SerializeField] private BaseTextLocalizer _textContent;

        private Action _onHide;
        private Action _onOk;

        private bool _wasOkClicked;

        public void ShowIfNotEmpty(string messageId, string buttonId, params object[] forFormat)
        {
            // Forwards to the private overload, which skips showing when the message id is null or
            // empty.
            ShowIfNotEmpty(messageId, buttonId, null, null, forFormat);
        }

        /// <summary>
        /// With three arguments, C# prefers this overload over the params form, so a lone Action
        /// goes to onHide rather than into the format arguments.
        /// </summary>
        public void ShowIfNotEmpty(string messageId, string buttonId, Action onHide = null)
        {
            ShowIfNotEmpty(messageId, buttonId, onHide, null);
        }

        public void Show(string messageId, string buttonId, params object[] forFormat)
        {
            Show(messageId, buttonId, null, null, forFormat);
        }

        public void Show(string messageId, string buttonId, Action onHide, Action onOk = null, params object[] forFormat)
        {
            _textContent.ChangeId(messageId, forFormat);
            _textButton.ChangeId(buttonId);

            _onHide = onHide;
            _onOk = onOk;

            _wasOkClicked = false;
            Show();
        }

        protected override void ProcessKeysInput()
        {
            base.ProcessKeysInput();

            // Return hides the popup without setting _wasOkClicked, so onOk is not called when the
            // keyboard closes it.
            if (Input.GetKeyDown(KeyCode.Return))
            {
                Hide();
            }
        }

        protected override void Awake()
        {
            base.Awake();

            _buttonOk.onClick.AddListener(() =>
            {
                _wasOkClicked = true;
                Hide();
            });
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // When both run, onHide runs before onOk.
            _onHide.SafeInvoke();

            if (_wasOkClicked)
            {
                _onOk.SafeInvoke();
            }
        }

        private void ShowIfNotEmpty(string messageId, string buttonId, Action onHide, Action onOk = null, params object[] forFormat)
        {
            if (string.IsNullOrEmpty(messageId)) return;
            Show(messageId, buttonId, onHide, onOk, forFormat);
        }
    }
}
