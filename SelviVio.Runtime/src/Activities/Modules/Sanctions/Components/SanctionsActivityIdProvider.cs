/*
 * Specializes ActivityIdProvider for SanctionsActivity and adds no members of its own.
 */
using SelviVio.Runtime.Activities.Modules.Sanctions.Entities;
using SelviVio.Runtime.Activities.Components.Providers;

namespace SelviVio.Runtime.Activities.Modules.Sanctions.Components
{
    public class SanctionsActivityIdProvider : ActivityIdProvider<SanctionsActivity>
    {
    }
}
