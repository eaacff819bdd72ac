/*
 * A single dialog button that sends the index given to Init back to its owner's callback when
 * clicked.
 */
using System;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.App.Subviews.Popups.Dialog
{
    public class DialogItem : MonoBehaviour
    {
        [SerializeField] private Button _button;
        [SerializeField] private BaseTextLocalizer _textButton;

        private int _index;
        private Action<int> _onClicked;

        public void Init(int index, string id, Action<int> onClicked)
        {
            _index = index;
            _textButton.ChangeId(id);
            _onClicked = onClicked;
        }

        /// <summary>
        /// The listener is added on enable and removed on disable, so an item that is disabled and
        /// enabled again still holds only one ClickHandler listener.
        /// </summary>
        private void OnEnable()
        {
            _button.onClick.AddListener(ClickHandler);
        }

        private void OnDisable()
        {
            _button.onClick.RemoveListener(ClickHandler);
        }

        private void ClickHandler()
        {
            _onClicked.SafeInvoke(_index);
        }
    }
}
