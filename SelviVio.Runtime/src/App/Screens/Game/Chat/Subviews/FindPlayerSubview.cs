/*
 * Lists users found through the search subview as pooled items. Showing the panel resets the
 * search and releases all items. Each search success adds one item, marked as own when it is the
 * current user, and any change to the search text releases the whole list so only results for the
 * new text remain.
 */
using System.Collections.Generic;
using SelviVio.Runtime.App.Screens.Game.Chat.Components;
using SelviVio.Runtime.App.Services.Search.Subviews;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Subviews;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;

namespace SelviVio.Runtime.App.Screens.Game.Chat.Subviews
{
    public class FindPlayerSubview : BaseTopSubview
    {
        [SerializeField] private UserItem _itemPrefab;
        [SerializeField] private ScrollRect _scrollRect;
        [FormerlySerializedAs("_searchPerformer")]
        [SerializeField] private SearchSubview _searchSubview;
        private readonly List<UserItem> _userItems = new();

        protected override void OnEnable()
        {
            base.OnEnable();

            _searchSubview.OnSearchSuccess += SearchSuccessHandler;
            _searchSubview.OnSearchValueChanged += SearchValueChangedHandler;
            _searchSubview.ResetSearch();
            ReleaseItems();
        }
        protected override void OnDisable()
        {
            base.OnDisable();
            _searchSubview.OnSearchSuccess -= SearchSuccessHandler;
            _searchSubview.OnSearchValueChanged -= SearchValueChangedHandler;
        }

        private void ReleaseItems()
        {
            _userItems.ReleaseAndClear(_itemPrefab, _scrollRect.content);
        }

        private void SearchSuccessHandler(int userId)
        {
            // Items come from the prefab's pool under the scroll content and are tracked in
            // _userItems so ReleaseItems can return them later.
            var item = _itemPrefab.Get(_scrollRect.content);
            var isOwn = UsersModel.CurrentUserId == userId;
            item.Set(userId, isOwn);
            _userItems.Add(item);
        }

        private void SearchValueChangedHandler(string value) =>
            ReleaseItems();
    }
}
