/*
 * Account-update step inside sign-up: Back returns to the email confirmation screen, and the next
 * step is the profile photo screen.
 */
using SelviVio.Runtime.App.Screens.Launching.Profile;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.App.Screens.Launching.SignUp
{
    public class SignUpUserInfoScreen : BaseUpdateAccountScreen
    {
        [SerializeField] private Button _buttonBack;

        protected override void Awake()
        {
            base.Awake();

            // Returning there triggers that screen's OnEnable, which sends the verification mail
            // again.
            _buttonBack.onClick.AddListener(Go<SignUpConfirmEmailScreen>);
        }

        protected override void GoNextScreen()
        {
            Go<ProfilePhotoScreen>();
        }
    }
}
