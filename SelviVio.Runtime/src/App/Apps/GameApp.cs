/*
 * Runs the in-game app. PrepareApp sets the debug level, then initializes the world module, the
 * game services, the communication system and the event handlers, in that order. LaunchApp hides
 * the loading popup and shows the connecting screen. The gameplay, chat and admin screens are
 * shown or hidden together as one set. That happens when the avatar customizer is entered or
 * exited, and when a user with the drone role presses Tab to toggle drone camera mode. The
 * handlers also mirror the addressables loading state in a loading popup, and quit the whole app
 * when duplicate users are reported.
 */
using SelviVio.Runtime.App.Modules.Character;
using SelviVio.Runtime.App.Modules.World;
using SelviVio.Runtime.App.Screens.Game.Admin;
using SelviVio.Runtime.App.Screens.Game.Chat;
using SelviVio.Runtime.App.Screens.Game.Connecting;
using SelviVio.Runtime.App.Screens.Game.Gameplay;
using SelviVio.Runtime.App.Services.Badges;
using SelviVio.Runtime.App.Services.DuplicateUsers;
using SelviVio.Runtime.App.Services.Locations;
using SelviVio.Runtime.App.Services.PlayerRoles;
using SelviVio.Runtime.App.Services.Search;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using SelviVio.Runtime.App.Subviews.Popups.Loading;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Models.Users.EnumAttributes;
using SelviVio.Runtime.Core.Systems.Communication;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars;
using SelviVio.Runtime.Libs.InputLib.Modules.Input;
using SelviVio.Runtime.Libs.SerializationLib.Model.Enumerations;
using UnityEngine;
using PrinoNo.AddressablesLib.Runtime.Models.AddressablesLoader;
using PrinoNo.AssFramework.Runtime.App;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.AssFramework.Runtime.App.Screens.ScreensManager;
using PrinoNo.EnumLib.Runtime.Model.Interfaces;

namespace SelviVio.Runtime.App.Apps
{
	public class GameApp : BaseSelviVioApp, IWithEnumAttributes
	{
		/// <summary>
		/// A user must hold this role for Tab to toggle drone mode. It defaults to 1.
		/// </summary>
		[PlayerRoleEnum]
		[SerializeField] private int _dronePlayerRoleId = 1;

		public static void ShowGameScreens()
		{
			IScreensManager screensManager = GetScreensManager<GameApp>();

			// Hiding everything first leaves exactly these three screens visible, whatever was
			// open before.
			screensManager.HideAll();

			screensManager.Show<GameplayScreen>();
			screensManager.Show<ChatScreen>();
			screensManager.Show<AdminScreen>();
		}

		public static void HideGameScreens()
		{
			IScreensManager screensManager = GetScreensManager<GameApp>();
			screensManager.HideAll();
		}

		protected override void PrepareApp()
		{
			SetDebugLevel();

			InitModules();
			InitServices();
			InitSystems();
			InitHandlers();
		}

		protected override void LaunchApp()
		{
			Loading.Hide();
			ScreensManager.Show<ConnectingScreen>();
		}

		private static void InitModules()
		{
			WorldModule.Init();
			WorldModule.UpdateObstaclesStates(false);
		}

		private static void InitServices()
		{
			BadgesService.Init();
			DuplicateUsersService.Init();
			LocationsService.Init();
			PlayerRolesService.Init();
			SearchService.Init();
		}

		private static void InitSystems()
		{
			CommunicationSystem.Init();
		}

		private static void InitHandlers()
		{
			AddressablesLoaderModel.OnLoadingStateChanged += LoadingStateChangedHandler;
			// Entering the customizer hides the game screens directly. Exiting goes through
			// ExitCustomizerHandler, which refreshes the avatar before showing them again.
			AvatarsModule.OnEnterCustomizerMode += HideGameScreens;
			AvatarsModule.OnExitCustomizerMode += ExitCustomizerHandler;
			DuplicateUsersService.OnDuplicateUsers += DuplicateUsersHandler;
		}

		private static void LoadingStateChangedHandler()
		{
			if (AddressablesLoaderModel.IsLoading)
			{
				Loading.Show("cmn.Loading...", 5, LoadingPopupSubview.Mode.Full);
			}
			else
			{
				Loading.Hide();
			}
		}

		private static void ExitCustomizerHandler()
		{
			// Applies the avatar chosen in the customizer to the local character and sends it
			// through the communication system before the game screens come back.
			CharacterModule.GetMyLocalCharacter().UpdateAvatarView(UsersModel.CurrentAvatar);
			CommunicationSystem.SendSessionUser(UsersModel.CurrentAvatar, VolatileLevel.NearbyRooms);

			ShowGameScreens();
		}

		private static void DuplicateUsersHandler()
		{
			ParentApp.QuitWith("cmn.DuplicateUsers");
		}

		private void Update()
		{
			// Tab toggles drone mode only while the input module reports HUD UI mode.
			if (InputModule.IsHudUIMode && Input.GetKeyDown(KeyCode.Tab))
			{
				HandleSwitchDroneMode();
			}
		}

		private void HandleSwitchDroneMode()
		{
			// Users without the drone role get no response to Tab.
			if (!UsersModel.HasCurrentRole(_dronePlayerRoleId)) return;

			// In drone mode this returns to the default camera and brings the game screens back.
			// Otherwise it switches to the drone camera and hides them.
			if (CamerasModule.IsDroneMode)
			{
				CamerasModule.ChangeCurrentModeToDefault();
				ShowGameScreens();
			}
			else
			{
				CamerasModule.ChangeCurrentMode(CameraMode.Drone);
				HideGameScreens();
			}
		}
	}
}
