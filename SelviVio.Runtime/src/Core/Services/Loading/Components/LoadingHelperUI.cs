using UnityEngine;
using PrinoNo.UILib.Runtime.Components.Helpers;

namespace SelviVio.Runtime.Core.Services.Loading.Components
{
    /// <summary>
    /// Shows the loaded picture on a raw image fitted to the picture's aspect ratio.
    /// </summary>
    public class LoadingHelperUI : BaseLoadingHelper
    {
        [SerializeField]
        private RawImageFitter _rawImageFitter;

        public override void SetVisibility(bool isVisible)
        {
            _rawImageFitter.gameObject.SetActive(isVisible);
        }

        protected override void SetTexture(Texture texture)
        {
            _rawImageFitter.SetTexture(texture);
        }
    }
}
