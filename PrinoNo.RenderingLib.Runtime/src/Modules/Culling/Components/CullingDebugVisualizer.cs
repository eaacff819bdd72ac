/*
 * Shows the culling module's debug texture in a RawImage while enabled; the texture is read once,
 * at enable.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrinoNo.RenderingLib.Runtime.Modules.Culling.Components
{
    public class CullingDebugVisualizer : MonoBehaviour
    {
        [SerializeField]
        private RawImage _rawImage;

        private void OnEnable()
        {
            _rawImage.texture = CullingModule.DebugTexture;
        }

        private void OnDisable()
        {
            _rawImage.texture = null;
        }
    }
}
