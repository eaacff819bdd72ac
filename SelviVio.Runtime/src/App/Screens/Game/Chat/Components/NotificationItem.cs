/*
 * Shows one pop-up chat notification: the sender's name via BadgeUtil and a message preview from
 * MessageUtil. The channel is kept so that clicking the item selects it in PhotonChatService.
 */
using SelviVio.Runtime.App.Screens.Game.Chat.Utils;
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.Core.Services.Loading.Components;
using SelviVio.Runtime.Core.Services.PhotonChat;
using SelviVio.Runtime.Core.Services.PhotonChat.Model.Data;
using SelviVio.Runtime.Core.Services.PhotonChat.Model.Data.Messages;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.App.Screens.Game.Chat.Components
{
    public class NotificationItem : MonoBehaviour
    {
        [SerializeField] private Button _button;
        [SerializeField] private LoadingHelperUI _loadingHelper;
        [SerializeField] private TMP_Text _textName;
        [SerializeField] private TMP_Text _textMessage;

        private VisibleChannel _channel;

        public void Set(VisibleChannel channel, VisibleMessageData data)
        {
            // Only the channel is stored; the message data is used for display and then dropped.
            _channel = channel;
            BadgeUtil.Set(data.SenderUserId, _textName, null, false, _loadingHelper);
            MessageUtil.SetPreview(data, _textMessage);
        }

        private void Awake()
        {
            _button.onClick.AddListener(ButtonHandler);
        }

        private void ButtonHandler()
        {
            // Selecting the channel is the only action; the notification item itself is not
            // removed here.
            PhotonChatService.SelectChannel(_channel);
        }
    }
}
