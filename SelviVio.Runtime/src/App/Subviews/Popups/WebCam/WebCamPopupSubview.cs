/*
 * Shows a live camera preview and hands a copied still image to the caller. Show keeps the
 * callback, hides the preview container and starts a coroutine that opens a camera and reveals the
 * preview once the camera reports a large enough size. Taking a photo copies the current frame,
 * hides the popup and calls back. Disabling stops the camera. The callback, camera and photo
 * texture are static, so all instances share them.
 */
using System;
using System.Collections;
using SelviVio.Runtime.Core.Subviews;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.App.Subviews.Popups.WebCam
{
    public class WebCamPopupSubview : BasePopupSubview
    {
        [SerializeField] private Button _buttonCancel;
        [SerializeField] private Button _buttonMakePhoto;
        [SerializeField] private GameObject _container;
        [SerializeField] private AspectRatioFitter _ratioFitter;
        [SerializeField] private RawImage _rawImage;

        private static Action<Texture2D> _onPhoto;
        private static Texture2D _texture;
        private static WebCamTexture _webCamTexture;

        public void Show(Action<Texture2D> onPhoto)
        {
            _onPhoto = onPhoto;
            _container.SetActive(false);
            Show();
            StartCoroutine(WebCamRoutine());
        }

        protected override void Awake()
        {
            base.Awake();

            _buttonCancel.onClick.AddListener(Hide);
            _buttonMakePhoto.onClick.AddListener(MakePhotoHandler);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            StopWebCamIfNeed();
        }

        private void MakePhotoHandler()
        {
            // The copy is made before Hide because disabling stops the camera and sets the camera
            // field to null.
            CopyPhotoTexture();
            Hide();
            _onPhoto.SafeInvoke(_texture);
        }

        private void StopWebCamIfNeed()
        {
            if (_webCamTexture != null)
            {
                _rawImage.texture = null;
                _webCamTexture.Stop();
                _webCamTexture = null;
            }
        }

        private IEnumerator WebCamRoutine()
        {
            var devices = WebCamTexture.devices;

            // Falls back to the first device when no device is front facing.
            var device = devices[0];

            foreach (var d in devices)
            {
                if (d.isFrontFacing)
                {
                    device = d;
                    break;
                }
            }

            _webCamTexture = new WebCamTexture(device.name);
            _webCamTexture.Play();

            // Waits until the camera reports a width above 255 before its size is used for the
            // aspect ratio.
            yield return WaitUntil;

            // Multiplying by 1f forces float division: a 1280 by 720 camera gives about 1.78.
            _ratioFitter.aspectRatio = _webCamTexture.width * 1f / _webCamTexture.height;
            _rawImage.texture = _webCamTexture;
            _container.SetActive(true);
        }

        private static readonly WaitUntil WaitUntil = new WaitUntil(() => _webCamTexture.width > 255);

        private static void CopyPhotoTexture()
        {
            var size = _webCamTexture.GetTextureSize();
            _texture = _webCamTexture.Copy(size, TextureFormat.RGB24, false);
        }
    }
}
