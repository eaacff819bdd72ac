/*
 * A clickable answer cell that shows its content through ContentItem and reports its own position
 * in the answer list to a callback. Set must run after each enable, because disabling drops the
 * callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using SelviVio.Runtime.Activities.Modules.Questions.Model.Data;

namespace SelviVio.Runtime.Activities.Modules.Questions.Components
{
    public class AnswerContentItem : ContentItem
    {
        [SerializeField]
        protected Button _button = default;

        private Action<int> _onClick = default;
        private int _index = default;

        /// <summary>
        /// Stores the callback and index before filling the shared content, so a click always
        /// reports the index given here.
        /// </summary>
        public void Set(ContentData contentData, int index, Action<int> onClick)
        {
            _onClick = onClick;
            _index = index;
            Set(contentData);
        }

        private void OnEnable()
        {
            _button.onClick.AddListener(ClickHandler);
        }

        /// <summary>
        /// Dropping the callback means a re-enabled item ignores clicks until Set is called again.
        /// </summary>
        private void OnDisable()
        {
            _button.onClick.RemoveListener(ClickHandler);
            _onClick = null;
        }

        private void ClickHandler()
        {
            _onClick?.Invoke(_index);
        }
    }
}
