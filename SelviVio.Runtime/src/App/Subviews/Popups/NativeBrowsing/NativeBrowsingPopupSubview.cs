/*
 * Opens a native web view for a URL inside the popup, either above a bottom bar of go and hide
 * buttons or across the full area. Both public Show overloads pick a layout container and call the
 * private Show. The private Show drops any earlier web view, shows the popup and builds the new
 * view on the next frame. OnDisable destroys the view and then runs onHide.
 */
using System;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using SelviVio.Runtime.Core.Subviews;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.NativeLib.Runtime.Components;

namespace SelviVio.Runtime.App.Subviews.Popups.NativeBrowsing
{
    public class NativeBrowsingPopupSubview : BasePopupSubview
    {
        [SerializeField] private RectTransform _transformsContainerFull;
        [SerializeField] private RectTransform _transformsContainerWithoutBottom;

        [SerializeField] private GameObject _gameObjectBottom;

        [SerializeField] private Button _buttonGo;
        [SerializeField] private Button _buttonHide;
        [SerializeField] private BaseTextLocalizer _textButtonGo;
        [SerializeField] private BaseTextLocalizer _textButtonHide;

        private Action _onHide;
        private Action _onGo;

        private GameObject _gameObjectWebView;
        private NativeWebView _webView;

        public void Show(string url, string buttonGoId, string buttonHideId, Action onGo, Action onHide = null)
        {
            _textButtonGo.ChangeId(buttonGoId);
            _textButtonHide.ChangeId(buttonHideId);
            // Only this overload sets the button texts, because the other one hides the bottom
            // bar.
            Show(true, _transformsContainerWithoutBottom, url, onGo, onHide);
        }

        public void Show(string url)
        {
            Show(false, _transformsContainerFull, url, null, null);
        }

        protected override void Awake()
        {
            base.Awake();

            _buttonGo.onClick.AddListener(DispatchGoAndHide);
            _buttonHide.onClick.AddListener(Hide);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            RemoveWebViewIfExist();

            _onHide.SafeInvoke();
        }

        private void Show(bool useBottom, RectTransform container, string url, Action onGo, Action onHide)
        {
            _onHide = onHide;
            _onGo = onGo;
            _gameObjectBottom.SetActive(useBottom);

            // Removing the old view first stops a repeated Show from leaving the earlier view in
            // place.
            RemoveWebViewIfExist();
            Show();

            CallNextFrame();

            return;

            void CallNextFrame()
            {
                this.CallNextFrame(CreateWebView);

                return;

                void CreateWebView()
                {
                    _gameObjectWebView = new GameObject();
                    _gameObjectWebView.transform.SetParent(transform);

                    // The object stays inactive while NativeWebView is added and configured. Unity
                    // delays the component's Awake and OnEnable until activation, so Set runs
                    // before them.
                    _gameObjectWebView.SetActive(false);
                    _webView = _gameObjectWebView.AddComponent<NativeWebView>();

                    _webView.Set(container, url);

                    _gameObjectWebView.SetActive(true);
                }
            }
        }

        private void RemoveWebViewIfExist()
        {
            if (_gameObjectWebView != null)
            {
                Destroy(_gameObjectWebView);
                // Destroy takes effect at the end of the frame, so the fields are cleared now, and
                // checks made later in the same frame see no view.
                _gameObjectWebView = null;
                _webView = null;
            }
        }

        private void DispatchGoAndHide()
        {
            _onGo.SafeInvoke();
            Hide();
        }
    }
}
