/*
 * First launching screen. On Start it shows a full loading popup, subscribes to the launcher
 * module's events and requests the launching data. Success moves to language selection. Failure
 * shows a network-error message whose button retries the load. An update-needed event opens
 * LaunchingApp's update popup.
 */
using SelviVio.Runtime.App.Modules.Launcher;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using SelviVio.Runtime.App.Subviews.Popups.Loading;
using SelviVio.Runtime.App.Screens.Launching.SelectLanguage;
using SelviVio.Runtime.App.Apps;

namespace SelviVio.Runtime.App.Screens.Launching.Start
{
	public class StartScreen : BaseLaunchingScreen
	{
		private const string ButtonFail = "TryAgain";
		private const string MessageFail = "cmn.NetworkError";

		private void Start()
		{
			Loading.Show("cmn.Loading...", 5f, LoadingPopupSubview.Mode.Full);

			LauncherModule.OnLaunchingData += LaunchingDataHandler;
			LauncherModule.OnLaunchingDataFail += LaunchingDataFailHandler;
			LauncherModule.OnNeedUpdateApp += LaunchingApp.ShowNeedUpdatePopup;
			LauncherModule.LoadLaunchingData();
		}

		private static void LaunchingDataFailHandler()
		{
			Message.Show(MessageFail, ButtonFail, LauncherModule.LoadLaunchingData);
		}

		private void LaunchingDataHandler()
		{
			Loading.Hide();
			Go<SelectLanguageScreen>();
		}
	}
}
