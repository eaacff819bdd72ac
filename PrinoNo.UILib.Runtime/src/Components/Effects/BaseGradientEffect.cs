/*
 * Base mesh effect that tints each vertex of the attached graphic: the vertex position is mapped
 * into the graphic's pixel-adjusted rect as a normalized point, and the subclass turns that point
 * into a colour that multiplies the existing vertex colour.
 */
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.UILib.Runtime.Models;

namespace PrinoNo.UILib.Runtime.Components.Effects {
    public abstract class BaseGradientEffect : BaseMeshEffect {
        /// <summary>
        /// Scratch vertex shared by every instance, read, tinted and written back for each index in
        /// turn.
        /// </summary>
        private static UIVertex _vertex;
        [SerializeField]
        private Gradient _gradient = new Gradient();
        [SerializeField]
        private bool _usePaletteOverride = true;
        protected Gradient PaletteGradient { get; } = new Gradient();
        protected abstract Color GetColorMultiplier(Vector2 normalized);
        
        public override void ModifyMesh(VertexHelper vh) {
            if (enabled) {
                Rect rect = graphic.GetPixelAdjustedRect();
                // Refreshes PaletteGradient from the serialized gradient and override flag before
                // any subclass evaluates it in the loop below.
                PaletteModel.SetPaletteGradient(_gradient, PaletteGradient, _usePaletteOverride);
                for (int i = 0; i < vh.currentVertCount; i++) {
                    vh.PopulateUIVertex(ref _vertex, i);
                    _vertex.color *= GetColorMultiplier(Rect.PointToNormalized(rect, _vertex.position));
                    vh.SetUIVertex(_vertex, i);
                }
            }
        }
    }
}
