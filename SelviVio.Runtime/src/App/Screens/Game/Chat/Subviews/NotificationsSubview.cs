/*
 * Drives two HUD chat elements: a badge showing whether there are unread notifications and how
 * many, and a short-lived stack of pooled NotificationItem toasts for incoming messages. Toasts
 * are added only while chat notifications are on and the input is in HUD mode. They are trimmed to
 * _maxNumItems each frame and removed oldest first, one per _itemsDelay seconds. Any UI mode
 * change, or disabling the view, clears them all.
 */
using System.Collections.Generic;
using SelviVio.Runtime.App.Screens.Game.Chat.Components;
using SelviVio.Runtime.Core.Services.PhotonChat;
using SelviVio.Runtime.Core.Services.PhotonChat.Model.Data;
using SelviVio.Runtime.Core.Services.PhotonChat.Model.Data.Messages;
using SelviVio.Runtime.Core.Models.Local;
using SelviVio.Runtime.Core.Subviews;
using SelviVio.Runtime.Libs.InputLib.Modules.Input;
using TMPro;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;

namespace SelviVio.Runtime.App.Screens.Game.Chat.Subviews
{
    public class NotificationsSubview : BaseHudSubview
    {
        [SerializeField] private float _itemsDelay = 2.0f;
        [SerializeField] private GameObject _gameObjectNotifications;
        [SerializeField] private NotificationItem _itemPrefab;
        [SerializeField] private int _maxNumItems = 2;
        [SerializeField] private TMP_Text _textNumNotifications;
        [SerializeField] private Transform _transformContainer;

        private readonly List<NotificationItem> _notificationItems = new List<NotificationItem>();

        /// <summary>
        /// Time at which the oldest toast goes next; each added toast and each timed removal push
        /// it _itemsDelay seconds ahead.
        /// </summary>
        private float _timeToRemove;

        protected override void OnEnable()
        {
            base.OnEnable();
            // Refreshes the badge on enable, because dirty events raised while disabled were not
            // received.
            UpdateNotificationsState();
            PhotonChatService.OnNotificationsDirty += UpdateNotificationsState;
            PhotonChatService.OnVisibleMessageAdded += MessageAddedHandler;
            // Mode changes clear the toasts, and new ones only appear in HUD mode.
            InputModule.OnUIModeChanged += ReleaseItems;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            PhotonChatService.OnNotificationsDirty -= UpdateNotificationsState;
            PhotonChatService.OnVisibleMessageAdded -= MessageAddedHandler;
            InputModule.OnUIModeChanged -= ReleaseItems;
            ReleaseItems();
        }

        protected override void Update()
        {
            ProcessItems();
        }

        private void AddItem(VisibleChannel channel, VisibleMessageData data)
        {
            NotificationItem item = PoolPrefabs.Get(_itemPrefab, _transformContainer);
            item.Set(channel, data);
            _notificationItems.Add(item);
        }

        private void MessageAddedHandler(VisibleChannel channel, VisibleMessageData data)
        {
            if (LocalModel.ShowChatNotifications && InputModule.IsHudUIMode)
            {
                AddItem(channel, data);
                UpdateTimeToRemove();
            }
        }

        private void ProcessItems()
        {
            // With the default limit of 2, a third toast arriving releases the one at index 0 on
            // the next frame.
            int numItemsToRemove = _notificationItems.Count - _maxNumItems;

            if (numItemsToRemove > 0)
            {
                PoolPrefabs.ReleaseRange(0, numItemsToRemove, _notificationItems, _itemPrefab, _transformContainer);
            }

            // Worked timing with a 2 second delay: toasts at t=10 and t=11 set the deadline to 13.
            // The first toast goes at 13, which resets the deadline to 15, and the second goes at
            // 15.
            if (_notificationItems.Count > 0 && Time.time >= _timeToRemove)
            {
                UpdateTimeToRemove();
                PoolPrefabs.Release(_notificationItems[0], _itemPrefab, _transformContainer);
                _notificationItems.RemoveAt(0);
            }
        }

        private void ReleaseItems()
        {
            PoolPrefabs.ReleaseAndClear(_notificationItems, _itemPrefab, _transformContainer);
        }

        private void UpdateNotificationsState()
        {
            _gameObjectNotifications.SetActive(PhotonChatService.HasNotification());

            // The count text is optional and is written only while the badge is visible.
            if (_textNumNotifications != null && _gameObjectNotifications.activeSelf)
            {
                _textNumNotifications.text = PhotonChatService.GetNumNotifications().ToString();
            }
        }

        private void UpdateTimeToRemove()
        {
            _timeToRemove = Time.time + _itemsDelay;
        }
    }
}
