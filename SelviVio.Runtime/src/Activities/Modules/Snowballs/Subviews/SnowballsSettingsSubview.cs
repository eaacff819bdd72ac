/*
 * Settings panel for the snowball activity, using the scoreboard settings UI unchanged.
 */
using SelviVio.Runtime.Activities.Modules.Snowballs.Model.Data;
using SelviVio.Runtime.Activities.Subviews.Settings;

namespace SelviVio.Runtime.Activities.Modules.Snowballs.Subviews
{
  
public class SnowballsSettingsSubview : BaseScoreboardSettingsSubview<SnowballsSettings>
{
}
}
