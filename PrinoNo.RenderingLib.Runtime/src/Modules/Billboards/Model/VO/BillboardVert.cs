/*
 * Billboard vertex record holding a linear depth offset, a 2D position and a UV; Stride is five
 * floats, 20 bytes, in sequential field order.
 */
using System.Runtime.InteropServices;
using UnityEngine;
 


namespace PrinoNo.RenderingLib.Runtime.Modules.Billboards.Model.VO
{
    [StructLayout(LayoutKind.Sequential)]
    [System.Serializable]
    public struct BillboardVert
    {
        public const int Stride = sizeof(float) * 5;
        
        public float    _linearDepthOffset;
        public Vector2  _position;
        public Vector2  _uv;
    }
}
