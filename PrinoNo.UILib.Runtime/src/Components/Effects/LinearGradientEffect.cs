/*
 * Linear gradient along an axis at an adjustable angle through an adjustable center, sampling the
 * palette gradient by each vertex's projection onto that axis.
 */
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.UILib.Runtime.Models;

namespace PrinoNo.UILib.Runtime.Components.Effects {
    [AddComponentMenu("PrinoNo/LinearGradientEffect")]
    public class LinearGradientEffect : BaseGradientEffect {
        [SerializeField]
        public float _length = 1;

        [SerializeField, Range(0, 360)]
        public float _angle;

        [SerializeField, Range(0, 1)]
        public float _centerX = .5f;

        [SerializeField, Range(0, 1)]
        public float _centerY = .5f;

        private Vector2 CenterNormalized => new Vector2(_centerX, _centerY);

        protected override Color GetColorMultiplier(Vector2 normalized) {
            var   dir    = VectorUtil.GetDirection(_angle * Mathf.Deg2Rad);
            float dot    = Vector2.Dot(dir, normalized - CenterNormalized);
            // Offset by 0.5 so the center samples mid-gradient; e.g. with _length 1, a vertex 0.3
            // along the axis from the center samples at 0.8, and _length 2 doubles that to 1.6.
            float length = (.5f + dot) * _length;
            return PaletteGradient.Evaluate(length);
        }
    }
}
