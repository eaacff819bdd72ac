/*
 * Fills one chat row from a message. The sender's name is shown through BadgeUtil. A text message
 * then shows its text, while a location message shows a teleport button instead. Every call marks
 * the message read and flags chat notifications dirty. Clicking the name asks UsersModel to
 * interact with the sender, and clicking the location button dispatches a teleport request with
 * the stored location.
 */
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.Core.Services.Loading.Components;
using SelviVio.Runtime.Core.Services.PhotonChat;
using SelviVio.Runtime.Core.Services.PhotonChat.Model.Data;
using SelviVio.Runtime.Core.Services.PhotonChat.Model.Data.Messages;
using SelviVio.Runtime.Core.Models.Users;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.App.Screens.Game.Chat.Components
{
    public class MessageItem : MonoBehaviour
    {
        private const string EmojiFormat = "<size=+10>{0}</size>";
        private const string EmptyText = "\n\n";

        [SerializeField] private Button _buttonLocation;
        [SerializeField] private Button _buttonUser;
        [SerializeField] private LoadingHelperUI _loadingHelper;
        [SerializeField] private TMP_Text _textMessage;
        [SerializeField] private TMP_Text _textPlayerName;

        private LocationVisibleData _lastLocationMessage;
        private int _senderUserId;

        public void Set(VisibleMessageData message)
        {
            _senderUserId = message.SenderUserId;
            BadgeUtil.Set(message.SenderUserId, _textPlayerName, null, false, _loadingHelper);

            // Other message types match neither case and leave the text field and location button
            // as they were.
            switch (message)
            {
                case TextVisibleData textData:
                    Set(textData);
                    break;
                case LocationVisibleData locationData:
                    Set(locationData);
                    break;
            }

            MarkAsWasRead(message);
        }

        private void Awake()
        {
            _buttonLocation.onClick.AddListener(LocationHandler);
            _buttonUser.onClick.AddListener(UserHandler);
        }

        private void LocationHandler()
        {
            PhotonChatService.DispatchWantTeleport(_lastLocationMessage);
        }

        private static void MarkAsWasRead(VisibleMessageData message)
        {
            message.MarkAsRead();
            PhotonChatService.DispatchNotificationsDirty();
        }

        private void Set(TextVisibleData t)
        {
            // A row can be Set again, so the location button that an earlier location message
            // turned on is switched off here.
            _buttonLocation.gameObject.SetActive(false);
            // Text wrapped in angle brackets is enlarged by the size tag. An example is the
            // "<sprite=3>" that a lone emoji from SendMessageSubview produces.
            bool isEmoji = t.Text.StartsWith("<") && t.Text.EndsWith(">");
            _textMessage.text = isEmoji ? string.Format(EmojiFormat, t.Text) : t.Text;
        }

        private void Set(LocationVisibleData l)
        {
            _lastLocationMessage = l;
            _buttonLocation.gameObject.SetActive(true);
            // Two line breaks give the row a blank body beside the location button.
            _textMessage.text = EmptyText;
        }

        private void UserHandler()
        {
            UsersModel.HandleWantInteractWith(_senderUserId);
        }
    }
}
