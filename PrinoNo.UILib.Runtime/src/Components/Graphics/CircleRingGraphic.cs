/*
 * Builds a ring or arc mesh. The border width is scaled by the UI config multiplier, the center is
 * found the same way as for the disk, and the inner and outer colors are tinted by the graphic
 * color. VertexUtil.AddRingMesh then fills the cleared vertex helper.
 */
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.UILib.Runtime.Model.Utils;

namespace PrinoNo.UILib.Runtime.Components.Graphics
{
    [AddComponentMenu("PrinoNo/" + nameof(CircleRingGraphic))]
    public class CircleRingGraphic : BaseCircleGraphic
    {
        [SerializeField] protected float _border = 10F;

        protected override void PopulateMesh(VertexHelper vh, Rect rect, Color32 color32)
        {
            var border = _border * UiConfig._borderMultiplier;
            var isAsymmetric = IsAsymmetric(_centerX, _centerY);
            var center = GetCenter(CenterNormalized, rect, isAsymmetric);
            var colorInner = color32 * _colorInner;
            var colorExternal = color32 * _colorExternal;

            vh.Clear();
            VertexUtil.AddRingMesh(border, center, rect, isAsymmetric, _angleStart, _angleFill, _numSectors,
                vh, rect, colorInner, colorExternal);
        }
    }
}
