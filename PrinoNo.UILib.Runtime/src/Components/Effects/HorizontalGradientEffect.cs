/*
 * Samples the palette gradient at each vertex's normalized x, so the left edge uses time 0 and the
 * right edge time 1.
 */
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.UILib.Runtime.Models;

namespace PrinoNo.UILib.Runtime.Components.Effects {
    [AddComponentMenu("PrinoNo/HorizontalGradientEffect")]
    public class HorizontalGradientEffect : BaseGradientEffect {
        protected override Color GetColorMultiplier(Vector2 normalized) {
            return PaletteGradient.Evaluate(normalized.x);
        }
    }
}
