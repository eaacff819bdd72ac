/*
 * Uses the base activity-state condition with BusinessCardActivity and adds no members.
 */
namespace SelviVio.Runtime.Activities.Modules.Contacts.Components.Conditions {
    public class BusinessCardActivityStateCondition : SelviVio.Runtime.Activities.Components.Conditions.BaseActivityStateCondition<SelviVio.Runtime.Activities.Modules.Contacts.Entities.BusinessCardActivity> {
    }
}
