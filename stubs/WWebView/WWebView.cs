// Stand-in for the WWebView plug-in (ICODES.STUDIO.WWebView): a web view component on a machine without a browser; it holds its margins and url and shows nothing.
using UnityEngine;

namespace ICODES.STUDIO.WWebView
{
    public class WWebView : MonoBehaviour
    {
        private Vector4 _margin;
        private Vector2 _size;
        private string _url;
        private bool _shown;

        public void Initialize(Vector4 margin, Vector2 size)
        {
            _margin = margin;
            _size = size;
        }

        public void Navigate(string url)
        {
            _url = url;
        }

        public void Show()
        {
            _shown = true;
        }
    }
}
