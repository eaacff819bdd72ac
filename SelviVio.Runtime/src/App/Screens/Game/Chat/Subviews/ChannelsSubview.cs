/*
 * Shows the chat channel list as a dropdown that can be minimized or maximized, keeps it in sync
 * with PhotonChatService, and turns user choices back into channel selections or create-channel
 * and find-player requests. The dropdown holds optional fixed entries first (create chat, then
 * find player, per ChatConfig), followed by one entry per visible channel in VisibleChannels
 * order, so dropdown values and channel indices differ by ChannelsStartIndex. The list is rebuilt
 * whenever notifications, visible channels or localization change, and its value is re-synced
 * whenever the selected channel changes. Maximizing selects a channel if one exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Modules.Localization;
using SelviVio.Runtime.Core.Services.PhotonChat;
using SelviVio.Runtime.Core.Services.PhotonChat.Model.Configs;
using SelviVio.Runtime.Core.Services.PhotonChat.Model.Data;
using SelviVio.Runtime.Core.Subviews;
using SelviVio.Runtime.Libs.InputLib.Modules.Input;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.AssFramework.Runtime.App.Modules.Config;
using PrinoNo.CoreLib.Runtime.Components.Activators;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.UILib.Runtime.Model.Utils;

namespace SelviVio.Runtime.App.Screens.Game.Chat.Subviews
{
    public class ChannelsSubview : BaseHudSubview
    {
        public enum Mode
        {
            Minimized,
            Maximized
        }

        /// <summary>
        /// Scratch list shared by all instances; it is cleared and refilled on each rebuild before
        /// being handed to the dropdown.
        /// </summary>
        private static readonly List<TMP_Dropdown.OptionData> Options = new();

        [SerializeField] private GameObjectsActivator _activatorMaximizedMode;
        [SerializeField] private Button _buttonChannel;
        [SerializeField] private Button _buttonCreateChat;
        [SerializeField] private Button _buttonFindPlayer;
        [SerializeField] private Button _buttonMode;
        [SerializeField] private TMP_Dropdown _dropdown;
        [SerializeField] private Mode _mode;
        [SerializeField] private Sprite _spriteCreateChat;
        [SerializeField] private Sprite _spriteFindPlayer;
        [SerializeField] private Sprite _spriteNotification;

        /// <summary>
        /// Dropdown value of the first channel entry. With both config flags set, create chat is 0,
        /// find player is 1 and channels start at 2; with only find player set, it sits at 0 and
        /// channels start at 1.
        /// </summary>
        private static int ChannelsStartIndex => FindPlayerIndex + (Config._addFindPlayerToDropdown ? 1 : 0);
        private static int FindPlayerIndex => Config._addCreateChannelToDropdown ? 1 : 0;

        private static ChatConfig Config => ConfigModule.GetConfig<ChatConfig>();

        /// <summary>
        /// Does nothing when the mode is unchanged, so the OnEnable call to Minimized leaves the
        /// activator untouched if the serialized mode is already Minimized. Without an activator
        /// the mode is still recorded, but neither the visuals nor the channel selection change.
        /// </summary>
        public void ChangeMode(Mode mode)
        {
            if (_mode != mode)
            {
                _mode = mode;

                if (_activatorMaximizedMode != null)
                {
                    _activatorMaximizedMode.PerformActivateDeactivate(_mode == Mode.Maximized);
                    if (_mode == Mode.Maximized) TrySelectChannel();
                }
            }
        }

        public event Action OnWantCreateChannel = delegate { };
        public event Action OnWantFindPlayer = delegate { };

        protected override void OnEnable()
        {
            base.OnEnable();

            AddHandlers();
            ChangeMode(Mode.Minimized);
            UpdateChannelButtonState();
            UpdateDropdown();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            RemoveHandlers();
        }

        /// <summary>
        /// The C key toggles the mode only when a mode button is assigned, and ToggleModeIfCan
        /// further requires HUD UI mode.
        /// </summary>
        protected override void ProcessKeysInput()
        {
            if (Input.GetKeyDown(KeyCode.C) && _buttonMode != null) ToggleModeIfCan();
        }

        private static void AddLocalizedOption(string id, Sprite sprite)
        {
            AddOption(LocalizationModule.GetLocalizationFor(id), sprite);
        }

        private static void AddOption(string text, Sprite sprite)
        {
            var data = UIUtil.GetDropdownOption(text, sprite);
            Options.Add(data);
        }

        /// <summary>
        /// Keeps the current selection, otherwise falls back to the first visible channel; with no
        /// visible channels nothing is selected.
        /// </summary>
        private static void TrySelectChannel()
        {
            var channel = PhotonChatService.SelectedChannel ??
                          PhotonChatService.VisibleChannels.FirstOrDefault();
            if (channel != null) PhotonChatService.SelectChannel(channel);
        }

        private void AddHandlers()
        {
            AddUIHandlers();

            PhotonChatService.OnChannelSelected += ChannelSelectedHandler;
            PhotonChatService.OnNotificationsDirty += UpdateDropdown;
            PhotonChatService.OnVisibleChannelsChanged += UpdateDropdown;

            InputModule.OnUIModeChanged += UpdateChannelButtonState;
            LocalizationModule.OnLocalizationChanged += UpdateDropdown;
        }

        private void RemoveHandlers()
        {
            RemoveUIHandlers();

            PhotonChatService.OnChannelSelected -= ChannelSelectedHandler;
            PhotonChatService.OnNotificationsDirty -= UpdateDropdown;
            PhotonChatService.OnVisibleChannelsChanged -= UpdateDropdown;

            InputModule.OnUIModeChanged -= UpdateChannelButtonState;
            LocalizationModule.OnLocalizationChanged -= UpdateDropdown;
        }

        private void AddUIHandlers()
        {
            _dropdown.onValueChanged.AddListener(DropdownHandler);
            if (_buttonCreateChat != null) _buttonCreateChat.onClick.AddListener(CreateChatButtonHandler);
            if (_buttonFindPlayer != null) _buttonFindPlayer.onClick.AddListener(FindPlayerButtonHandler);
            if (_buttonChannel != null) _buttonChannel.onClick.AddListener(TrySelectChannel);
            if (_buttonMode != null) _buttonMode.onClick.AddListener(ToggleModeIfCan);
        }

        private void RemoveUIHandlers()
        {
            _dropdown.onValueChanged.RemoveListener(DropdownHandler);
            if (_buttonCreateChat != null) _buttonCreateChat.onClick.RemoveListener(CreateChatButtonHandler);
            if (_buttonFindPlayer != null) _buttonFindPlayer.onClick.RemoveListener(FindPlayerButtonHandler);
            if (_buttonChannel != null) _buttonChannel.onClick.RemoveListener(TrySelectChannel);
            if (_buttonMode != null) _buttonMode.onClick.RemoveListener(ToggleModeIfCan);
        }

        private void CreateChatButtonHandler()
        {
            OnWantCreateChannel.Invoke();
        }

        private void FindPlayerButtonHandler()
        {
            OnWantFindPlayer.Invoke();
        }

        private void ChannelSelectedHandler()
        {
            UpdateDropdownValue();
            UpdateChannelButtonState();
        }

        /// <summary>
        /// Maps a dropdown value back to a channel index, e.g. value 3 with both fixed entries
        /// gives channel 1. For a fixed entry the index is negative, and SelectChannel receives
        /// whatever GetOrDefault returns for it; the create or find event is raised after that
        /// call.
        /// </summary>
        private void DropdownHandler(int value)
        {
            var index = value - ChannelsStartIndex;
            var channel = PhotonChatService.VisibleChannels.GetOrDefault(index);
            PhotonChatService.SelectChannel(channel);

            if (Config._addCreateChannelToDropdown && value == 0) OnWantCreateChannel.Invoke();
            else if (Config._addFindPlayerToDropdown && value == FindPlayerIndex) OnWantFindPlayer.Invoke();
        }

        private void UpdateChannelButtonState()
        {
            if (_buttonChannel != null)
            {
                // Shown only in HUD UI mode while some channel is selected.
                var isVisible = InputModule.IsHudUIMode && PhotonChatService.SelectedChannel != null;
                _buttonChannel.gameObject.SetActive(isVisible);
            }
        }

        /// <summary>
        /// Options are rebuilt from scratch, so the value must be set again afterwards to point at
        /// the selected channel.
        /// </summary>
        private void UpdateDropdown()
        {
            ResetOptions();
            AddOptions();
            UpdateDropdownValue();
        }

        private void ResetOptions()
        {
            Options.Clear();
            _dropdown.ClearOptions();
        }

        private void AddOptions()
        {
            AddBasicOptions();
            AddChannelsOptions();
            _dropdown.AddOptions(Options);
        }

        private void AddBasicOptions()
        {
            if (Config._addCreateChannelToDropdown) AddLocalizedOption("cht.CreateChat", _spriteCreateChat);
            if (Config._addFindPlayerToDropdown) AddLocalizedOption("cht.FindPlayer", _spriteFindPlayer);
        }

        /// <summary>
        /// Entries are added in VisibleChannels order so that dropdown positions match channel
        /// indices. Public channels show a localized name from ShownNameId, private ones the name
        /// for the channel's UserId, and channels with a notification get the notification sprite.
        /// </summary>
        private void AddChannelsOptions()
        {
            foreach (var channel in PhotonChatService.VisibleChannels)
            {
                var sprite = PhotonChatService.HasNotification(channel) ? _spriteNotification : null;

                if (channel.IsPublic) AddLocalizedOption(channel.ShownNameId, sprite);
                else AddOption(UsersModel.GetName(channel.UserId), sprite);
            }
        }

        /// <summary>
        /// A selected channel that is not visible, or no selection at all, yields -1.
        /// SetValueWithoutNotify keeps this from firing onValueChanged, so DropdownHandler does not
        /// select a channel again.
        /// </summary>
        private void UpdateDropdownValue()
        {
            var channel = PhotonChatService.SelectedChannel;
            var index = PhotonChatService.VisibleChannels.IndexOf(channel);
            var value = index < 0 ? -1 : ChannelsStartIndex + index;
            _dropdown.SetValueWithoutNotify(value);
        }

        private void ToggleModeIfCan()
        {
            if (InputModule.IsHudUIMode) ChangeMode(_mode == Mode.Maximized ? Mode.Minimized : Mode.Maximized);
        }
    }
}
