/*
 * Chat input panel that sends typed text, emoji picks and the player's current location to the
 * selected channel through PhotonChatService. Enter sends, and Ctrl or Cmd with Enter inserts a
 * line break. The emoji panel opens from its button and closes from its background. On each enable
 * the field is cleared, the emoji panel is hidden and the input is focused except on mobile. The
 * send, location and emoji-button listeners are added on enable and removed on disable.
 */
using System.Collections.Generic;
using SelviVio.Runtime.Core.Services.PhotonChat;
using SelviVio.Runtime.Core.Services.PhotonChat.Model.Data.Messages;
using SelviVio.Runtime.Core.Models.Local;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Subviews;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.UILib.Runtime.Model.Utils;

namespace SelviVio.Runtime.App.Screens.Game.Chat.Subviews
{
    public class SendMessageSubview : BaseTopSubview
    {
        private const int MaxSymbols = 255;

        [SerializeField] private Button _buttonEmoji;
        [SerializeField] private Button _buttonEmojiBackground;
        [SerializeField] private Button _buttonLocation;
        [SerializeField] private Button _buttonSend;
        [SerializeField] private List<Button> _buttonsEmoji;
        [SerializeField] private GameObject _gameObjectEmojiPanel;
        [SerializeField] private TMP_InputField _inputMessage;

        protected override void Awake()
        {
            base.Awake();
            InitEmojiHandlers();
            // characterLimit caps typing at 255, and the same cap is applied again when sending.
            _inputMessage.characterLimit = MaxSymbols;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            _buttonSend.onClick.AddListener(SendMessageIfNotEmpty);
            _buttonLocation.onClick.AddListener(LocationHandler);
            _buttonEmoji.onClick.AddListener(ShowEmojiPanel);
            _inputMessage.text = string.Empty;
            HideEmojiPanel();
            SelectInputIfNotMobile();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            _buttonSend.onClick.RemoveListener(SendMessageIfNotEmpty);
            _buttonLocation.onClick.RemoveListener(LocationHandler);
            _buttonEmoji.onClick.RemoveListener(ShowEmojiPanel);
        }

        protected override void ProcessKeysInput()
        {
            // Base key handling runs first, then Return is checked.
            base.ProcessKeysInput();

            if (Input.GetKeyDown(KeyCode.Return))
            {
                HandleEnterKeyDown();
            }
        }

        private void AddEmojiOrSend(int emojiIndex)
        {
            // Emoji index i becomes a sprite tag; for example, index 3 becomes "<sprite=3>", which
            // MessageItem enlarges when it is the whole message.
            string emojiCode = string.Format("<sprite={0}>", emojiIndex);
            _inputMessage.text += emojiCode;

            // Equal lengths mean the field was empty before, so a single emoji is sent at once as
            // its own message. By contrast, "hi" followed by emoji 3 stays in the field on
            // desktop, while on mobile every pick sends.
            if (_inputMessage.text.Length == emojiCode.Length || ApplicationUtil.IsMobile)
            {
                HideEmojiPanel();
                SendMessageIfNotEmpty();
            }
        }

        private void HandleEnterKeyDown()
        {
            if (InputUtil.IsAnyKey(KeyCode.LeftControl, KeyCode.RightControl, KeyCode.LeftCommand, KeyCode.RightCommand))
            {
                // The line break goes in at the caret's string position, then the caret moves to
                // the end of the text.
                _inputMessage.text = _inputMessage.text.Insert(_inputMessage.stringPosition, "\n");
                _inputMessage.MoveTextEnd(false);
            }
            else
            {
                SendMessageIfNotEmpty();
            }
        }

        private void HideEmojiPanel()
        {
            ShowHideEmojiPanel(false);
        }

        private void InitEmojiHandlers()
        {
            _buttonEmoji.onClick.AddListener(ShowEmojiPanel);
            _buttonEmojiBackground.onClick.AddListener(HideEmojiPanel);

            for (int i = 0; i < _buttonsEmoji.Count; i++)
            {
                // The per-iteration copy gives each button's lambda its own index instead of the
                // single loop variable shared by all iterations.
                int emojiIndex = i;
                _buttonsEmoji[i].onClick.AddListener(() => { AddEmojiOrSend(emojiIndex); });
            }
        }

        private static void LocationHandler()
        {
            // The location is read before the channel check; without a selected channel nothing is
            // sent.
            RoomAreaData location = UsersModel.CurrentRoomArea;

            if (PhotonChatService.SelectedChannel != null)
            {
                var data = new LocationVisibleData
                {
                    DefaultRoomId = location.RoomId,
                    DefaultAreaIndex = location.AreaIndex
                };

                PhotonChatService.SendVisible(PhotonChatService.SelectedChannel, data);
            }
        }

        private void SelectInputIfNotMobile()
        {
            UIUtil.SelectAfterFramesIfNotMobile(_inputMessage, this);
        }

        private void SendMessageIfNotEmpty()
        {
            // Trimming makes whitespace-only input count as empty, so it sends nothing.
            string message = _inputMessage.text.Trim();

            if (PhotonChatService.SelectedChannel != null && message.Length > 0)
            {
                // Text longer than 255 symbols is cut to its first 255, so a 300-symbol message
                // sends symbols 0 to 254.
                message = message.Length <= MaxSymbols ? message : message.Substring(0, MaxSymbols);

                PhotonChatService.SendVisible(PhotonChatService.SelectedChannel,
                    new TextVisibleData { Text = message });

                // After a send the field is cleared and refocused for the next message.
                _inputMessage.text = string.Empty;
                SelectInputIfNotMobile();
            }
        }

        private void ShowEmojiPanel()
        {
            ShowHideEmojiPanel(true);
        }

        private void ShowHideEmojiPanel(bool toShow)
        {
            _gameObjectEmojiPanel.gameObject.SetActive(toShow);
        }
    }
}
