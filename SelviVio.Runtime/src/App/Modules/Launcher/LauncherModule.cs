/*
 * Loads the launch configuration from Firebase and applies it to the app's runtime modules.
 * LoadLaunchingData starts the request. On success, LaunchingHandler stores the data and checks
 * whether this build's version is listed. It converts the input and voice option blocks into each
 * module's platform values and configures debug, input, voice and localization. Only then does it
 * raise OnLaunchingData, followed by OnNeedUpdateApp when the version is not listed. A failed
 * request only raises OnLaunchingDataFail. PrepareLaunchEvent is separate: it hands event data to
 * SharedModel and then resets the shared, activities and users models.
 */
#nullable enable

using System;
using System.Linq;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Activities;
using SelviVio.Runtime.Core.Models.Shared;
using SelviVio.Runtime.Core.Models.Shared.Data;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Modules.Localization;
using SelviVio.Runtime.Core.Services.Firebase;
using SelviVio.Runtime.Core.Services.Firebase.Model.Data;
using SelviVio.Runtime.Core.Services.PhotonVoice;
using SelviVio.Runtime.Libs.InputLib.Modules.Input;
using PrinoNo.AssFramework.Runtime.App.Modules.Debug;
using PrinoNo.AssFramework.Runtime.Core.Modules;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.FirebaseLib.Runtime.Model.Enumerations;

namespace SelviVio.Runtime.App.Modules.Launcher
{
	public class LauncherModule : BaseMonoModule<LauncherModule>
	{
		/// <summary>
		/// Each event starts with an empty handler, so the direct invocations in
		/// DispatchAfterLoading do not throw when nobody has subscribed.
		/// </summary>
		public static event Action OnLaunchingData = () => { };
		public static event Action OnLaunchingDataFail = () => { };
		public static event Action OnNeedUpdateApp = () => { };

		public static bool IsAppActual { get; private set; }

		/// <summary>
		/// Stays null until the first successful LaunchingHandler call, so read it only after
		/// OnLaunchingData has fired.
		/// </summary>
		public static LaunchingData LaunchingData { get; private set; } = null!;

		private static InputModule.PlatformSpecificValues _inputValues;
		private static PhotonVoiceService.PlatformSpecificValues _photonVoiceValues;

		public static void LoadLaunchingData()
		{
			FirebaseService.GetLaunching(LaunchingHandler, LaunchingFailHandler);
		}

		public static void PrepareLaunchEvent(StartEventData data)
		{
			SharedModel.PrepareEventWith(data);

			SharedModel.ResetData();
			ActivitiesModel.ResetData();
			UsersModel.ResetData();
		}

		private static void LaunchingHandler(LaunchingData data)
		{
			LaunchingData = data;

			// True only when the exact Values.AppVersion appears in the list; an empty AppVersions
			// list makes every build count as outdated.
			IsAppActual = LaunchingData.AppVersions.Contains(Values.AppVersion);

			_inputValues = Convert(LaunchingData.Input);
			_photonVoiceValues = Convert(LaunchingData.PhotonVoice);

			DebugModule.SetSpecialDebug(LaunchingData.Special.UseSpecialDebug);

			InputModule.InitPlatformValues(_inputValues);
			PhotonVoiceService.Init(_photonVoiceValues);
			LocalizationModule.ChangeLocalizations(LaunchingData.Localizations);

			// Dispatch comes last, so subscribers find the input, voice and localization modules
			// already set up with the new data.
			DispatchAfterLoading();
		}

		private static void LaunchingFailHandler(FirebaseFail fail)
		{
			OnLaunchingDataFail.SafeInvoke();
		}

		private static InputModule.PlatformSpecificValues Convert(LaunchingData.InputOptions options)
		{
			return new InputModule.PlatformSpecificValues
			{
				AccelerationTime = options.AccelerationTime,
				BrakingTime = options.BrakingTime,
				DraggingFactor = options.DraggingFactor,
				GamerModeSmooth = options.GamerModeSmooth,
				RestoreSpinFactor = options.RestoreSpinFactor,
				RotateFactor = options.RotateFactor,
			};
		}

		private static PhotonVoiceService.PlatformSpecificValues Convert(LaunchingData.PhotonVoiceOptions options)
		{
			return new PhotonVoiceService.PlatformSpecificValues
			{
				ReliableMode = options.ReliableMode,
				UseAec = options.UseAec,
				UseAecHighPass = options.UseAecHighPass,
				UseAgc = options.UseAgc,
				UseHighPass = options.UseHighPass,
				UseNoiseSuppression = options.UseNoiseSuppression,
				UsePhotonMicAsDefault = options.UsePhotonMicAsDefault,
				UsePhotonMics = options.UsePhotonMics,
				UseVad = options.UseVad,
				UseWebRtc = options.UseWebRtc
			};
		}

		private static void DispatchAfterLoading()
		{
			// OnLaunchingData fires even for an outdated build, and in that case OnNeedUpdateApp
			// follows it.
			OnLaunchingData();

			if (!IsAppActual)
			{
				OnNeedUpdateApp();
			}
		}
	}
}
