/*
 * Root app that holds the launching app and the quit process. PrepareApp stores itself and the
 * launching app in static properties. It then sets up debugging, frame rate and screen sleep, the
 * core services and modules, camera mode and rotate sensitivity, and subscribes its handlers.
 * LaunchApp activates the launching app object. When launching finishes it prepares the current
 * user from the start event data, destroys the launching app and loads content for the next scene.
 * Event settings from the shared model trigger a one-time max-players check, and a quit prompt
 * when the event version differs. Quitting is guarded by a state, so only the first request starts
 * the delayed quit and the shutdown routine.
 */
using System.Diagnostics;
using System.Collections;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using SelviVio.Runtime.App.Subviews.Popups.Loading;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Local;
using SelviVio.Runtime.Core.Models.Shared;
using SelviVio.Runtime.Core.Models.Shared.Data;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Modules.Localization;
using SelviVio.Runtime.Core.Services.Agora;
using SelviVio.Runtime.Core.Services.Content;
using SelviVio.Runtime.Core.Services.Firebase;
using SelviVio.Runtime.Core.Services.PhotonPun;
using SelviVio.Runtime.Core.Services.VideoPlayer;
using SelviVio.Runtime.Core.Systems.Communication;
using SelviVio.Runtime.Libs.InputLib.Modules.Input;
using UnityEngine;
using PrinoNo.AssFramework.Runtime.App;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.AssFramework.Runtime.App.Modules.Debug;
using PrinoNo.AssFramework.Runtime.App.Modules.Debug.Model.Enumerations;
using PrinoNo.AssFramework.Runtime.App.Modules.Window;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.App.Apps
{
	public class ParentApp : BaseSelviVioApp
	{
		/// <summary>
		/// State is None until a quit starts, then Preparing while the shutdown routine and the
		/// delayed Quit are pending. It becomes CanQuitImmediately only right before
		/// Application.Quit, so WantsToQuitHandler then lets the app close.
		/// </summary>
		private enum QuitingState
		{
			None,
			Preparing,
			CanQuitImmediately
		}
		
		private const int TargetFps = 30;
		private const float DelayForceQuit = 30;
		/// <summary>
		/// The routine's 1.5 second wait plus one frame is shorter than the 1.85 delay given to
		/// Quit. That leaves time for the disconnect step to run first.
		/// </summary>
		private const float DelayQuit = 1.85f;
		private const float DelayPreparing = 1.5f;
		private const float DurationQuitingPopup = 2;

		/// <summary>
		/// Static, so the static handlers can reach this MonoBehaviour to start coroutines.
		/// </summary>
		private static ParentApp Instance { get; set; }
		private static LaunchingApp LaunchingApp { get; set; }
		private static bool WasEventSettingsReceived { get; set; }
		private static bool WasMaxPlayersChecked { get; set; }
		private static QuitingState CurrentQuitingState { get; set; }
		/// <summary>
		/// Re-read from the shared model on each access. It is used only after
		/// WasEventSettingsReceived is set.
		/// </summary>
		private static EventSettingsData EventSettings => SharedModel.GetOrInitServer<EventSettingsData>(DataIds.EventSettings);
		private static StartEventData StartEventData => SharedModel.StartEventData;
		
		[SerializeField] private LaunchingApp _launchingApp;

		protected override void PrepareApp()
		{
			LaunchingApp = _launchingApp;
			Instance = this;

			InitDebugger();
			InitApp();
			InitServices();
			InitModules();
			ApplyCameraMode();
			ApplyRotateSensitivity();
			InitHandlers();
		}

		protected override void LaunchApp()
		{
			if (LaunchingApp != null)
			{
				LaunchingApp.gameObject.SetActive(true);
			}
		}
		
		private void InitDebugger()
		{
			SetDebugLevel();
			DebugModule.AddShortcutAction(DebugModule.ToggleDebugViews, DebugLevel.None, KeyCodes.DebugKeys);
		}

		private static void InitApp()
		{
			if (ApplicationUtil.IsWebBuild)
			{
				// Web builds use -1, the platform default rate; other non-editor builds cap at 30;
				// the editor is left as is.
				Application.targetFrameRate = -1;
			}
			else if (!Application.isEditor)
			{
				Application.targetFrameRate = TargetFps;
			}

			if (ApplicationUtil.IsMobile)
			{
				Screen.sleepTimeout = SleepTimeout.NeverSleep; // without this screen can be turned off -> all apps stop
			}
		}

		private static void InitServices()
		{
			ContentService.Init();
			PhotonPunService.Init();
			AgoraService.Init();
			FirebaseService.Init();
			FirebaseService.RequestServerTime();
			VideoPlayerService.Init();
		}

		private static void InitModules()
		{
			LocalizationModule.Init();
			WindowModule.Init(LocalModel.GameSettings.ResolutionVariant);
		}

		private static void ApplyCameraMode()
		{
			// The third-person setting maps to PersonB, otherwise PersonA. The LocalModel change
			// event runs this again.
			CamerasModule.ChangeDefaultMode(LocalModel.UseThirdPersonCamera ? CameraMode.PersonB : CameraMode.PersonA);
		}

		private static void ApplyRotateSensitivity()
		{
			InputModule.ChangeRotateSensitivity(LocalModel.RotateSensitivity);
		}

		private static void InitHandlers()
		{
			Application.lowMemory += () => { Resources.UnloadUnusedAssets(); };
			// Routes every quit request through ProcessQuiting. The handler's return value decides
			// whether the app closes now.
			Application.wantsToQuit += WantsToQuitHandler;

			ContentService.OnLoadingFail += ContentLoadingFailHandler;
			PhotonPunService.OnNumPlayersInGame += ProcessMaxPlayersIfNeed;
			LaunchingApp.OnFinished += LaunchingFinishedHandler;

			SharedModel.DataEvents.AddHandler<EventSettingsData>(EventSettingsHandler);
			LocalModel.OnUseThirdPersonCameraChanged += ApplyCameraMode;
			LocalModel.OnRotateSensitivityChanged += ApplyRotateSensitivity;
		}

		private static void ProcessMaxPlayersIfNeed()
		{
			// Runs at most once, and only after event settings have arrived and the player count
			// is positive, so it is retried from both the player-count event and
			// EventSettingsHandler. For example, with MaxPlayers 20, a count of 21 quits and a
			// count of 20 passes.
			if (WasMaxPlayersChecked || !WasEventSettingsReceived || PhotonPunService.NumPlayersInGame <= 0) return;

			if (PhotonPunService.NumPlayersInGame > EventSettings.MaxPlayers)
			{
				QuitWith("cmn.UsersLimit");
			}

			WasMaxPlayersChecked = true;
		}

		private static void ContentLoadingFailHandler()
		{
			Message.Show("LowInternet", "TryAgain", RestoreLoading);
		}

		private static void RestoreLoading()
		{
			ShowContentPopup();
			ContentService.ResumeLoading();
		}
		
		private static void EventSettingsHandler(EventSettingsData data)
		{
			// A version other than the one the user launched with prompts a quit. The steps below
			// still run.
			if (data.EventVersion != StartEventData._eventVersion)
			{
				Message.Show("EventVersionUpdated", "cmn.Cool", ProcessQuiting);
			}

			WasEventSettingsReceived = true;
			CommunicationSystem.RestartPermanentRoutines();
			ProcessMaxPlayersIfNeed();
		}

		private static void LaunchingFinishedHandler()
		{
			// Prepares the user from the start event data before the launching app object is
			// destroyed and content loading begins.
			LocalizationModule.AddLocalization(StartEventData._eventLocalizationNames);
			UsersModel.PrepareCurrent(StartEventData._userId, StartEventData._userPlayerRolesMask, StartEventData._userPhotoUrl);
			Loading.Show("cmn.Loading...", 5, LoadingPopupSubview.Mode.Full);
			Destroy(LaunchingApp.gameObject);
			LoadContentToNextScene();
		}

		public static void ProcessQuiting()
		{
			// Once a quit has started, the timer, popup and routine are not started again, whether
			// the next call comes from a popup, the force timer or a quit request.
			if (CurrentQuitingState != QuitingState.None) return;

			// Quit is scheduled apart from the preparing routine, so it fires after DelayQuit even
			// if preparation is still waiting.
			CoroutinesUtil.CallAfter(DelayQuit, Instance, Quit);
			Loading.Show("cmn.Quiting...", 2, LoadingPopupSubview.Mode.Full);
			CurrentQuitingState = QuitingState.Preparing;
			Instance.StartCoroutine(PrepareQuitRoutine());
		}

		public static void QuitWith(string messageId)
		{
			Message.Show(messageId, "cmn.Ok", ProcessQuiting);
			// If the message is never confirmed, quitting starts after 30 anyway. If it is
			// confirmed first, this later call stops at the state guard.
			CoroutinesUtil.CallAfter(DelayForceQuit, Instance, ProcessQuiting);
		}

		private static void Quit()
		{
			if (Application.isEditor)
			{
				// The editor leaves play mode and desktop builds kill the process. On other
				// platforms the state is set before Application.Quit, so WantsToQuitHandler sees
				// it and returns true.
				ApplicationUtil.ChangePlayingMode(false);
			}
			else if (ApplicationUtil.IsDesktop)
			{
				Process.GetCurrentProcess().Kill();
			}
			else
			{
				CurrentQuitingState = QuitingState.CanQuitImmediately;
				Application.Quit();
			}
		}

		private static bool WantsToQuitHandler()
		{
			ProcessQuiting();
			// On the first request the state is Preparing, so false cancels the quit until Quit
			// sets CanQuitImmediately.
			return CurrentQuitingState == QuitingState.CanQuitImmediately;
		}

		private static IEnumerator PrepareQuitRoutine()
		{
			// Yields one frame, so the shutdown steps start on the frame after ProcessQuiting.
			yield return null;

			CommunicationSystem.SendExitGame();
			PhotonPunService.LeaveRoomIfCan();
			LocalModel.SaveGameSettings();
			// Gives the exit message, the room leave and the settings save 1.5 seconds before all
			// connections drop and Agora is disposed.
			yield return CoroutinesUtil.GetWaitForSeconds(DelayPreparing);
			CommunicationSystem.DisconnectAll();
			AgoraService.Dispose();
		}
	}
}
