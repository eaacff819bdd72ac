/*
 * Uses the base activity-state condition with GreetingCardActivity and adds no members.
 */
namespace SelviVio.Runtime.Activities.Modules.Contacts.Components.Conditions {
    public class GreetingCardActivityStateCondition : SelviVio.Runtime.Activities.Components.Conditions.BaseActivityStateCondition<SelviVio.Runtime.Activities.Modules.Contacts.Entities.GreetingCardActivity> {
    }
}
