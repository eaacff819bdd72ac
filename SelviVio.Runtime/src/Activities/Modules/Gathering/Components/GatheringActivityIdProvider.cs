/*
 * Specializes the generic activity id provider for GatheringActivity; all behavior comes from the
 * base class.
 */
using SelviVio.Runtime.Activities.Components.Providers;
using SelviVio.Runtime.Activities.Modules.Gathering.Entities;

namespace SelviVio.Runtime.Activities.Modules.Gathering.Components
{
    public class GatheringActivityIdProvider : ActivityIdProvider<GatheringActivity>
    {
    }
}
