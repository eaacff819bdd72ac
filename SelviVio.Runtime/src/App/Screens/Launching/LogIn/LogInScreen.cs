/*
 * Login form built on the shared email and password screen. Next validates both fields, stores
 * them as the last input, shows a minimal loading popup and signs in through FirebaseService.
 * Success goes to LaunchingApp.LoadAccountAndHandle and failure to LaunchingApp.HandleFail. Reset
 * checks only the email, then requests a password reset mail; on success it hides the loading
 * popup and shows a message carrying the email.
 */
using SelviVio.Runtime.App.Apps;
using SelviVio.Runtime.App.Screens.Launching.Welcome;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.Core.Services.Firebase;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.App.Screens.Launching.LogIn
{
    public class LogInScreen : BaseEmailPassScreen
    {
        [SerializeField] private Button _buttonBack;
        [SerializeField] private Button _buttonResetPass;
        [SerializeField] private Button _buttonNext;
        [SerializeField] private Button _buttonNextNavigator;

        protected override void Awake()
        {
            base.Awake();

            _buttonBack.onClick.AddListener(Go<WelcomeScreen>);
            _buttonResetPass.onClick.AddListener(ResetPassHandler);
            _buttonNext.onClick.AddListener(HandleNext);
            _buttonNextNavigator.onClick.AddListener(HandleNext);
        }

        private static void SendResetHandler()
        {
            Loading.Hide();
            // Casting to object makes the call pass the email as an object argument to
            // Message.Show.
            Message.Show("lnch.LinkSentEmail", "cmn.Cool", (object)LastInputEmail);
        }
        private void ResetPassHandler()
        {
            //check
            var isEmailValid = InputFieldsUtil.ValidateEmail(_inputFieldEmail);
            if (!isEmailValid)
            {
                return;
            }

            // Stores the inputs first, because LastInputEmail is read right after and would
            // otherwise hold an older value.
            UpdateLastEmailPassword();
            Loading.ShowMinimal();
            FirebaseService.SendPasswordReset(LastInputEmail, SendResetHandler, LaunchingApp.HandleFail);
        }

        private void HandleNext()
        {
            //info
            var isEmailValid = InputFieldsUtil.ValidateEmail(_inputFieldEmail);
            var isPassValid = InputFieldsUtil.ValidatePass(_inputFieldPass);
            // Both checks have already run before this test, so each field gets validated even
            // when the first one fails.
            if (!isEmailValid || !isPassValid)
            {
                return;
            }

            UpdateLastEmailPassword();
            Loading.ShowMinimal();
            FirebaseService.SignIn(LastInputEmail, LastInputPassword, LaunchingApp.LoadAccountAndHandle, LaunchingApp.HandleFail);
        }
    }
}
