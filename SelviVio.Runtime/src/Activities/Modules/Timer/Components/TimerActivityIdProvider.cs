/*
 * Supplies the activity id of the timer activity through the generic base provider.
 */
using SelviVio.Runtime.Activities.Components.Providers;
using SelviVio.Runtime.Activities.Modules.Timer.Entities;

namespace SelviVio.Runtime.Activities.Modules.Timer.Components
{
  
public class TimerActivityIdProvider : ActivityIdProvider<TimerActivity>
{
}
}
