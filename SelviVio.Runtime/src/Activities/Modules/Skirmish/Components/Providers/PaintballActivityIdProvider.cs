/*
 * Supplies the activity id for PaintballActivity through the generic ActivityIdProvider base.
 */
using SelviVio.Runtime.Activities.Components.Providers;
using SelviVio.Runtime.Activities.Modules.Skirmish.Entities;

namespace SelviVio.Runtime.Activities.Modules.Skirmish.Components.Providers {
    public class PaintballActivityIdProvider : ActivityIdProvider<PaintballActivity> { }
}
