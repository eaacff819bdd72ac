/*
 * Common base for launching-flow screens. It keeps the last entered email and password in static
 * properties shared by every such screen, and records the screen shown most recently.
 */
using SelviVio.Runtime.App.Apps;
using PrinoNo.AssFramework.Runtime.App;
using PrinoNo.AssFramework.Runtime.App.Screens;

namespace SelviVio.Runtime.App.Screens.Launching
{
	public class BaseLaunchingScreen : BaseAppScreen<LaunchingApp>
	{
		public static string LastInputEmail { get; protected set; } = string.Empty;
		protected static string LastInputPassword { get; set; } = string.Empty;

		public static BaseLaunchingScreen LastLaunchingScreen { get; private set; }

		public override void Show()
		{
			base.Show();
			LastLaunchingScreen = this;
		}
	}
}
