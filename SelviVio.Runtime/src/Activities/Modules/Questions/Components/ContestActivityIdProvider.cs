/*
 * Specializes ActivityIdProvider for ContestActivity and adds no members of its own.
 */
using SelviVio.Runtime.Activities.Components.Providers;
using SelviVio.Runtime.Activities.Modules.Questions.Entities;

namespace SelviVio.Runtime.Activities.Modules.Questions.Components
{
    public class ContestActivityIdProvider : ActivityIdProvider<ContestActivity>
    {
    }
}
