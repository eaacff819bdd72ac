/*
 * A user button that, after the base click handling, starts a private Photon chat with this item's
 * user.
 */
using SelviVio.Runtime.Core.Components.Items;
using SelviVio.Runtime.Core.Services.PhotonChat;

namespace SelviVio.Runtime.App.Screens.Game.Gameplay.Components
{
  public class PrivateChatButtonItem : BaseUserButtonItem
  {
    protected override void HandleClick()
    {
      base.HandleClick();

      PhotonChatService.StartPrivateChat(UserId);
    }
  }
}
