/*
 * First launch screen: it shows the app version and, on Next, restores any cached Firebase user.
 * With a user, LaunchingApp loads the account; without one, the loading popup is hidden and
 * Welcome opens.
 */
using SelviVio.Runtime.App.Apps;
using SelviVio.Runtime.App.Screens.Launching.Welcome;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Services.Firebase;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.App.Screens.Launching.SelectLanguage
{
    public class SelectLanguageScreen : BaseLaunchingScreen
    {
        /// <summary>
        /// With an AppVersion of "1.2", for example, the text reads "v. 1.2".
        /// </summary>
        private const string VersionsTemplate = "v. {0}";

        [SerializeField] private Button _buttonNext;
        [SerializeField] private TextMeshProUGUI _textVersions;

        private void Awake()
        {
            //info
            _textVersions.text = string.Format(VersionsTemplate, Values.AppVersion);

            _buttonNext.onClick.AddListener(HandleNext);
        }

        private void HandleNext()
        {
            Loading.ShowMinimal();
            FirebaseService.InitCachedUser(CachedUserHandler);
        }

        private void CachedUserHandler()
        {
            if (FirebaseService.ExistAuthUser)
            {
                // The loading popup is left up here, because account loading continues inside
                // LaunchingApp.
                LaunchingApp.LoadAccountAndHandle();
                return;
            }

            Loading.Hide();
            Go<WelcomeScreen>();
        }
    }
}
