/*
 * Shows a texture in a raw image and sets the AspectRatioFitter on this object to the texture's
 * width divided by its height, so the layout keeps the texture's proportions.
 */
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Components.Common;

namespace PrinoNo.UILib.Runtime.Components.Helpers
{
    [AddComponentMenu("PrinoNo/" + nameof(RawImageFitter))]
    [RequireComponent(typeof(AspectRatioFitter))]
    public class RawImageFitter : AutoSetOnValidateMonoBehaviour
    {
        [SerializeField, AutoSet] private AspectRatioFitter _aspectRatioFitter;
        [SerializeField] private RawImage _rawImage;

        public Rect RectUV
        {
            get => RawImage.uvRect;
            set => RawImage.uvRect = value;
        }

        private RawImage RawImage
        {
            get
            {
                // When no raw image was assigned, searches the children for one, including
                // inactive children.
                if (_rawImage is null)
                {
                    _rawImage = GetComponentInChildren<RawImage>(true);
                }

                return _rawImage;
            }
        }

        private AspectRatioFitter AspectRatioFitter
        {
            get
            {
                if (_aspectRatioFitter is null)
                {
                    _aspectRatioFitter = GetComponent<AspectRatioFitter>();
                }

                return _aspectRatioFitter;
            }
        }

        public void SetTexture(Texture texture)
        {
            RawImage.texture = texture;
            // A 1920 by 1080 texture gives about 1.78, and multiplying by 1F forces float
            // division; a null texture gives 1.
            AspectRatioFitter.aspectRatio = texture != null ? texture.width * 1F / texture.height : 1F;
        }
    }
}
