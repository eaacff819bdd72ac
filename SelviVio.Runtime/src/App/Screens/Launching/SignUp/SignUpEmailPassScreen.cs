/*
 * Account creation form on the shared email and password screen. Next requires a valid email, a
 * valid password and an accepted privacy policy, then stores the inputs, shows a minimal loading
 * popup and creates the user through FirebaseService. Success moves to the email confirmation
 * screen, and failure goes to LaunchingApp.HandleFail. The generate button fills in a password
 * made of letters and digits.
 */
using SelviVio.Runtime.App.Apps;
using SelviVio.Runtime.App.Screens.Launching.Welcome;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.Core.Services.Firebase;
using SelviVio.Runtime.Core.Services.Firebase.Model.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.App.Screens.Launching.SignUp
{
    public class SignUpEmailPassScreen : BaseEmailPassScreen
    {
        [SerializeField] private Button _buttonBack;
        [SerializeField] private Button _buttonGeneratePass;
        [SerializeField] private Button _buttonNext;
        [SerializeField] private Button _buttonNextNavigator;
        [SerializeField] private Toggle _togglePolicy;

        protected override void Awake()
        {
            base.Awake();

            _buttonBack.onClick.AddListener(Go<WelcomeScreen>);
            _buttonGeneratePass.onClick.AddListener(HandleGeneratePass);
            _buttonNext.onClick.AddListener(HandleNext);
            _buttonNextNavigator.onClick.AddListener(HandleNext);
        }

        private void HandleGeneratePass()
        {
            // Asks for 4 letters and 4 digits.
            _inputFieldPass.text = PasswordUtil.GeneratePassword(lettersCount: 4, digitsCount: 4);
            // Turns the show-password toggle on so the user can see the generated password.
            _toggleShowPass.isOn = true;
        }

        private void HandleNext()
        {
            //info
            var isEmailValid = InputFieldsUtil.ValidateEmail(_inputFieldEmail);
            var isPassValid = InputFieldsUtil.ValidatePass(_inputFieldPass);
            var isPolicyAccepted = InputFieldsUtil.ValidatePrivacyPolicy(_togglePolicy);
            // All three checks are computed first, so each one runs even when an earlier one
            // fails.
            if (!isEmailValid || !isPassValid || !isPolicyAccepted)
            {
                return;
            }

            UpdateLastEmailPassword();
            Loading.ShowMinimal();
            FirebaseService.CreateUser(LastInputEmail, LastInputPassword, SuccessHandler, LaunchingApp.HandleFail);
        }

        private void SuccessHandler()
        {
            Loading.Hide();
            // The confirmation screen sends the verification mail when it is enabled.
            Go<SignUpConfirmEmailScreen>();
        }
    }
}
