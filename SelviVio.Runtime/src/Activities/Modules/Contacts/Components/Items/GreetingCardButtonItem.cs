/*
 * Uses BaseCardButtonItem with GreetingCardData and adds no members.
 */
namespace SelviVio.Runtime.Activities.Modules.Contacts.Components.Items {
    public class GreetingCardButtonItem : SelviVio.Runtime.Activities.Modules.Contacts.Components.Items.BaseCardButtonItem<SelviVio.Runtime.Activities.Modules.Contacts.Model.Data.GreetingCardData> {
    }
}
