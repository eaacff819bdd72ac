/*
 * Settings panel for the WhoAmI activity. Both overrides hand straight to the scoreboard base, so
 * only the base fields move between UI and data.
 */
using SelviVio.Runtime.Activities.Modules.TalkingGames.Model.Data.Settings;
using SelviVio.Runtime.Activities.Subviews.Settings;

namespace SelviVio.Runtime.Activities.Modules.TalkingGames.Subviews.Settings
{
public class WhoAmISettingsSubview : BaseScoreboardSettingsSubview<WhoAmISettings>
{
    protected override void SetDataFromUI()
    {
      base.SetDataFromUI();
    }

    protected override void SetUIFromData(WhoAmISettings data)
    {
      base.SetUIFromData(data);
    }
}
}
