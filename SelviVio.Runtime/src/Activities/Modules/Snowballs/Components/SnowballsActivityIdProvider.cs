/*
 * Supplies the activity id of the snowball activity through the generic base provider.
 */
using SelviVio.Runtime.Activities.Components.Providers;
using SelviVio.Runtime.Activities.Modules.Snowballs.Entities;

namespace SelviVio.Runtime.Activities.Modules.Snowballs.Components
{
  
public class SnowballsActivityIdProvider : ActivityIdProvider<SnowballsActivity>
{
}
}
