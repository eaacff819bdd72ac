/*
 * Runs the pre-game launch flow as a chain of Firebase callbacks that move between launching
 * screens. Loading the account sends a user with no name to the info editor; otherwise the
 * available events are requested. A single event is launched, though an authenticated user is
 * shown the profile photo screen first; any other count leads to the events screen. Launching
 * stores the event, requests the user id, passes start data to the launcher module, hides all
 * launching screens and raises OnFinished. Firebase failures become confirm or message popups, and
 * an outdated app gets an update popup that opens the download URL and quits.
 */
using System;
using SelviVio.Runtime.App.Modules.Launcher;
using SelviVio.Runtime.App.Screens.Launching;
using SelviVio.Runtime.App.Screens.Launching.EditInfo;
using SelviVio.Runtime.App.Screens.Launching.Events;
using SelviVio.Runtime.App.Screens.Launching.LogIn;
using SelviVio.Runtime.App.Screens.Launching.Profile;
using SelviVio.Runtime.App.Screens.Launching.SignUp;
using SelviVio.Runtime.App.Screens.Launching.Start;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using SelviVio.Runtime.Core.Modules.Localization;
using SelviVio.Runtime.Core.Services.Firebase;
using SelviVio.Runtime.Core.Services.Firebase.Model.Data;
using UnityEngine;
using PrinoNo.AssFramework.Runtime.App;
using PrinoNo.FirebaseLib.Runtime.Model.Enumerations;

namespace SelviVio.Runtime.App.Apps
{
	public class LaunchingApp : BaseSelviVioApp
    {
		/// <summary>
		/// Starts with an empty delegate, so FinishApp can invoke it without a null check even when
		/// nobody has subscribed.
		/// </summary>
		public static event Action OnFinished = () => {};

		/// <summary>
		/// Holds the event chosen in LaunchEvent until UserIdHandler turns it into start data. A
		/// second LaunchEvent before the reply overwrites it.
		/// </summary>
		private static EventData _eventDataWantGo;

		public static void FinishApp()
		{
			GetScreensManager<LaunchingApp>().HideAll();
			OnFinished();
		}

		public static void HandleFail(FirebaseFail fail)
		{
			Loading.Hide();

			// Only these two failures get a confirm popup that offers log-in or sign-up. Every
			// other failure shows a plain message.
			if (fail == FirebaseFail.WrongPassword || fail == FirebaseFail.UserNotFound)
			{
				ShowConfirmPopupFor(fail);
			}
			else
			{
				ShowMessagePopupFor(fail);
			}
		}

		public static void LaunchEvent(EventData eventData)
		{
			// If the launcher reports the app is not actual, Firebase is not called and the update
			// popup is shown instead.
			if (LauncherModule.IsAppActual)
			{
				_eventDataWantGo = eventData;
				Loading.ShowMinimal(3);
				FirebaseService.RequestUserId(UserIdHandler, HandleFail);
			}
			else
			{
				ShowNeedUpdatePopup();
			}
		}

		public static void LoadAccountAndHandle()
		{
			FirebaseService.RequestAccount(AccountSuccessHandler, AccountFailHandler);
		}

		public static void RequestAvailableEvents()
		{
			Loading.ShowMinimal(3);
			FirebaseService.RequestAvailableEvents(EventsSuccessHandler, EventsFailHandler);
		}

		public static void ShowNeedUpdatePopup()
		{
			Message.Show("Need Update Application", "Go download", null,
				() => OpenUrlIfNeedAndQuit(LauncherModule.LaunchingData.AppUrl));
		}

		protected override void PrepareApp()
		{
			SetDebugLevel();
		}

		protected override void LaunchApp()
		{
			ScreensManager.Show<StartScreen>();
		}

		private static void AccountFailHandler(FirebaseFail fail)
		{
			Loading.Hide();

			// Only ResultIsNull leads to another screen. Any other failure just hides the loading
			// popup and stays where it is.
			if (fail == FirebaseFail.ResultIsNull)
			{
				Go<EditInfoScreen>();
			}
		}

		private static void AccountSuccessHandler()
		{
			Loading.Hide();

			// maybe yet not created -> fm is delayed
			if (string.IsNullOrEmpty(FirebaseService.Account.Name))
			{
				Go<EditInfoScreen>();
			}
			else
			{
				RequestAvailableEvents();
			}
		}

		private static void EventsSuccessHandler()
		{
			Loading.Hide();

			// Exactly one event skips the events list. Zero events, like several, go to
			// EventsScreen.
			if (FirebaseService.AvailableEvents.Count == 1)
			{
				LaunchEventOrGoProfileScreen();
			}
			else
			{
				Go<EventsScreen>();
			}
		}

		private static void EventsFailHandler(FirebaseFail _)
		{
			Loading.Hide();
			// TryAgain reruns RequestAvailableEvents, which shows the loading popup again.
			Message.Show("LowInternet", "TryAgain", RequestAvailableEvents);
		}

		private static void Go<T>() where T : BaseLaunchingScreen
		{
			// Every transition starts from the last launching screen recorded by the base screen
			// class.
			GetScreensManager<LaunchingApp>().ChangeTo<T>(BaseLaunchingScreen.LastLaunchingScreen);
		}

		private static void LaunchEventOrGoProfileScreen()
		{
			// Without an authenticated user the single event launches at once. With one, the
			// profile photo screen comes first, and the event launches only when this runs again
			// with that screen as the last launching screen.
			if (!FirebaseService.ExistAuthUser)
			{
				LaunchEvent(FirebaseService.AvailableEvents[0]);
				return;
			}

			if (BaseLaunchingScreen.LastLaunchingScreen is ProfilePhotoScreen)
			{
				LaunchEvent(FirebaseService.AvailableEvents[0]);
			}
			else
			{
				Go<ProfilePhotoScreen>();
			}
		}

		private static void OpenUrlIfNeedAndQuit(string pageUrl)
		{
			if (!string.IsNullOrEmpty(pageUrl))
			{
				Application.OpenURL(pageUrl);
			}

			// Quits whether or not a URL was opened.
			ParentApp.ProcessQuiting();
		}

		private static void SignOutAndGoLogIn()
		{
			Loading.Hide();
			FirebaseService.SignOut();
			Go<LogInScreen>();
		}

		private static void ShowConfirmPopupFor(FirebaseFail fail)
		{
			// WrongPassword leads to log-in, and UserNotFound, the only other case that reaches
			// here, leads to email sign-up. The last typed email is passed to the popup.
			bool logIn = fail == FirebaseFail.WrongPassword;
			string headerId = LocalizationModule.GetLocalizationId(fail);
			Action goToScreen = logIn ? Go<LogInScreen> : Go<SignUpEmailPassScreen>;

			Confirm.Show(headerId, goToScreen, BaseLaunchingScreen.LastInputEmail);
		}

		private static void ShowMessagePopupFor(FirebaseFail fail)
		{
			string headerId = LocalizationModule.GetLocalizationId(fail);

			Action verificationCloseActionIfNeed = null;

			// For an unverified email, closing the message sets the account and then signs out to
			// log-in. The failure path does the same, so both outcomes end at the log-in screen.
			if (fail == FirebaseFail.UserEmailNotVerified)
			{
				verificationCloseActionIfNeed = () =>
				{
					Loading.ShowMinimal(3);
					FirebaseService.SetAccount(SignOutAndGoLogIn, SetAccountFailHandler);
				};
			}

			Message.Show(headerId, "cmn.Ok", verificationCloseActionIfNeed);
		}

		private static void SetAccountFailHandler(FirebaseFail fail)
		{
			SignOutAndGoLogIn();
		}

		private static void UserIdHandler()
		{
			Loading.Hide();
			// Start data is built from the event stored by LaunchEvent before FinishApp raises
			// OnFinished.
			LauncherModule.PrepareLaunchEvent(FirebaseService.CreateStartEventData(_eventDataWantGo));
			FinishApp();
		}
    }
}
