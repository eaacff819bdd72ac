/*
 * Profile hub after sign-in, driven by FirebaseService.Account. Each enable refreshes name, info
 * text and photo controls from the account. Adding a photo opens AddPhotoSubview, whose URL comes
 * back through ChangePhotoUrl. Deleting the photo routes an empty URL through the same method.
 * Deleting the account and deleting the photo both ask for confirmation first. Back signs out and
 * returns to Welcome. Next asks LaunchingApp for the available events.
 */
using SelviVio.Runtime.App.Apps;
using SelviVio.Runtime.App.Screens.Launching.EditInfo;
using SelviVio.Runtime.App.Screens.Launching.Profile.Subviews;
using SelviVio.Runtime.App.Screens.Launching.Welcome;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using SelviVio.Runtime.Core.Models.Users.Utils;
using SelviVio.Runtime.Core.Services.Firebase;
using SelviVio.Runtime.Core.Services.Loading.Components;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.App.Screens.Launching.Profile
{
    public class ProfilePhotoScreen : BaseLaunchingScreen
    {
        [SerializeField] private AddPhotoSubview _addPhotoSubview;
        [SerializeField] private Button _buttonAddPhoto;
        [SerializeField] private Button _buttonBack;
        [SerializeField] private Button _buttonDeleteAccount;
        [SerializeField] private Button _buttonDeletePhoto;
        [SerializeField] private Button _buttonEditInfo;
        [SerializeField] private Button _buttonNext;
        [SerializeField] private Button _buttonNextNavigator;
        [SerializeField] private LoadingHelperUI _loadingHelper;
        [SerializeField] private TMP_Text _textName;
        [SerializeField] private TMP_Text _textInfo;
        /// <summary>
        /// A null URL gives a null length, which compares as false, so both null and empty mean no
        /// photo.
        /// </summary>
        private static bool HasPhoto => FirebaseService.Account.CustomPhotoUrl?.Length > 0;

        private void Awake()
        {
            // Upload failures from the subview go to the same handler as other launch failures.
            _addPhotoSubview.OnFail += LaunchingApp.HandleFail;
            _addPhotoSubview.OnPhotoUrl += ChangePhotoUrl;
            _buttonAddPhoto.onClick.AddListener(_addPhotoSubview.Show);
            _buttonBack.onClick.AddListener(BackHandler);
            _buttonDeleteAccount.onClick.AddListener(DeleteAccountHandler);
            _buttonDeletePhoto.onClick.AddListener(DeletePhotoHandler);
            _buttonEditInfo.onClick.AddListener(Go<EditInfoScreen>);
            _buttonNext.onClick.AddListener(LaunchingApp.RequestAvailableEvents);
            _buttonNextNavigator.onClick.AddListener(LaunchingApp.RequestAvailableEvents);
        }

        private void OnEnable()
        {
            UpdatePhotoRelated();
            UpdateInfo();
        }

        private void BackHandler()
        {
            // Signing out before leaving makes Welcome start without an authenticated user.
            FirebaseService.SignOut();
            Go<WelcomeScreen>();
        }

        private void UpdatePhotoRelated()
        {
            var photoUrl = FirebaseService.Account.CustomPhotoUrl;
            // Exactly one of the add and delete buttons is active, chosen by HasPhoto.
            _buttonAddPhoto.gameObject.SetActive(!HasPhoto);
            _buttonDeletePhoto.gameObject.SetActive(HasPhoto);
            // Visibility is reset before each load, and Load is called even when the URL is null
            // or empty.
            _loadingHelper.SetVisibility(false);
            _loadingHelper.Load(photoUrl);
        }

        private void UpdateInfo()
        {
            _textName.text = FirebaseService.Account.Name;
            // Position and company are combined into one line by UserInfoUtil.GetInfo.
            _textInfo.text = UserInfoUtil.GetInfo(FirebaseService.Account.Position, FirebaseService.Account.Company);
        }

        private void DeleteAccountHandler()
        {
            Confirm.Show("lnch.SureDeleteAccount", DeleteAccountConfirmHandler);
        }

        /// <summary>
        /// Runs only after the user confirms; the loading popup stays until success or failure is
        /// handled.
        /// </summary>
        private void DeleteAccountConfirmHandler()
        {
            Loading.ShowMinimal();
            FirebaseService.DeleteAccount(DeleteAccountSuccessHandler, LaunchingApp.HandleFail);
        }

        private void DeleteAccountSuccessHandler()
        {
            Loading.Hide();
            // Choosing Ok on the message is what leads back to Welcome.
            Message.Show("lnch.AccountDeleted",
                "cmn.Ok",
                Go<WelcomeScreen>,
                null);
        }

        private void DeletePhotoHandler()
        {
            Confirm.Show("lnch.SureDeletePhoto", DeletePhotoConfirmHandler);
        }

        private void DeletePhotoConfirmHandler()
        {
            // Removing a photo is just saving an empty URL, so it takes the same save and refresh
            // path as an upload.
            ChangePhotoUrl(string.Empty);
        }

        private void ChangePhotoUrl(string photoUrl)
        {
            photoUrl = photoUrl.Replace("http://", "https://");

            // The account is updated before SetAccount and before the refresh, because
            // UpdatePhotoRelated reads the URL back from FirebaseService.Account.
            FirebaseService.Account.CustomPhotoUrl = photoUrl;
            FirebaseService.SetAccount();

            //via account
            UpdatePhotoRelated();
        }
    }
}
