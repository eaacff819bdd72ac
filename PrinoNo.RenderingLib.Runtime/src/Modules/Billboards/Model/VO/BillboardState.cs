/*
 * Billboard motion state: a facing direction, start and end positions and times, and a uint state
 * word.
 */
using System.Runtime.InteropServices;
using UnityEngine;
 


namespace PrinoNo.RenderingLib.Runtime.Modules.Billboards.Model.VO
{
    [StructLayout(LayoutKind.Sequential)]
    public struct BillboardState
    {
        /// <summary>
        /// Nine Vector3 floats, two times and the uint, which counts as a float since both take
        /// four bytes: 48 bytes.
        /// </summary>
        public const int Stride = sizeof(float) * 12;
        
        public Vector3  Forward;
        public Vector3  PositionBegin;
        public Vector3  PositionEnd;
        public float    TimeBegin;
        public float    TimeEnd;
        public uint     State;
    }
}
