/*
 * Runs the avatar customizer: preparation subscribes to the module's enter and exit events, launch
 * hides loading and enters customizer mode, entering shows the customization screen, and the first
 * exit continues to the next scene.
 */
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars;

namespace SelviVio.Runtime.App.Apps
{
	public class AvatarsApp : BaseSelviVioApp
	{
		protected override void PrepareApp()
		{
			SetDebugLevel();
			
			AvatarsModule.OnEnterCustomizerMode += EnterCustomizerHandler;
			AvatarsModule.OnExitCustomizerMode += ExitCustomizerHandler;
		}

		protected override void LaunchApp()
		{
			Loading.Hide();
			
			AvatarsModule.EnterCustomizerMode();
		}

		private static void ExitCustomizerHandler()
		{
			// Exiting only continues when customizer mode has been entered once; exits after later
			// entries stay here.
			if (AvatarsModule.NumCustomizerModeEntered == 1)
			{
				LoadContentToNextScene();
			}
		}
		
		private void EnterCustomizerHandler()
		{
			ScreensManager.Show<Screens.Avatars.AvatarCustomization.AvatarCustomizationScreen>();
		}
	}
}
