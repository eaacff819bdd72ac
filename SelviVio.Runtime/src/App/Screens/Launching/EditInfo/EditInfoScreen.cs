/*
 * Reuses the account-update screen flow and overrides GoNextScreen so that this flow continues to
 * the profile photo screen.
 */
using SelviVio.Runtime.App.Screens.Launching.Profile;
using SelviVio.Runtime.App.Screens.Launching.Welcome;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.App.Screens.Launching.EditInfo
{
    public class EditInfoScreen : BaseUpdateAccountScreen
    {
        protected override void GoNextScreen()
        {
            Go<ProfilePhotoScreen>();
        }
    }
}
