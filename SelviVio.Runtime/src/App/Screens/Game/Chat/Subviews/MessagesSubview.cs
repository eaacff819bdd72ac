/*
 * Shows the selected chat channel's messages as pooled MessageItem rows inside a ScrollRect. The
 * rows are rebuilt from PhotonChatService on enable, on channel selection and on any sanctions
 * change. New messages in the selected channel are appended one by one. All rows are released when
 * that channel's messages are removed or the view is disabled. Senders under sanctions are
 * filtered out message by message. The send button only raises OnWantSendMessage.
 */
using System;
using System.Collections.Generic;
using SelviVio.Runtime.App.Screens.Game.Chat.Components;
using SelviVio.Runtime.Core.Services.PhotonChat;
using SelviVio.Runtime.Core.Services.PhotonChat.Model.Data;
using SelviVio.Runtime.Core.Services.PhotonChat.Model.Data.Messages;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.VO;
using SelviVio.Runtime.Core.Subviews;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;
using PrinoNo.UILib.Runtime.Model.Utils;

namespace SelviVio.Runtime.App.Screens.Game.Chat.Subviews
{
    public class MessagesSubview : BaseMiddleSubview
    {
        public event Action OnWantSendMessage = () => { };
        /// <summary>
        /// ScrollRect normalized y runs from 1 at the top to 0 at the bottom, so a value below 0.2
        /// means the view sits in the lowest fifth of its range.
        /// </summary>
        private const float MaxPositionToApplyScroll = 0.2f;

        [SerializeField] private Button _buttonSendMessage;
        [SerializeField] private MessageItem _itemPrefab;
        [SerializeField] private ScrollRect _scrollRect;

        private readonly List<MessageItem> _messageItems = new List<MessageItem>();

        protected override void OnEnable()
        {
            base.OnEnable();
            AddHandlers();
            RecreateMessages();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            RemoveHandlers();
            // Releasing on disable means each re-enable starts RecreateMessages from an empty
            // list.
            ReleaseItems();
        }

        private void AddHandlers()
        {
            // The button calls the event's current handlers, and RemoveHandlers removes the same
            // listener whatever was added to OnWantSendMessage in between.
            _buttonSendMessage.onClick.AddListener(SendMessageButtonHandler);
            PhotonChatService.OnChannelSelected += ChannelSelectedHandler;
            PhotonChatService.OnMessagesRemoved += MessagesRemovedHandler;
            PhotonChatService.OnVisibleMessageAdded += MessageAddedHandler;
            UsersModel.OnSanctionsChanged += SanctionsChangedHandler;
        }

        private void AddItem(VisibleMessageData message)
        {
            MessageItem item = PoolPrefabs.Get(_itemPrefab, _scrollRect.content);
            item.Set(message);
            _messageItems.Add(item);
            RemoveOldItemsIfNeed();
        }

        private void AddItemIfNeed(VisibleMessageData message)
        {
            if (PhotonChatService.IsNotUnderSanctions(message))
            {
                AddItem(message);
            }
        }

        private void AddItems()
        {
            foreach (VisibleMessageData message in PhotonChatService.GetMessages(PhotonChatService.SelectedChannel))
            {
                AddItemIfNeed(message);
            }
        }

        private void AddItemsIfNeed()
        {
            if (PhotonChatService.SelectedChannel != null)
            {
                AddItems();
                MoveScrollToEnd();
            }
        }

        private void SendMessageButtonHandler()
        {
            OnWantSendMessage.Invoke();
        }

        private void ChannelSelectedHandler()
        {
            // A null selection means no channel is open, so the subview hides itself instead of
            // rebuilding.
            if (PhotonChatService.SelectedChannel != null)
            {
                RecreateMessages();
            }
            else
            {
                Hide();
            }
        }

        private void MessageAddedHandler(VisibleChannel channel, VisibleMessageData message)
        {
            if (PhotonChatService.SelectedChannel == channel)
            {
                AddItemIfNeed(message);
                // Auto-scroll happens only when the view is already near the bottom, so reading
                // older messages is not interrupted by each arrival.
                MoveScrollToEndIfNearEnd();
            }
        }

        private void MessagesRemovedHandler(VisibleChannel channel)
        {
            if (PhotonChatService.SelectedChannel == channel)
            {
                // This only clears rows; nothing is re-added until the next message, selection or
                // sanctions change.
                ReleaseItems();
            }
        }

        private void MoveScrollToEnd()
        {
            UIUtil.ScrollAfterFrames(_scrollRect, this);
        }

        private void MoveScrollToEndIfNearEnd()
        {
            if (_scrollRect.normalizedPosition.y < MaxPositionToApplyScroll)
            {
                MoveScrollToEnd();
            }
        }

        private void RecreateMessages()
        {
            ReleaseItems();
            // Rows are released first so a rebuild does not duplicate rows already shown.
            AddItemsIfNeed();
        }

        private void ReleaseItems()
        {
            PoolPrefabs.ReleaseAndClear(_messageItems, _itemPrefab, _scrollRect.content);
        }

        private void RemoveHandlers()
        {
            _buttonSendMessage.onClick.RemoveListener(SendMessageButtonHandler);
            PhotonChatService.OnChannelSelected -= ChannelSelectedHandler;
            PhotonChatService.OnMessagesRemoved -= MessagesRemovedHandler;
            PhotonChatService.OnVisibleMessageAdded -= MessageAddedHandler;
            UsersModel.OnSanctionsChanged -= SanctionsChangedHandler;
        }

        private void RemoveOldItemsIfNeed()
        {
            // Keeps the row count at or below the channel's stored message count by dropping the
            // oldest rows from the front. For example, 51 rows against 50 stored messages releases
            // the one row at index 0. When sanctions filtered some messages out, the difference is
            // zero or negative and nothing is released.
            int numItemsToRemove = _messageItems.Count - PhotonChatService.GetNumMessages(PhotonChatService.SelectedChannel);

            if (numItemsToRemove > 0)
            {
                PoolPrefabs.ReleaseRange(0, numItemsToRemove, _messageItems, _itemPrefab, _scrollRect.transform);
            }
        }

        private void SanctionsChangedHandler(int _, SanctionsInfo __)
        {
            // Which user changed and what the sanctions are both go unused; the whole list is
            // rebuilt so the filter is applied again to every message.
            RecreateMessages();
        }
    }
}
