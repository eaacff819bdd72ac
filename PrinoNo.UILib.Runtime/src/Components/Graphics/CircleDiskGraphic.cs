/*
 * Builds a filled circle or sector mesh. It works out the circle center from the normalized center
 * and, optionally, a separate point that the triangles fan from. It tints the inner and outer
 * colors by the graphic color, clears the vertex helper and passes everything to
 * VertexUtil.AddDiskMesh.
 */
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Constants;
using PrinoNo.UILib.Runtime.Model.Utils;

namespace PrinoNo.UILib.Runtime.Components.Graphics
{
    [AddComponentMenu("PrinoNo/" + nameof(CircleDiskGraphic))]
    public class CircleDiskGraphic : BaseCircleGraphic
    {
        [SerializeField] private bool _useTrianglesCenter;
        [SerializeField] private bool _useInvertedTriangles;

        [SerializeField]
        private Vector2 _trianglesCenter = CoreLibValues.Half2;

        protected override void PopulateMesh(VertexHelper vh, Rect rect, Color32 color32)
        {
            var isAsymmetric = IsAsymmetric(_centerX, _centerY);
            var center = GetCenter(CenterNormalized, rect, isAsymmetric);
            // Without the option, the triangles fan from the circle center itself.
            var trianglesCenter = _useTrianglesCenter ? GetTrianglesCenter(rect) : center;
            var colorInner = color32 * _colorInner;
            var colorExternal = color32 * _colorExternal;

            vh.Clear();
            VertexUtil.AddDiskMesh(_useInvertedTriangles, trianglesCenter, center, rect, isAsymmetric, _angleStart,
                _angleFill, _numSectors, vh, rect, colorInner, colorExternal);
        }

        private Vector2 GetTrianglesCenter(Rect rect)
        {
            if (IsAsymmetric(_trianglesCenter.x, _trianglesCenter.y))
            {
                // A triangles center of (0.25, 0.75) in a rect at (0,0) sized 100 by 100 gives
                // (25, 75); the unclamped lerp lets values outside 0..1 land outside the rect.
                var x = Mathf.LerpUnclamped(rect.x, rect.xMax, _trianglesCenter.x);
                var y = Mathf.LerpUnclamped(rect.y, rect.yMax, _trianglesCenter.y);
                return new Vector2(x, y);
            }

            return rect.center;
        }
    }
}
