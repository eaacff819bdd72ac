/*
 * Supplies the activity id of the WhoAmI activity through the generic base provider.
 */
using SelviVio.Runtime.Activities.Components.Providers;
using SelviVio.Runtime.Activities.Modules.TalkingGames.Entities;

namespace SelviVio.Runtime.Activities.Modules.TalkingGames.Components.Providers
{
  
public class WhoAmIActivityIdProvider : ActivityIdProvider<WhoAmIActivity>
{
}
}
