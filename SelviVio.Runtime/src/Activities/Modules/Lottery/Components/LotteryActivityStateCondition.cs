/*
 * Binds the generic activity state condition to LotteryActivity and adds no behaviour of its own.
 */
using SelviVio.Runtime.Activities.Components.Conditions;
using SelviVio.Runtime.Activities.Modules.Lottery.Entities;

namespace SelviVio.Runtime.Activities.Modules.Lottery.Components
{
    public class LotteryActivityStateCondition : BaseActivityStateCondition<LotteryActivity> { }
}
