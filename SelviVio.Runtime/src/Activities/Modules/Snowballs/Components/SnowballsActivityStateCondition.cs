/*
 * Activity state condition bound to the snowball activity type, adding nothing to its base.
 */
using SelviVio.Runtime.Activities.Components.Conditions;
using SelviVio.Runtime.Activities.Modules.Snowballs.Entities;

namespace SelviVio.Runtime.Activities.Modules.Snowballs.Components
{
  
public class SnowballsActivityStateCondition : BaseActivityStateCondition<SnowballsActivity>
{
}
}
