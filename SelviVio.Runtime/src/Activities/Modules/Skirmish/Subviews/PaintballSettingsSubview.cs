/*
 * Settings subview for PaintballSettings, with all its behavior coming from the generic scoreboard
 * settings subview.
 */
using SelviVio.Runtime.Activities.Modules.Skirmish.Model.Data;
using SelviVio.Runtime.Activities.Subviews.Settings;

namespace SelviVio.Runtime.Activities.Modules.Skirmish.Subviews {
    public class PaintballSettingsSubview : BaseScoreboardSettingsSubview<PaintballSettings> { }
}
