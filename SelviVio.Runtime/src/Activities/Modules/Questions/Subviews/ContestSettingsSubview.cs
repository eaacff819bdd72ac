/*
 * Settings subview for the contest: the scoreboard settings subview bound to ContestSettings, with
 * nothing added.
 */
using SelviVio.Runtime.Activities.Components.Providers;
using SelviVio.Runtime.Activities.Modules.Questions.Entities;
using SelviVio.Runtime.Activities.Modules.Questions.Model.Data;
using SelviVio.Runtime.Activities.Subviews.Settings;

namespace SelviVio.Runtime.Activities.Modules.Questions.Subviews
{
    public class ContestSettingsSubview : BaseScoreboardSettingsSubview<ContestSettings>
    {
    }
}
