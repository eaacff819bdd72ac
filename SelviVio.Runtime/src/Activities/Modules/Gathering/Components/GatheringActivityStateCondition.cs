/*
 * Specializes the base activity state condition for GatheringActivity and adds no members of its
 * own.
 */
using SelviVio.Runtime.Activities.Components.Conditions;
using SelviVio.Runtime.Activities.Modules.Gathering.Entities;

namespace SelviVio.Runtime.Activities.Modules.Gathering.Components
{
    public class GatheringActivityStateCondition: BaseActivityStateCondition<GatheringActivity>
    {
    }
}
