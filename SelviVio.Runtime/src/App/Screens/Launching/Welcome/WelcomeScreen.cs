using SelviVio.Runtime.App.Apps;
using SelviVio.Runtime.App.Screens.Launching.LogIn;
using SelviVio.Runtime.App.Screens.Launching.SignUp;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.App.Screens.Launching.Welcome
{
	/// <summary>
	/// Entry choice screen. Sign up opens the email-and-password sign-up screen, log in opens the
	/// log-in screen, and the guest button asks LaunchingApp for available events.
	/// </summary>
	public class WelcomeScreen : BaseLaunchingScreen
	{
		[SerializeField]
		private Button _buttonAsGuest;
		[SerializeField]
		private Button _buttonLogIn;
		[SerializeField]
		private Button _buttonSignUp;

		private void Awake()
		{
			_buttonSignUp.onClick.AddListener(Go<SignUpEmailPassScreen>);
			_buttonLogIn.onClick.AddListener(Go<LogInScreen>);
			_buttonAsGuest.onClick.AddListener(LaunchingApp.RequestAvailableEvents);
		}
	}
}
