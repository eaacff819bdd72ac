/*
 * Shows a native web view for a RectTransform's area while the component is enabled, and hides it
 * when the component is disabled. Set only changes what the next OnEnable shows.
 */
using System;
using UnityEngine;

namespace PrinoNo.NativeLib.Runtime.Components
{
    public class NativeWebView : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _rectTransform;
        [SerializeField]
        private string _url;
        private nint _ptrWebView = IntPtr.Zero;

        public void Set(RectTransform rectTransform, string url)
        {
            _rectTransform = rectTransform;
            _url = url;
        }
        
        private void OnEnable()
        {
            _ptrWebView = NativeWrapper.ShowWebView(_url, _rectTransform);
        }

        private void OnDisable()
        {
            // A zero handle means nothing is shown, and resetting it stops a later disable from
            // hiding it twice.
            if (_ptrWebView != IntPtr.Zero)
            {
                NativeWrapper.HideWebView(_ptrWebView);
                _ptrWebView = IntPtr.Zero;
            }
        }
    }
}
