/*
 * Builds a border frame mesh around the rect. For each corner it adds either a quarter ring, when
 * the corner is rounded, or one inner and one external vertex, and records a start pair and an end
 * pair of vertex indexes for that corner. After all corners are added, straight edge strips join
 * each corner's end pair to the next corner's start pair, wrapping from the fourth corner back to
 * the first. Corner flags, radii and positions come from the base class and are refreshed by
 * UpdateArrays first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.UILib.Runtime.Model.Utils;

namespace PrinoNo.UILib.Runtime.Components.Graphics {
    [AddComponentMenu("PrinoNo/RectangleFrameGraphic")]
    public class RectangleFrameGraphic : BaseRectangleGraphic {
        private const int NonCornersQuads = 4;
        private const int InQuadIndexes = NonCornersQuads;
        /// <summary>
        /// Four corners times four entries: a start pair and an end pair per corner, the count
        /// AddNonCornersTriangles indexes into.
        /// </summary>
        private const int NonCornersIndexes = NonCornersQuads * InQuadIndexes;

        [SerializeField]
        protected float _border = 10;

        private readonly List<int> _indexesForNonCorners = new List<int>(NonCornersIndexes);
        private float Border => _border * UiConfig._borderMultiplier;

        protected override void PopulateMesh(VertexHelper vh, Rect rect, Color32 color32) {
            UpdateArrays(rect);
            Color colorInner   = color32 * _colorInner;
            Color colorExternal = color32 * _colorExternal;

            // Both lists are reset because the recorded entries are absolute vertex indexes of
            // this rebuild.
            _indexesForNonCorners.Clear();
            vh.Clear();
            ProcessCorners(_numCornerSectors, vh, rect, colorInner, colorExternal);
            AddNonCornersTriangles(vh);
        }

        private void AddNonCornersTriangles(VertexHelper vh) {
            for (int i = 0; i < NonCornersQuads; i++) {
                // Pairs the previous corner's end pair with corner i's start pair; for i = 0 this
                // wraps to entries 14, 15 and 1, 0, for i = 1 it uses entries 2, 3 and 5, 4.
                int i0 = (i == 0 ? NonCornersIndexes : i * InQuadIndexes) - 2;
                int i1 = i0 + 1;
                int i2 = 1 + i * InQuadIndexes;
                int i3 = i2 - 1;
                vh.AddTriangle(_indexesForNonCorners[i0], _indexesForNonCorners[i1], _indexesForNonCorners[i2]);
                vh.AddTriangle(_indexesForNonCorners[i0], _indexesForNonCorners[i2], _indexesForNonCorners[i3]);
            }
        }

        private void AddRing(int i, int numSectors, VertexHelper vh, Rect rect, Color32 colorInner,
                             Color32 colorExternal) {
            // Start angles are 180, 270, 0 and 90 degrees for i = 0 to 3, and each ring sweeps 90
            // degrees from there.
            float angle0 = 90f * (i > 1 ? i - 2 : i + 2);
            float rad    = RadiusArray[i];
            Vector2 center2 = RectCorners[i];

            float diameter = rad * 2;
            var   inDisk   = new Rect(0, 0, diameter, diameter);
            // Shifts the disk center by the radius on both axes, +x for i < 2 and +y for i 0 or 3,
            // so it sits one radius away from the corner.
            center2.x += i < 2 ? rad : -rad;
            center2.y += i is 0 or 3 ? rad : -rad;
            inDisk.center = center2;

            VertexUtil.AddRingMesh(Border, center2, inDisk, false, angle0,
                                   90, numSectors, vh, rect, colorInner, colorExternal);
        }

        private void AddTwoIndexesForNonCorners(int index0, int index1) {
            _indexesForNonCorners.Add(index0);
            _indexesForNonCorners.Add(index1);
        }

        private Vector2 GetBorderCorner(int i) {
            // Offsets the corner by Border in the opposite sense to the disk-center shift in
            // AddRing; e.g. corner 0 moves by (-Border, -Border).
            float x = RectCorners[i].x + (i < 2 ? -Border : Border);
            float y = RectCorners[i].y + (i is 0 or 3 ? -Border : Border);
            return new Vector2(x, y);
        }

        private void ProcessCorners(int numSectors, VertexHelper vh, Rect rect, Color32 colorInner,
                                    Color32 colorExternal) {
            for (int i = 0; i < HasCornerArray.Length; i++) {
                if (HasCornerArray[i]) {
                    // The ring's first two vertices take the next two indexes; its last two are
                    // read back once it has been added.
                    AddTwoIndexesForNonCorners(vh.currentVertCount, vh.currentVertCount + 1);
                    AddRing(i, numSectors, vh, rect, colorInner, colorExternal);
                    AddTwoIndexesForNonCorners(vh.currentVertCount - 2, vh.currentVertCount - 1);
                } else {
                    Vector2 borderCorner = GetBorderCorner(i);
                    // A zero or negative Border swaps the two positions, putting the external
                    // colour at the rect corner and the inner colour at the offset point.
                    Vector2 newVert1     = Border > 0 ? borderCorner      : RectCorners[i];
                    Vector2 newVert2     = Border > 0 ? RectCorners[i] : borderCorner;
                    // The same vertex pair is recorded twice, as both start and end pair, so the
                    // edge strips on either side attach to it.
                    AddTwoIndexesForNonCorners(vh.currentVertCount, vh.currentVertCount + 1);
                    AddTwoIndexesForNonCorners(vh.currentVertCount, vh.currentVertCount + 1);
                    VertexUtil.AddVert(vh, colorInner, newVert2, rect);
                    VertexUtil.AddVert(vh, colorExternal, newVert1, rect);
                }
            }
        }
    }
}
