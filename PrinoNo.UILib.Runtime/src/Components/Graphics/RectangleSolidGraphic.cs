/*
 * Fills the rect with a triangle fan around a center vertex. Vertex 0 is the rect center in the
 * inner colour; each corner then adds either a rounded disk or one external-colour vertex at the
 * corner, while its vertex indexes are recorded in order. Consecutive recorded indexes are joined
 * to the center, the last wrapping to the first. The middle colour is passed only to
 * rounded-corner disks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.UILib.Runtime.Model.Utils;

namespace PrinoNo.UILib.Runtime.Components.Graphics {
    [AddComponentMenu("PrinoNo/RectangleSolidGraphic")]
    public class RectangleSolidGraphic : BaseRectangleGraphic {
        /// <summary>
        /// Four corners times three entries, the most a rounded corner records.
        /// </summary>
        private const int MaxNonCorners = 12;

        [SerializeField]
        protected Color _colorMiddle = Color.white;

        private readonly List<int> _indexesForNonCorners = new List<int>(MaxNonCorners);

        protected override void PopulateMesh(VertexHelper vh, Rect rect, Color32 color32) {
            UpdateArrays(rect);
            var   center   = rect.center;
            Color colorIn  = color32 * _colorInner;
            Color colorMid = color32 * _colorMiddle;
            Color colorOut = color32 * _colorExternal;
            _indexesForNonCorners.Clear();
            vh.Clear();
            // Added right after vh.Clear, so the center is index 0, which every fan triangle uses.
            VertexUtil.AddVert(vh, colorIn, center, rect);
            ProcessCorners(_numCornerSectors, vh, rect, colorMid, colorOut);
            AddNonCornersTriangles(vh);
        }

        private void ProcessCorners(int numSectors, VertexHelper vh, Rect rect, Color32 colorMiddle,
                                    Color32 colorExternal) {
            for (int i = 0; i < HasCornerArray.Length; i++) {
                if (HasCornerArray[i]) {
                    // Records the disk's first two vertices in reverse order and, once the disk is
                    // added, its last vertex.
                    _indexesForNonCorners.Add(vh.currentVertCount + 1);
                    _indexesForNonCorners.Add(vh.currentVertCount);
                    AddDiskCorner(i, numSectors, vh, rect, colorMiddle, colorExternal);
                    _indexesForNonCorners.Add(vh.currentVertCount - 1);
                } else {
                    _indexesForNonCorners.Add(vh.currentVertCount);
                    VertexUtil.AddVert(vh, colorExternal, RectCorners[i], rect);
                }
            }
        }

        private void AddNonCornersTriangles(VertexHelper vh) {
            for (int i = 0; i < _indexesForNonCorners.Count; i++) {
                // The last entry wraps to the first; e.g. with four plain corners at indexes 1 to
                // 4 this yields triangles (0,1,2), (0,2,3), (0,3,4) and (0,4,1).
                int vertIndex2 = i < _indexesForNonCorners.Count - 1 ? i + 1 : 0;
                vh.AddTriangle(0, _indexesForNonCorners[i], _indexesForNonCorners[vertIndex2]);
            }
        }
    }
}
