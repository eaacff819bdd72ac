/*
 * Puts one ContentData onto whichever of three optional views are assigned: a localized text, a
 * raster Image and an SVGImage. Any view left unassigned is skipped.
 */
using UnityEngine;
using UnityEngine.UI;
using Unity.VectorGraphics;

using SelviVio.Runtime.Activities.Modules.Questions.Model.Data;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;

namespace SelviVio.Runtime.Activities.Modules.Questions.Components
{
    public class ContentItem : MonoBehaviour
    {
        [SerializeField]
        protected BaseTextLocalizer _text = default;
        [SerializeField]
        protected Image _image = default;
        [SerializeField]
        protected SVGImage _svgImage = default;

        public void Set(ContentData contentData)
        {
            SetText(contentData._textId);
            SetImage(contentData._spriteRaster);
            SetSvgImage(contentData._spriteVector);
        }

        private void SetText(string textId)
        {
            if (_text != null)
            {
                // An empty or null text id resets the localizer instead of passing an empty id to
                // ChangeId.
                if (string.IsNullOrEmpty(textId))
                {
                    _text.ResetText();
                }
                else
                {
                    _text.ChangeId(textId);
                }
            }
        }

        private void SetImage(Sprite spriteRaster)
        {
            if (_image != null)
            {
                _image.sprite = spriteRaster;
                // The Image is turned off when it has no sprite, because an enabled Unity Image
                // with a null sprite draws a plain rectangle.
                _image.enabled = spriteRaster != null;
                // preserveAspect keeps a sprite of any shape from being stretched to the rect.
                _image.preserveAspect = true;
            }
        }

        private void SetSvgImage(Sprite spriteVector)
        {
            if (_svgImage != null)
            {
                // Handled the same way as the raster image, so a question can show either kind of
                // sprite, both, or none.
                _svgImage.sprite = spriteVector;
                _svgImage.enabled = spriteVector != null;
                _svgImage.preserveAspect = true;
            }
        }
    }
}
