/*
 * Shows a localized message with a variable row of buttons and reports which button was chosen by
 * its index. Show replaces the callbacks, rebuilds the buttons from the ids in order and opens the
 * popup. Each DialogItem sends its index back to ClickedHandler, which hides the popup before
 * passing the index on.
 */
using System;
using System.Collections.Generic;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using SelviVio.Runtime.Core.Subviews;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.App.Subviews.Popups.Dialog
{
    public class DialogPopupSubview : BasePopupSubview
    {
        [SerializeField] private BaseTextLocalizer _textContent;
        [SerializeField] private DialogItem _itemPrefab;
        [SerializeField] private Transform _transformButtonsContainer;

        private readonly List<DialogItem> _items = new List<DialogItem>();

        private Action<int> _onSelected;
        private Action _onHide;

        public void Show(string messageId, IEnumerable<string> buttonsIds, Action<int> onSelected, Action onHide = null,
            params object[] forFormat)
        {
            _onSelected = onSelected;
            _onHide = onHide;

            _textContent.ChangeId(messageId, forFormat);
            // The text object is hidden for a null or empty id. With a null id the lifted
            // comparison on a null length evaluates to false.
            _textContent.gameObject.SetActive(messageId?.Length > 0);

            _items.ReleaseAndClear(_itemPrefab, _transformButtonsContainer);
            CreateButtons(buttonsIds);

            Show();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Runs whenever the component is disabled, whether or not a button was clicked.
            _onHide.SafeInvoke();
        }

        private void CreateButtons(IEnumerable<string> buttonsIds)
        {
            var index = 0;

            foreach (var id in buttonsIds)
            {
                var item = _itemPrefab.Get(_transformButtonsContainer, true);
                item.Init(index++, id, ClickedHandler);

                _items.Add(item);
            }
        }

        private void ClickedHandler(int index)
        {
            Hide();
            // onSelected runs after Hide, so a handler can open a new dialog through Show without
            // this Hide closing it again.
            _onSelected.SafeInvoke(index);
        }
    }
}
