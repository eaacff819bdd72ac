/*
 * A button item whose click only asks CommunicationModel to dispatch the start-broadcast control,
 * with no confirmation or state of its own.
 */
using SelviVio.Runtime.Core.Models.Communication;
using PrinoNo.UILib.Runtime.Components.Items;

namespace SelviVio.Runtime.Activities.Modules.Communication.Components.Items
{
    public class BroadcastButtonItem : BaseButtonItem
    {
        protected override void HandleClick()
        {
            CommunicationModel.DispatchStartBroadcastControl();
        }
    }
}
