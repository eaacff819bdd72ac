/*
 * Lets the user build a new chat channel from a name and a set of users found through the search
 * subview. Each time the panel is shown, the name field is cleared, the search is reset, pooled
 * user items are released and an item for the current user is added as its own. Successful
 * searches add one item per user not already listed, and changing the search text drops every
 * unselected item while keeping the selected ones. Next validates the name, then creates the
 * channel from the selected users and hides the panel.
 */
using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.App.Screens.Game.Chat.Components;
using SelviVio.Runtime.App.Services.Search.Subviews;
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Services.PhotonChat;
using SelviVio.Runtime.Core.Subviews;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;

namespace SelviVio.Runtime.App.Screens.Game.Chat.Subviews
{
    public class CreateChannelSubview : BaseTopSubview
    {
        [SerializeField] private Button _buttonNext;
        [SerializeField] private TMP_InputField _inputFieldChannelName;
        [SerializeField] private UserItem _itemPrefab;
        [SerializeField] private ScrollRect _scrollRect;
        [FormerlySerializedAs("_searchPerformer")]
        [SerializeField] private SearchSubview _searchSubview;
        private readonly List<UserItem> _userItems = new();

        protected override void OnEnable()
        {
            base.OnEnable();

            _buttonNext.onClick.AddListener(NextHandler);
            _inputFieldChannelName.text = string.Empty;
            _inputFieldChannelName.caretPosition = 0;

            _searchSubview.OnSearchSuccess += AddItemIfNotExist;
            _searchSubview.OnSearchValueChanged += SearchValueChangedHandler;
            _searchSubview.ResetSearch();
            ReleaseItems();
            AddItem(UsersModel.CurrentUserId, true);
        }
        protected override void OnDisable()
        {
            base.OnDisable();
            _buttonNext.onClick.RemoveListener(NextHandler);
            _searchSubview.OnSearchSuccess -= AddItemIfNotExist;
            _searchSubview.OnSearchValueChanged -= SearchValueChangedHandler;
        }

        private void SearchValueChangedHandler(string value) => ReleaseUnselected();

        private void ReleaseItems()
        {
            _userItems.ReleaseAndClear(_itemPrefab, _scrollRect.content);
        }

        /// <summary>
        /// Unselected items are returned to the pool first and only then removed from the list,
        /// both by the same predicate.
        /// </summary>
        private void ReleaseUnselected()
        {
            foreach (var item in _userItems.FindAll(UserItem.PredicateUnselected))
                item.Release(_itemPrefab, _scrollRect.content);

            _userItems.RemoveAll(UserItem.PredicateUnselected);
        }

        /// <summary>
        /// Keeps the same user from appearing twice when several searches return it.
        /// </summary>
        private void AddItemIfNotExist(int userId)
        {
            if (IsItemNotExistFor(userId)) AddItem(userId, false);
        }

        private bool IsItemNotExistFor(int userId)
        {
            return !_userItems.Exists(i => i.UserId == userId);
        }

        private void AddItem(int userId, bool isOwn)
        {
            var item = _itemPrefab.Get(_scrollRect.content);
            item.Set(userId, isOwn);
            _userItems.Add(item);
        }

        private void NextHandler()
        {
            if (InputFieldsUtil.ValidateChatName(_inputFieldChannelName))
            {
                var channelName = _inputFieldChannelName.text;
                // The user id sequence is a deferred LINQ query over the items, enumerated only
                // when the channel service consumes it.
                var userIds = _userItems.Where(UserItem.FuncSelected).Select(u => u.UserId);
                PhotonChatService.CreateVisibleUsersChannel(channelName, UsersModel.CurrentUserId, userIds);
                Hide();
            }
        }
    }
}
