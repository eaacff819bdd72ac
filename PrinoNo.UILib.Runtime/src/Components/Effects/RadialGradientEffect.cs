/*
 * Radial gradient around CoreLibValues.Half2 in normalized space, sampling the palette gradient by
 * distance or by angle depending on the serialized mode.
 */
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Constants;
using PrinoNo.UILib.Runtime.Models;

namespace PrinoNo.UILib.Runtime.Components.Effects {
    [AddComponentMenu("PrinoNo/RadialGradientEffect")]
    public class RadialGradientEffect : BaseGradientEffect {
        private enum Mode {
            Default,
            Rectangle,
            Ring
        }

        [SerializeField]
        private Mode _mode;
        protected override Color GetColorMultiplier(Vector2 normalized) {
            Vector2 direction = normalized - CoreLibValues.Half2;
            Vector2 normalized1 = direction.normalized;
            // Default doubles the distance, so an offset of length 0.5 samples 1; Rectangle scales
            // each component by the unit direction, so (0.3, 0.4) samples about 0.73 instead of 1;
            // Ring maps the clockwise angle onto 0..1.
            float   length = _mode switch {
                                 Mode.Default   => direction.magnitude * 2,
                                 Mode.Rectangle => new Vector2(direction.x * normalized1.x, direction.y * normalized1.y).magnitude * 2,
                                 Mode.Ring      => MathUtil.GetClockwiseEuler0360(normalized1) / 360,
                                 _       => default
                             };
            return PaletteGradient.Evaluate(length);
        }
    }
}
