/*
 * Minimal app stage: on prepare it sets the debug level, and on launch it hides the loading popup
 * and shows the badge screen.
 */
using SelviVio.Runtime.App.Screens.Preparing.Badge;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using PrinoNo.AssFramework.Runtime.App;

namespace SelviVio.Runtime.App.Apps
{
	public class PreparingApp : BaseSelviVioApp
	{
		protected override void PrepareApp()
		{
			SetDebugLevel();
		}

		protected override void LaunchApp()
		{
			Loading.Hide();
			ScreensManager.Show<BadgeScreen>();
		}
	}
}
