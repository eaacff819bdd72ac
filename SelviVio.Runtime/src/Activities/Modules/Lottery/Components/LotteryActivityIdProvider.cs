/*
 * Binds the generic activity id provider to LotteryActivity and adds no behaviour of its own.
 */
using SelviVio.Runtime.Activities.Components.Providers;
using SelviVio.Runtime.Activities.Modules.Lottery.Entities;

namespace SelviVio.Runtime.Activities.Modules.Lottery.Components
{
    public class LotteryActivityIdProvider : ActivityIdProvider<LotteryActivity> { }
}
