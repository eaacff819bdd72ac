/*
 * Copies the sprite of a source Image onto an SVGImage, in edit mode as well as play mode, and
 * copies it again whenever the source Image reports its material dirty. The target becomes fully
 * transparent when the source has no sprite and takes the default color otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using Unity.VectorGraphics;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Components.Common;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace PrinoNo.UILib.Runtime.Components.Helpers
{
    [ExecuteAlways]
    [RequireComponent(typeof(SVGImage))]
    public class SvgImageHelper : AutoSetOnValidateMonoBehaviour
    {
        [SerializeField] private Color _colorDefault = Color.white;
        [SerializeField] private Image _imageSource;
        [SerializeField, AutoSet] private SVGImage _svgImageTarget;

        private void OnEnable()
        {
            // Without a source image the component does nothing, and OnDisable matches this by
            // skipping the unregister.
            if (_imageSource == null)
            {
                return;
            }

            _imageSource.RegisterDirtyMaterialCallback(UpdateSprite);

            UpdateSprite();
            CoroutinesUtil.CallNextFrame(this, UpdateSprite);
        }

        private void OnDisable()
        {
            if (_imageSource == null)
            {
                return;
            }

            _imageSource.UnregisterDirtyMaterialCallback(UpdateSprite);
        }

        private void UpdateSprite()
        {
            var sprite = _imageSource.sprite;
            _svgImageTarget.color = sprite == null ? Color.clear : _colorDefault;
            _svgImageTarget.sprite = sprite;
        }
    }
}
