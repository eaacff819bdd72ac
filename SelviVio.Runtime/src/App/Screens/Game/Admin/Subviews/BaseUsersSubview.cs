/*
 * Lists users returned by a search subview and keeps one pooled row per result. Each user id from
 * OnSearchSuccess becomes a row wired to the subclass's HandleItemClicked, and any change of the
 * search text sends every row back to the pool, so each search starts from an empty list.
 * Subclasses call UpdateViewFor to redraw one user's row.
 */
using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.App.Screens.Game.Admin.Components;
using SelviVio.Runtime.App.Services.Search.Subviews;
using UnityEngine;
using UnityEngine.Serialization;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;

namespace SelviVio.Runtime.App.Screens.Game.Admin.Subviews
{
    public abstract class BaseUsersSubview<T> : BaseAdminSubview where T : BaseUserItem
    {
        [FormerlySerializedAs("_searchPerformer")]
        [SerializeField]
        protected SearchSubview _searchSubview;
        [SerializeField]
        private Transform _itemsContainer;
        [SerializeField]
        private T _itemPrefab;
        private readonly List<T> _items = new List<T>();

        protected override void Awake()
        {
            base.Awake();
            // Subscribed in Awake, so once per object lifetime.
            _searchSubview.OnSearchValueChanged += SearchValueChangedHandler;
            _searchSubview.OnSearchSuccess += AddItem;
        }

        protected abstract void HandleItemClicked(int userId);

        protected virtual void UpdateViewFor(int userId)
        {
            // The first row with this id is refreshed; if the user is not listed, nothing happens.
            var item = _items.FirstOrDefault(i => i.UserId == userId);
            item?.UpdateView();
        }

        protected void AddItem(int userId)
        {
            var item = PoolPrefabs.Get(_itemPrefab, _itemsContainer);
            // The row gets HandleItemClicked as its click callback before it is drawn.
            item.Set(userId, HandleItemClicked);
            item.UpdateView();
            _items.Add(item);
        }

        protected void ReleaseItems()
        {
            _items.ReleaseAndClear(_itemPrefab, _itemsContainer);
        }

        private void SearchValueChangedHandler(string _)
        {
            ReleaseItems();
        }
    }
}
