/*
 * Supplies corner data for rounded-rectangle graphics. UpdateArrays fills three four-slot arrays
 * that share one index order: 0 bottom-left, 1 top-left, 2 top-right, 3 bottom-right. They hold
 * the radii scaled by the UI config, whether each radius is positive, and the rect's corner
 * points. AddDiskCorner reads one index from those arrays to add a quarter-disk mesh, so
 * UpdateArrays must run with the current rect first.
 */
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.UILib.Runtime.Model.Utils;

namespace PrinoNo.UILib.Runtime.Components.Graphics
{
    public abstract class BaseRectangleGraphic : BaseMaskableGraphic
    {
        protected readonly float[] RadiusArray = new float[4];
        protected readonly bool[] HasCornerArray = new bool[4];
        protected readonly Vector2[] RectCorners = new Vector2[4];

        [SerializeField] protected int _numCornerSectors = 9;
        [SerializeField] private float _radiusBottomLeft = 16;
        [SerializeField] private float _radiusBottomRight = 16;
        [SerializeField] private float _radiusTopLeft = 16;
        [SerializeField] private float _radiusTopRight = 16;


        protected void UpdateArrays(Rect rect)
        {
            UpdateRadiusArray();
            UpdateHasCornerArray();
            UpdateRectCorners(rect);
        }

        protected void AddDiskCorner(int i, int numSectors, VertexHelper vh, Rect rect, Color32 colorMiddle,
            Color32 colorExternal)
        {
            // Maps index to start angle: 0 gives 180, 1 gives 270, 2 gives 0 and 3 gives 90
            // degrees, each followed by a 90-degree sweep.
            var angleStart = 90F * (i > 1 ? i - 2 : i + 2);
            var radius = RadiusArray[i];
            var corner = RectCorners[i];

            var diameter = radius * 2;
            var requiredRect = new Rect(0, 0, diameter, diameter);
            // Moves the corner inward by the radius on both axes to get the arc center; index 0 at
            // (0,0) with radius 16 gives center (16,16), and requiredRect spans (0,0) to (32,32).
            corner.x += i < 2 ? radius : -radius;
            corner.y += i is 0 or 3 ? radius : -radius;
            requiredRect.center = corner;

            VertexUtil.AddDiskMesh(corner, requiredRect,
                false, angleStart, 90F, numSectors, vh, rect, colorMiddle, colorExternal);
        }

        private void UpdateRadiusArray()
        {
            RadiusArray[0] = _radiusBottomLeft * UiConfig._radiusMultiplierBottomLeft;
            RadiusArray[1] = _radiusTopLeft * UiConfig._radiusMultiplierTopLeft;
            RadiusArray[2] = _radiusTopRight * UiConfig._radiusMultiplierTopRight;
            RadiusArray[3] = _radiusBottomRight * UiConfig._radiusMultiplierBottomRight;
        }

        private void UpdateHasCornerArray()
        {
            for (var i = 0; i < HasCornerArray.Length; i++)
            {
                HasCornerArray[i] = HasCorner(RadiusArray[i]);
            }
        }

        private void UpdateRectCorners(Rect rect)
        {
            RectCorners[0] = new Vector2(rect.xMin, rect.yMin);
            RectCorners[1] = new Vector2(rect.xMin, rect.yMax);
            RectCorners[2] = new Vector2(rect.xMax, rect.yMax);
            RectCorners[3] = new Vector2(rect.xMax, rect.yMin);
        }

        /// <summary>
        /// A corner counts only when its scaled radius is above zero, so a zero or negative radius
        /// gives no corner.
        /// </summary>
        private static bool HasCorner(float radius)
        {
            return radius > 0F;
        }
    }
}
