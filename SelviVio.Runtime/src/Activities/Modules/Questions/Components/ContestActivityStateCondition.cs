/*
 * Specializes BaseActivityStateCondition for ContestActivity and adds no members of its own.
 */
using SelviVio.Runtime.Activities.Modules.Questions.Entities;
using SelviVio.Runtime.Activities.Components.Conditions;

namespace SelviVio.Runtime.Activities.Modules.Questions.Components
{
    public class ContestActivityStateCondition : BaseActivityStateCondition<ContestActivity>
    {
    }
}
