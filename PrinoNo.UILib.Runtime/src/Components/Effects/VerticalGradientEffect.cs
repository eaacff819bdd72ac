/*
 * Samples the palette gradient at each vertex's normalized y, so the bottom edge uses time 0 and
 * the top edge time 1.
 */
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.UILib.Runtime.Models;

namespace PrinoNo.UILib.Runtime.Components.Effects {
    [AddComponentMenu("PrinoNo/VerticalGradientEffect")]
    public class VerticalGradientEffect : BaseGradientEffect {
        protected override Color GetColorMultiplier(Vector2 normalized) {
            return PaletteGradient.Evaluate(normalized.y);
        }
    }
}
