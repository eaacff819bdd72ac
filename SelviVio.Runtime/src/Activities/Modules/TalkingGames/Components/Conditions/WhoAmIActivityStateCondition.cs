/*
 * Activity state condition bound to the WhoAmI activity type, with all behavior inherited from its
 * base.
 */
using SelviVio.Runtime.Activities.Components.Conditions;
using SelviVio.Runtime.Activities.Modules.TalkingGames.Entities;

namespace SelviVio.Runtime.Activities.Modules.TalkingGames.Components.Conditions
{
  
public class WhoAmIActivityStateCondition : BaseActivityStateCondition<WhoAmIActivity>
{
}
}
