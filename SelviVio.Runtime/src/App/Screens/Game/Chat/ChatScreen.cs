/*
 * Coordinates the chat screen's subviews with each other and with PhotonChatService while the
 * screen is enabled. Channel list requests open the create-channel and find-player panels, and a
 * channel selection expands the list and brings up the messages panel. Hiding the messages panel
 * collapses the list again, and a private-message request opens the send panel. A teleport request
 * asks LocationsService for the sender's location, and a loading popup callback then teleports the
 * character to the last location the service holds. Subscriptions are made in OnEnable and removed
 * in OnDisable with the same delegates, so the screen reacts to nothing while disabled.
 */
using SelviVio.Runtime.App.Modules.Character;
using SelviVio.Runtime.App.Screens.Game.Chat.Subviews;
using SelviVio.Runtime.App.Services.Locations;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using SelviVio.Runtime.App.Subviews.Popups.Loading;
using SelviVio.Runtime.Core.Services.PhotonChat;
using SelviVio.Runtime.Core.Services.PhotonChat.Model.Data.Messages;
using UnityEngine;

namespace SelviVio.Runtime.App.Screens.Game.Chat
{
    public class ChatScreen : BaseGameScreen
    {
        /// <summary>
        /// Delay passed to the loading popup that is shown while a teleport location is requested.
        /// </summary>
        private const float LocationDelay = 2.5f;

        [SerializeField] private ChannelsSubview _channelsSubview;
        [SerializeField] private CreateChannelSubview _createChannelSubview;
        [SerializeField] private FindPlayerSubview _findPlayerSubview;
        [SerializeField] private MessagesSubview _messagesSubview;
        [SerializeField] private SendMessageSubview _sendMessageSubview;

        /// <summary>
        /// Static, so it can subscribe to the static PhotonChatService event without an instance.
        /// The teleport is not done here: it is handed to the popup as a callback, and that
        /// callback reads LastRoomId and LastAreaIndex when it runs, not at request time.
        /// </summary>
        private static void WantTeleportHandler(LocationVisibleData data)
        {
            LocationsService.RequestLocation(data.SenderUserId, data.DefaultAreaIndex, data.DefaultRoomId);
            Loading.Show("cmn.Searching...", LocationDelay, TeleportLastLocation, LoadingPopupSubview.Mode.Transparent);
        }

        private static void TeleportLastLocation()
        {
            CharacterModule.TeleportMe(LocationsService.LastRoomId, LocationsService.LastAreaIndex);
        }

        private void OnEnable() => AddHandlers();
        private void OnDisable() => RemoveHandlers();

        private void AddHandlers()
        {
            _channelsSubview.OnWantCreateChannel += _createChannelSubview.Show;
            _channelsSubview.OnWantFindPlayer += _findPlayerSubview.Show;
            _messagesSubview.OnHide += MessagesSubviewHideHandler;
            _messagesSubview.OnWantSendMessage += _sendMessageSubview.Show;

            PhotonChatService.OnChannelSelected += ChannelSelectedHandler;
            PhotonChatService.OnWantPrivate += WantPrivateHandler;
            PhotonChatService.OnWantTeleport += WantTeleportHandler;
        }

        private void RemoveHandlers()
        {
            _channelsSubview.OnWantCreateChannel -= _createChannelSubview.Show;
            _channelsSubview.OnWantFindPlayer -= _findPlayerSubview.Show;
            _messagesSubview.OnHide -= MessagesSubviewHideHandler;
            _messagesSubview.OnWantSendMessage -= _sendMessageSubview.Show;

            PhotonChatService.OnChannelSelected -= ChannelSelectedHandler;
            PhotonChatService.OnWantPrivate -= WantPrivateHandler;
            PhotonChatService.OnWantTeleport -= WantTeleportHandler;
        }

        private void ChannelSelectedHandler()
        {
            if (PhotonChatService.SelectedChannel != null) ShowMessagesSubviews();
        }

        private void MessagesSubviewHideHandler()
        {
            _channelsSubview.ChangeMode(ChannelsSubview.Mode.Minimized);
        }

        private void ShowMessagesSubviews(bool showSend = false)
        {
            _channelsSubview.ChangeMode(ChannelsSubview.Mode.Maximized);
            _createChannelSubview.Hide();
            _findPlayerSubview.Hide();
            _messagesSubview.Show();

            if (showSend) _sendMessageSubview.Show();
        }

        private void WantPrivateHandler(int userId)
        {
            _sendMessageSubview.Show();
        }
    }
}
