/*
 * Photo picker popup that turns an image into an uploaded avatar URL. A file chosen in the native
 * chooser, or a native camera shot on iOS, arrives as a path and is loaded into a texture. On
 * other platforms, camera permission is requested and a webcam popup returns a texture directly.
 * Every texture then goes to a crop popup at 128 by 128 in RGB24, and the cropped result is
 * uploaded through FirebaseService. Success hides the loading popup, raises OnPhotoUrl and hides
 * the subview; failure is passed to OnFail. Listeners exist only while the subview is enabled.
 */
using System;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.Core.Modules.Localization;
using SelviVio.Runtime.Core.Subviews;
using SelviVio.Runtime.Core.Services.Firebase;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.FirebaseLib.Runtime.Model.Enumerations;
using PrinoNo.NativeLib.Runtime.Components;

namespace SelviVio.Runtime.App.Screens.Launching.Profile.Subviews
{
    public class AddPhotoSubview : BaseSubview
    {
        /// <summary>
        /// Crop target size passed to CropTexture for every photo.
        /// </summary>
        private static readonly Vector2Int Size = new(128, 128);
        [SerializeField] private Button _buttonCamera;
        [SerializeField] private Button _buttonCancel;
        [SerializeField] private NativeFileChooser _fileChooser;

        private void OnEnable()
        {
            UpdateFileChooser();
            // Listeners are added on enable and removed on disable, so repeated showing does not
            // stack duplicate handlers.
            AddHandlers();
        }

        private void OnDisable()
        {
            RemoveHandlers();
        }

        public event Action<string> OnPhotoUrl = _ => { };
        public event Action<FirebaseFail> OnFail = _ => { };

        private void UpdateFileChooser()
        {
            // The chooser message is localized on every enable, so a language change applies the
            // next time the popup opens.
            var message = LocalizationModule.GetLocalizationFor("lnch.ChoosePhoto");
            _fileChooser.SetMessage(message);
        }

        private void AddHandlers()
        {
            _buttonCamera.onClick.AddListener(CameraHandler);
            _buttonCancel.onClick.AddListener(Hide);
            _fileChooser.OnChosen += HandleImageFile;
        }

        private void RemoveHandlers()
        {
            _buttonCamera.onClick.RemoveListener(CameraHandler);
            _buttonCancel.onClick.RemoveListener(Hide);
            _fileChooser.OnChosen -= HandleImageFile;
        }

        private void CameraHandler()
        {
            if (ApplicationUtil.IsIOS)
            {
                MakePhotoNative();
                return;
            }

            MakePhotoWebCam();
        }

        private void MakePhotoNative()
        {
            // The front camera is preferred; the resulting path goes through HandleImageFile just
            // like a chosen file.
            NativeCamera.TakePicture(HandleImageFile, -1, false, NativeCamera.PreferredCamera.Front);
        }

        private void MakePhotoWebCam()
        {
            // The webcam popup is shown only from the permission callback.
            PermissionsUtil.RequestCamera(ShowWebCamPopup);
        }

        private void ShowWebCamPopup()
        {
            WebCam.Show(ProcessPhoto);
        }

        private void HandleImageFile(string path)
        {
            MediaFileUtil.LoadTexture(path, ProcessPhoto);
        }

        private void ProcessPhoto(Texture2D texture)
        {
            CropTexture.Show(texture, Size, CropHandler, TextureFormat.RGB24);
        }

        private void CropHandler(Texture2D texture)
        {
            Loading.ShowMinimal();
            // Failure goes straight to OnFail; the loading popup is not hidden here, leaving that
            // to the subscriber.
            FirebaseService.UploadAvatar(texture, UploadSuccessHandler, OnFail.Invoke);
        }

        private void UploadSuccessHandler(string url)
        {
            Loading.Hide();
            DispatchUrlAndHide(url);
        }

        private void DispatchUrlAndHide(string url)
        {
            OnPhotoUrl.SafeInvoke(url);
            // The URL is dispatched before hiding, so subscribers get it while the subview is
            // still active.
            Hide();
        }
    }
}
