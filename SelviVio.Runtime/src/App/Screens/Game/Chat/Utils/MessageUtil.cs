/*
 * Fills a text component with a message preview: the text of text messages, and empty for every
 * other message type.
 */
using SelviVio.Runtime.Core.Services.PhotonChat.Model.Data.Messages;
using TMPro;

namespace SelviVio.Runtime.App.Screens.Game.Chat.Utils
{
    public static class MessageUtil
    {
        public static void SetPreview(VisibleMessageData data, TMP_Text text)
        {
            text.text = string.Empty;
            if (data is TextVisibleData textData) text.text = textData.Text;
        }
    }
}
