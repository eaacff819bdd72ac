/*
 * Bilinear four-corner tint that sets its colours directly and never reads the palette gradient.
 */
using UnityEngine;

namespace PrinoNo.UILib.Runtime.Components.Effects {
    [AddComponentMenu("PrinoNo/CornersGradientEffect")]
    public class CornersGradientEffect : BaseGradientEffect {
        [SerializeField]
        public Color _colorBottomLeft  = Color.white;
        [SerializeField] 
        public Color _colorTopLeft     = Color.white;
        [SerializeField] 
        public Color _colorTopRight    = Color.white;
        [SerializeField] 
        public Color _colorBottomRight = Color.white;

        /// <summary>
        /// Blends bottom to top on each side by y, then left to right by x; e.g. a vertex at (0.5,
        /// 1) gets the average of the two top colours, and (0, 0) gets exactly the bottom-left
        /// colour.
        /// </summary>
        protected override Color GetColorMultiplier(Vector2 normalized) {
            Color left  = Color.Lerp(_colorBottomLeft, _colorTopLeft, normalized.y);
            Color right = Color.Lerp(_colorBottomRight, _colorTopRight, normalized.y);
            return Color.Lerp(left, right, normalized.x);
        }
    }
}
