/*
 * On click, runs the base click handling, then raises a want-send request in ContactsModel for
 * card type T, addressed to this item's UserId.
 */
using SelviVio.Runtime.Activities.Modules.Contacts.Model;
using SelviVio.Runtime.Activities.Modules.Contacts.Model.Data;
using SelviVio.Runtime.Core.Components.Items;

namespace SelviVio.Runtime.Activities.Modules.Contacts.Components.Items
{
    public abstract class BaseCardButtonItem<T> : BaseUserButtonItem where T : BaseCardData, new()
    {
        protected override void HandleClick()
        {
            base.HandleClick();

            ContactsModel.DispatchWantSend<T>(UserId);
        }
    }
}
