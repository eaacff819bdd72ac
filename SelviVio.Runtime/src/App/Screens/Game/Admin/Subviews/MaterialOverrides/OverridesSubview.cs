/*
 * Admin panel for the server-shared material override data. On enable it syncs the active toggle,
 * shows loading and waits on the data's texture URLs before it builds one pooled item per
 * override. Reset fetches the shared data from Firebase, sets its version one above the local copy
 * and hands it to the shared model. Send pushes the local data to the server. Removing an item
 * edits the overrides list in place and rebuilds the items, and selecting an item raises OnSelect.
 * Disabling releases the items, the handlers and the pending wait.
 */
using System;
using System.Collections.Generic;
using SelviVio.Runtime.App.Modules.MaterialOverrides;
using SelviVio.Runtime.App.Modules.MaterialOverrides.Model.Data;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Shared;
using SelviVio.Runtime.Core.Services.Firebase;
using SelviVio.Runtime.Core.Services.Loading;
using SelviVio.Runtime.Core.Subviews;
using SelviVio.Runtime.Core.Systems.Communication;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Common;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;
using PrinoNo.FirebaseLib.Runtime.Model.Enumerations;
using PrinoNo.UILib.Runtime.Components.Helpers;

namespace SelviVio.Runtime.App.Screens.Game.Admin.Subviews.MaterialOverrides
{
    public class OverridesSubview : BaseSubview
    {
        [SerializeField] private Button _buttonReset;
        [SerializeField] private Button _buttonSend;
        [SerializeField] private Transform _container;
        [SerializeField] private MaterialOverrideItem _itemPrefab;
        [SerializeField] private Toggle _toggleIsActive;
        private readonly List<MaterialOverrideItem> _items = new();

        public event Action<MaterialSerializedData> OnSelect = _ => { };

        /// <summary>
        /// Fetched from the shared model on each access, so the handlers work on whatever object
        /// the model holds at that moment.
        /// </summary>
        private static MaterialOverridesData Data => SharedModel.GetOrInitServer<MaterialOverridesData>(DataIds.MaterialOverrides);

        /// <summary>
        /// Writes straight into the shared data; nothing reaches the server until Send.
        /// </summary>
        private static void ToggleHandler(bool value) => Data.IsActive = value;

        private static void SendHandler()
        {
            Loading.ShowMinimal(3);
            CommunicationSystem.SendServerShared(Data, PopupsUtil.ProcessSuccess, PopupsUtil.ProcessFail);
        }

        private void OnEnable()
        {
            // The first refresh runs before the handlers are attached, and the toggle is set
            // without notify, so it does not write back into Data.
            UpdateView(Data);
            AddHandlers();
        }

        private void Start() => _itemPrefab.gameObject.SetActive(false);

        private void OnDisable()
        {
            ReleaseItems();
            RemoveHandlers();
            // Cancels the pending wait so UpdateItems cannot rebuild items after the subview is
            // hidden.
            LoadingService.StopWaiting(UpdateItems);
            MaterialOverridesModule.EnsureMaterialOverrides(false);
        }

        private void AddHandlers()
        {
            _buttonReset.onClick.AddListener(ResetHandler);
            _buttonSend.onClick.AddListener(SendHandler);
            _toggleIsActive.onValueChanged.AddListener(ToggleHandler);
            SharedModel.DataEvents.AddHandler<MaterialOverridesData>(UpdateView);
        }

        private void RemoveHandlers()
        {
            _buttonReset.onClick.RemoveListener(ResetHandler);
            _buttonSend.onClick.RemoveListener(SendHandler);
            _toggleIsActive.onValueChanged.RemoveListener(ToggleHandler);
            SharedModel.DataEvents.RemoveHandler<MaterialOverridesData>(UpdateView);
        }

        private void ResetHandler()
        {
            Loading.ShowMinimal(3);
            FirebaseService.GetShared<MaterialOverridesData>(6, LoadSuccessHandler, PopupsUtil.ProcessFail);
        }

        private void LoadSuccessHandler(MaterialOverridesData data)
        {
            Loading.Hide();

            // The fetched copy gets a version one above the local data before it is passed to
            // SharedModel.Handle; for example, local version 4 gives 5.
            data.Version = Data.Version + 1;
            SharedModel.Handle(data);
            UpdateView(data);
        }

        private void UpdateView(MaterialOverridesData data)
        {
            _toggleIsActive.SetIsOnWithoutNotify(data.IsActive);
            Loading.ShowMinimal(3);
            // The URLs come from Data, not from the argument. UpdateItems is the completion
            // callback for this wait, and texture loading is started only after the wait is
            // registered.
            LoadingService.StartWaiting(Data.TextureUrls, UpdateItems);
            MaterialOverridesModule.LoadOverrideTextures();
        }

        private void UpdateItems()
        {
            // Hides the loading shown in UpdateView, then rebuilds every item from the current
            // overrides.
            Loading.Hide();
            ReleaseItems();
            AddItems();
        }

        private void ReleaseItems() => PoolPrefabs.ReleaseAndClear(_items, _itemPrefab, _container);

        private void AddItems() => Data.Overrides.ForEach(AddItem);

        private void AddItem(Libs.SerializationLib.Model.Data.Common.MaterialSerializedData data)
        {
            var item = PoolPrefabs.Get(_itemPrefab, _container, true);
            item.Set(data, SelectHandler, RemoveHandler);
            _items.Add(item);
        }

        private void RemoveHandler(MaterialOverrideItem item)
        {
            // Removes by the item's data from the shared list; the change stays local until Send.
            Data.Overrides.Remove(item.Data);
            MaterialOverridesModule.EnsureMaterialOverrides(false);
            UpdateItems();
        }

        private void SelectHandler(MaterialOverrideItem item) => OnSelect.Invoke(item.Data);
    }
}
