/*
 * Per-billboard fragment record: a coloring integer, a base color, and three slots that each have
 * a source and a target HSV range, stored as min and max, plus one sharpness value. Sequential
 * layout fixes the field order so the bytes line up with Stride.
 */
using System.Runtime.InteropServices;
using UnityEngine;
 


namespace PrinoNo.RenderingLib.Runtime.Modules.Billboards.Model.VO
{
    [StructLayout(LayoutKind.Sequential)]
    [System.Serializable]
    public struct BillboardFrag
    {
        /// <summary>
        /// One int plus 55 floats: Color 4, twelve Vector4 48, three sharpness 3, for 224 bytes in
        /// total.
        /// </summary>
        public const int Stride = sizeof(int) + sizeof(float) * 55;
        
        public int _coloring;
        public Color _color0;
        public Vector4 _sourceHsvMin0;
        public Vector4 _sourceHsvMin1;
        public Vector4 _sourceHsvMin2;
        public Vector4 _sourceHsvMax0;
        public Vector4 _sourceHsvMax1;
        public Vector4 _sourceHsvMax2;
        public Vector4 _targetHsvMin0;
        public Vector4 _targetHsvMin1;
        public Vector4 _targetHsvMin2;
        public Vector4 _targetHsvMax0;
        public Vector4 _targetHsvMax1;
        public Vector4 _targetHsvMax2;
        public float _sharpness0;
        public float _sharpness1;
        public float _sharpness2;
    }
}
