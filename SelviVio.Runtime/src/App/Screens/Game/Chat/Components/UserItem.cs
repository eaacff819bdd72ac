/*
 * Represents one user entry in a list, with a selection marker that clicks toggle. The own user's
 * entry starts selected and ignores toggling. Entries flagged in the inspector also start a
 * private chat on click. The static delegates read the marker so that lists of items can be
 * filtered by selection.
 */
using System;
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.Core.Services.Loading.Components;
using SelviVio.Runtime.Core.Services.PhotonChat;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.App.Screens.Game.Chat.Components
{
    public class UserItem : MonoBehaviour
    {
        /// <summary>
        /// Both delegates read the marker's activeSelf, so selection state lives only in that
        /// GameObject.
        /// </summary>
        public static readonly Func<UserItem, bool> FuncSelected = i => i._gameObjectSelected.activeSelf;
        public static readonly Predicate<UserItem> PredicateUnselected = i => !i._gameObjectSelected.activeSelf;

        [SerializeField] private Button _buttonItem;
        [SerializeField] private GameObject _gameObjectSelected;
        [SerializeField] private LoadingHelperUI _loadingHelper;
        [SerializeField] private TMP_Text _textPlayerName;
        [SerializeField] private TMP_Text _textInfo;
        [SerializeField] private bool _toStartPrivateOnClick;

        private bool _isOwn;

        public int UserId { get; private set; }

        public void Set(int userId, bool isOwn)
        {
            UserId = userId;
            _isOwn = isOwn;
            _gameObjectSelected.SetActive(isOwn);
            BadgeUtil.Set(userId, _textPlayerName, _textInfo, false, _loadingHelper);
        }

        private void Awake()
        {
            _buttonItem.onClick.AddListener(ButtonHandler);
        }

        private void ButtonHandler()
        {
            if (!_isOwn)
            {
                _gameObjectSelected.SetActive(!_gameObjectSelected.activeSelf);
            }

            // The private chat starts whether or not the toggle ran, including for the own entry.
            if (_toStartPrivateOnClick)
            {
                PhotonChatService.StartPrivateChat(UserId);
            }
        }
    }
}
