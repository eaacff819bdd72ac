/*
 * Button item that requests sending a business card to its user.
 */
using SelviVio.Runtime.Activities.Modules.Contacts.Model.Data;

namespace SelviVio.Runtime.Activities.Modules.Contacts.Components.Items
{
    public class BusinessCardButtonItem : BaseCardButtonItem<BusinessCardData>
    {
    }
}
