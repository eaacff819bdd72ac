/*
 * Builds filled-ellipse and elliptic-ring meshes into a UI VertexHelper and skews vertices already
 * in it. Both mesh builders append after the existing vertices, using vh.currentVertCount as their
 * base index, and split the fill angle into equal segments via Values. Rim points lie on an
 * ellipse whose semi-axes are half the given rect. With the asymmetric option they use the
 * distances from the center to the rect's edges per quadrant instead. A fill under 360 degrees
 * adds a closing vertex, while a full circle reuses the first rim vertex. UVs come from each
 * position's place within the graphic's rect.
 */
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace PrinoNo.UILib.Runtime.Model.Utils
{
    public static class VertexUtil
    {
        /// <summary>
        /// Scratch vertex reused by ApplySkew to read and write back each vertex.
        /// </summary>
        private static UIVertex _vertex;

        public static void AddVert(VertexHelper vh, Color32 color32, Vector2 position, Rect rect)
        {
            // The UV is the point's normalized position in rect: in a 100x100 rect at the origin,
            // (25, 50) gets (0.25, 0.5).
            vh.AddVert(position, color32, Rect.PointToNormalized(rect, position));
        }

        public static void AddDiskMesh(Vector2 center, Rect diskRect, bool isAsymmetric, float angleStart, float angleFill
            , int numSegments, VertexHelper vh, Rect rect, Color32 colorInner, Color32 colorExternal)
        {
            AddDiskMesh(false, center, center, diskRect, isAsymmetric, angleStart, angleFill, numSegments, vh, rect
                , colorInner, colorExternal);
        }

        public static void AddDiskMesh(bool useInvertedTriangles, Vector2 trianglesCenter, Vector2 center
            , Rect diskRect, bool isAsymmetric, float angleStart, float angleFill, int numSegments
            , VertexHelper vh, Rect rect, Color32 colorInner, Color32 colorExternal)
        {
            // Base index of this mesh; all triangle indices below are offsets from it.
            var middle = vh.currentVertCount;
            var values = new Values(angleStart, angleFill, numSegments, diskRect);
            // Hub vertex in the inner color, placed at trianglesCenter, which may differ from the
            // ellipse center used for the rim.
            AddVert(vh, colorInner, trianglesCenter, rect);
            AddVert(vh, colorExternal, GetPosition(center, values.RadiansStart, values.Radius2, diskRect, isAsymmetric)
                , rect);
            for (int i = 1; i <= numSegments; i++)
            {
                // For a full circle the last step adds no vertex, and its triangle closes onto the
                // first rim vertex at offset 1.
                var needToAdd = values.IsOpened || i < numSegments;
                if (needToAdd)
                {
                    var radians = values.RadiansStart + values.RadiansDelta * i;
                    var position = GetPosition(center, radians, values.Radius2, diskRect, isAsymmetric);
                    AddVert(vh, colorExternal, position, rect);
                }

                // Example: 4 segments with fill 360 add offsets 0..4, and the last triangle is (0,
                // 4, 1); fill 90 adds offsets 0..5 instead. The inverted variant lists the same
                // vertices in reverse order, flipping the winding.
                if (useInvertedTriangles)
                    vh.AddTriangle(middle + (needToAdd ? i + 1 : 1), i + middle, middle);
                else
                    vh.AddTriangle(middle, i + middle, middle + (needToAdd ? i + 1 : 1));
            }
        }

        public static void AddRingMesh(float border, Vector2 center, Rect ringRect, bool isAsymmetric, float angleStart
            , float angleFill, int numSegments, VertexHelper vh, Rect rect, Color32 colorInner, Color32 colorExternal)
        {
            var border2 = new Vector2(border, border);
            var middle = vh.currentVertCount;
            var values = new Values(angleStart, angleFill, numSegments, ringRect);
            // A positive border grows the outer edge outward by border, and a negative one moves
            // the inner edge inward by its size. The ring therefore lies between the rect's
            // ellipse and the offset one. Example: semi-axes (50, 50) with border -10 give inner
            // (40, 40) and outer (50, 50).
            var offsetRadius2 = values.Radius2 + border2;
            // Rect grown by border on every side, matching the offset semi-axes for the asymmetric
            // edge distances.
            var offsetRect = new Rect(ringRect.position - border2, ringRect.size + border2 * 2f);
            var radius2External = border > 0f ? offsetRadius2 : values.Radius2;
            var radius2Inner = border > 0f ? values.Radius2 : offsetRadius2;
            var rectExternal = border > 0f ? offsetRect : ringRect;
            var rectInner = border > 0f ? ringRect : offsetRect;
            for (var i = 1; i <= numSegments; i++)
            {
                var needToAdd = values.IsOpened || i < numSegments;
                if (needToAdd)
                {
                    var radians = values.RadiansStart + values.RadiansDelta * i;
                    var positionInner = GetPosition(center, radians, radius2Inner, rectInner, isAsymmetric);
                    var positionExternal = GetPosition(center, radians, radius2External, rectExternal, isAsymmetric);
                    // The first step also adds the start pair, so pair k sits at offset 2k (inner)
                    // and 2k+1 (external).
                    if (i == 1)
                    {
                        var positionInnerStart = GetPosition(center, values.RadiansStart, radius2Inner
                            , rectInner, isAsymmetric);
                        var positionExternalStart =
                            GetPosition(center, values.RadiansStart, radius2External, rectExternal, isAsymmetric);
                        AddVert(vh, colorInner, positionInnerStart, rect);
                        AddVert(vh, colorExternal, positionExternalStart, rect);
                    }

                    AddVert(vh, colorInner, positionInner, rect);
                    AddVert(vh, colorExternal, positionExternal, rect);
                }

                var start = i * 2 - 2;
                var end = i * 2 - 1;
                // For a full circle the last quad wraps back to the start pair at offsets 0 and 1.
                var nextStart = needToAdd ? i * 2 : 0;
                var nextEnd = needToAdd ? i * 2 + 1 : 1;
                // Two triangles per segment form the quad between the previous pair and this
                // step's pair.
                vh.AddTriangle(middle + start, middle + end, middle + nextEnd);
                vh.AddTriangle(middle + start, middle + nextEnd, middle + nextStart);
            }
        }

        public static void ApplySkew(VertexHelper vh, float skew)
        {
            var count = vh.currentVertCount;
            for (var i = 0; i < count; i++)
            {
                vh.PopulateUIVertex(ref _vertex, i);
                // Shears horizontally in proportion to y. With skew 0.5, a vertex at (10, 20)
                // moves to (20, 20), and vertices on y = 0 stay put. Every vertex in vh is
                // affected, including ones added before the current mesh.
                _vertex.position += skew * _vertex.position.y * Vector3.right;
                vh.SetUIVertex(_vertex, i);
            }
        }

        private static Vector2 GetPosition(Vector2 center, float radians, Vector2 radius2, Rect rect, bool isAsymmetric)
        {
            if (isAsymmetric)
            {
                // Wraps the angle into 0..2π before choosing which rect edges set the semi-axes.
                radians = Mathf.Repeat(radians, 2 * Mathf.PI);
                // Angles up to π take the distance to the right edge and the rest take the left.
                // Angles within π/2 of 0 take the distance to the top edge and the rest take the
                // bottom. Example: center (0, 0), xMax 30, yMax 20 and angle π/4 give (30, 20).
                radius2.x = radians <= Mathf.PI ? rect.xMax - center.x : center.x - rect.xMin;
                radius2.y = Mathf.Abs(radians - Mathf.PI) * 2 >= Mathf.PI ? rect.yMax - center.y : center.y - rect.yMin;
            }

            return GetPosition(center, radians, radius2);
        }

        private static Vector2 GetPosition(Vector2 center, float radians, Vector2 radius2)
        {
            var direction = VectorUtil.GetDirection(radians);
            var offset = new Vector2(direction.x * radius2.x, direction.y * radius2.y);
            return center + offset;
        }

        /// <summary>
        /// Per-mesh angle values: the start and step in radians, whether the fill leaves a gap, and
        /// the default semi-axes as half the rect size.
        /// </summary>
        private readonly struct Values
        {
            public float RadiansStart { get; }
            public float RadiansDelta { get; }
            public bool IsOpened { get; }
            public Vector2 Radius2 { get; }

            public Values(float angleStart, float angleFill, int numSegments, Rect rect)
            {
                RadiansStart = Mathf.Deg2Rad * angleStart;
                RadiansDelta = Mathf.Deg2Rad * angleFill / numSegments;
                // A fill of exactly 360 or more counts as closed.
                IsOpened = angleFill < 360f;
                Radius2 = rect.size / 2f;
            }
        }
    }
}
