/*
 * Binds the generic activity state condition to PaintballActivity; all behaviour comes from
 * BaseActivityStateCondition.
 */
using SelviVio.Runtime.Activities.Components.Conditions;
using SelviVio.Runtime.Activities.Modules.Skirmish.Entities;

namespace SelviVio.Runtime.Activities.Modules.Skirmish.Components.Conditions
{
    public class PaintballActivityStateCondition : BaseActivityStateCondition<PaintballActivity>
    {
    }
}
