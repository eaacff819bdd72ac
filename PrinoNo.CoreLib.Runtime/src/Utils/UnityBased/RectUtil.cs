/*
 * Computes aspect-preserving sizes, grid layouts, and UV scale, offset or rectangles. GetSize fits
 * a size inside an area or makes it cover the area. The grid helpers build on GetSize, and
 * GetScaleOffset calls it with the opposite mode to get a centered UV window, mirrored per flip
 * flag.
 */
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Enumerations;

namespace PrinoNo.CoreLib.Runtime.Utils.UnityBased
{
    public static class RectUtil
    {
        public static Vector2 GetGridCellSize(Vector2 area, Vector2 cellAspectRatio, Vector2Int gridNum)
        {
            // The whole grid, cellAspectRatio times the counts, is fitted into area and then split
            // per cell: area (300,200), ratio (1,1) and grid (3,2) fit (3,2) to (300,200), giving
            // cells of (100,100).
            var size = GetSize(new Vector2(cellAspectRatio.x * gridNum.x, cellAspectRatio.y * gridNum.y), area, ScaleMode.ScaleToFit);
            return new Vector2(size.x / gridNum.x, size.y / gridNum.y);
        }
        
        public static Vector2Int GetGridNum(Vector2 area, Vector2 cellAspectRatio, int numCells)
        {
            var max = Vector2Int.one;
            var maxArea = float.MinValue;
            // Each x-count i from 1 to numCells is tried with enough y-cells to hold numCells, and
            // >= lets a later i win ties. With area (300,200), ratio (1,1) and 5 cells, (3,2)
            // gives 100-wide cells and beats (2,3) and (4,2). numCells 0 returns (1,1).
            for (var i = 1; i <= numCells; i++)
            {
                var col = Mathf.CeilToInt(numCells * 1f / i);
                var num = new Vector2Int(i, col);
                var cell = GetGridCellSize(area, cellAspectRatio, num);
                var cellArea = cell.x * cell.y;
                if (cellArea >= maxArea)
                {
                    maxArea = cellArea;
                    max = num;
                }
            }

            return max;
        }

        public static Vector4 GetScaleOffset(Vector2 aspectRatio, Vector2 textureSize, ScaleMode mode, FlipModes flipModes)
        {
            var inverted = GetInverted(mode);
            // The opposite mode selects the sampled window: texture (200,100), aspect (1,1) and
            // ScaleAndCrop give scale (0.5,1) and offset (0.25,0), a centered crop, while
            // ScaleToFit gives scale (1,2) and offset (0,-0.5).
            var size = GetSize(aspectRatio, textureSize, inverted);
            var scale = new Vector2(size.x / textureSize.x, size.y / textureSize.y);
            var offset = (Vector2.one - scale) / 2;
            
            scale = GetScale(scale, flipModes); 
            offset = GetOffset(offset, flipModes);
            
            return new Vector4(scale.x, scale.y, offset.x, offset.y);
        }
        
        public static Vector2 GetSize(Vector2 original, Vector2 area, ScaleMode mode)
        {
            var scaleFactors = GetScaleFor(original, area);
            // ScaleToFit takes the smaller factor so original fits inside area, and ScaleAndCrop
            // takes the larger so it covers area; other modes return area. (16,9) in (100,100)
            // gives (100,56.25) or (177.8,100).
            return mode switch
            {
                ScaleMode.ScaleAndCrop => original * Mathf.Max(scaleFactors.x, scaleFactors.y),
                ScaleMode.ScaleToFit => original * Mathf.Min(scaleFactors.x, scaleFactors.y),
                _ => area,
            };
        }

        public static Rect GetRectUV(FlipModes flipModes)
        {
            var position = new Vector2
            {
                x = flipModes.HasFlag(FlipModes.Horizontal) ? 1 : 0,
                y = flipModes.HasFlag(FlipModes.Vertical) ? 1 : 0,
            };
            // A flipped axis starts at 1 with size -1, so the UV rectangle runs from 1 back to 0.
            var size = new Vector2
            {
                x = flipModes.HasFlag(FlipModes.Horizontal) ? -1f : 1f,
                y = flipModes.HasFlag(FlipModes.Vertical) ? -1f : 1f
            };
            return new Rect(position, size);
        }
        
        private static ScaleMode GetInverted(ScaleMode mode)
        {
            return mode switch
            {
                ScaleMode.ScaleAndCrop => ScaleMode.ScaleToFit,
                ScaleMode.ScaleToFit => ScaleMode.ScaleAndCrop,
                _ => ScaleMode.StretchToFill,
            };
        }
        
        private static Vector2 GetScale(Vector2 scale, FlipModes flipModes)
        {
            return new Vector2
            {
                x = flipModes.HasFlag(FlipModes.Horizontal) ? -scale.x : scale.x,
                y = flipModes.HasFlag(FlipModes.Vertical) ? -scale.y : scale.y,
            };
        }
        
        private static Vector2 GetScaleFor(Vector2 original, Vector2 area)
        {
            var x = area.x / original.x;
            var y = area.y / original.y;
            return new Vector2(x, y);
        }

        private static Vector2 GetOffset(Vector2 scale, FlipModes flipModes)
        {
            return new Vector2
            {
                x = flipModes.HasFlag(FlipModes.Horizontal) ? 1f - scale.x : scale.x,
                y = flipModes.HasFlag(FlipModes.Vertical) ? 1f - scale.y : scale.y,
            };
        }
    }
}
