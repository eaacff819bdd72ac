/*
 * Activity state condition bound to the timer activity type, adding nothing to its base.
 */
using SelviVio.Runtime.Activities.Components.Conditions;
using SelviVio.Runtime.Activities.Modules.Timer.Entities;

namespace SelviVio.Runtime.Activities.Modules.Timer.Components
{
  
public class TimerActivityStateCondition : BaseActivityStateCondition<TimerActivity>
{
}
}
