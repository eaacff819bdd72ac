/*
 * Sign-up step that tells the user a verification link was sent and sends it. Back returns to the
 * email and password step, and Next moves to the user info step.
 */
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using SelviVio.Runtime.Core.Services.Firebase;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.App.Screens.Launching.SignUp
{
    public class SignUpConfirmEmailScreen : BaseLaunchingScreen
    {
        [SerializeField] private Button _buttonBack;
        [SerializeField] private Button _buttonNext;
        [SerializeField] private Button _buttonNextNavigator;
        [SerializeField] private BaseTextLocalizer _textLocalizer;
        [SerializeField] private bool _toForceNext;

        private void Awake()
        {
            _buttonBack.onClick.AddListener(Go<SignUpEmailPassScreen>);
            _buttonNext.onClick.AddListener(HandleNext);
            _buttonNextNavigator.onClick.AddListener(HandleNext);
        }

        private void OnEnable()
        {
            //text & sent
            _textLocalizer.ChangeId("lnch.LinkSentEmail", FirebaseService.AuthEmail);
            // This runs on every enable, so coming back from the user info screen sends another
            // verification mail.
            FirebaseService.SendEmailVerification();

            // When set in the inspector, the screen skips straight to user info after sending the
            // mail.
            if (_toForceNext)
            {
                HandleNext();
            }
        }

        private void HandleNext()
        {
            Go<SignUpUserInfoScreen>();
        }
    }
}
