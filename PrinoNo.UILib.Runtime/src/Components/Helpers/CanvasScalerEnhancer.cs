/*
 * Rescales the sibling CanvasScaler's reference resolution so the UI keeps fitting screens that
 * are taller than a minimum aspect ratio. On desktop or web it also adjusts for window height.
 * Awake captures the starting reference resolution as the baseline. OnEnable subscribes to
 * WindowModule.OnWindowSizeChanged and recomputes at once. Each update multiplies that baseline by
 * a factor of at least 1, never the previous result, so repeated updates don't compound.
 */
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.AssFramework.Runtime.App.Modules.Window;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Components.Common;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace PrinoNo.UILib.Runtime.Components.Helpers
{
    [RequireComponent(typeof(CanvasScaler))]
    public class CanvasScalerEnhancer : AutoSetOnValidateMonoBehaviour
    {
        [SerializeField] [AutoSet] private CanvasScaler _canvasScaler;
        /// <summary>
        /// Ratio written as width by height: below, x multiplies the screen height and y multiplies
        /// the screen width.
        /// </summary>
        [SerializeField] private Vector2 _minAspectRatio = new Vector2(16, 9);
        [SerializeField] private float _desktopScaleMax = 1.5f;
        [SerializeField] private float _desktopScaleMin = 1.3f;
        [SerializeField] private float _heightMax = 1080;
        [SerializeField] private float _heightMin = 600;
        private Vector2 _defaultReference;

        private void Awake()
        {
            // Awake runs before this component's first OnEnable, so the baseline is captured
            // before any scaling is applied to it.
            _defaultReference = _canvasScaler.referenceResolution;
        }

        private void OnEnable()
        {
            WindowModule.OnWindowSizeChanged += UpdateReferenceResolution;
            UpdateReferenceResolution();
        }

        private void OnDisable()
        {
            WindowModule.OnWindowSizeChanged -= UpdateReferenceResolution;
        }

        private void UpdateReferenceResolution()
        {
            var width = Screen.width;
            var height = Screen.height;
            var aspectHeight = height * _minAspectRatio.x;
            var aspectWidth = width * _minAspectRatio.y;
            // Example with 16:9: a 1440x1080 screen gives 17280 / 12960 ≈ 1.33 and a 1920x1080
            // screen gives exactly 1. Wider screens fall below 1 and are lifted back to 1 on the
            // next line.
            var aspect = aspectHeight / aspectWidth;
            var resolution = Mathf.Max(1f, aspect);
            var isDesktopOrWeb =
                ApplicationUtil.IsDesktop ||
                ApplicationUtil.IsWeb;
            if (isDesktopOrWeb)
            {
                // For a height of 840 with the defaults, t = (840 - 600) / 480 = 0.5 and scale =
                // 1.4. InverseLerp clamps, so heights outside 600..1080 give 1.3 or 1.5.
                var t = Mathf.InverseLerp(_heightMin, _heightMax, height);
                var scale = Mathf.Lerp(_desktopScaleMin, _desktopScaleMax, t);
                resolution = Mathf.Max(resolution, scale);
            }

            resolution = resolution.Round(0.01f);
            _canvasScaler.referenceResolution = _defaultReference * resolution;
        }
    }
}
