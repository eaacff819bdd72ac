/*
 * Binds the base activity state condition to UrlVideoActivity without adding any behaviour of its
 * own.
 */
using SelviVio.Runtime.Activities.Components.Conditions;
using SelviVio.Runtime.Activities.Modules.UrlVideos.Entities;

namespace SelviVio.Runtime.Activities.Modules.UrlVideos.Components.Conditions
{
  public class UrlVideoActivityStateCondition : BaseActivityStateCondition<UrlVideoActivity>
  {
  }
}
