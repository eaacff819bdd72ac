/*
 * Three uint indices named for frag, state and vert; with sequential layout, Stride totals 12
 * bytes in the declared order.
 */
using System.Runtime.InteropServices;
 


namespace PrinoNo.RenderingLib.Runtime.Modules.Billboards.Model.VO
{
    [StructLayout(LayoutKind.Sequential)]
    public struct BillboardTriangle
    {
        public const int Stride = sizeof(uint) * 3;
        
        public uint IndexFrag;
        public uint IndexState;
        public uint IndexVert;
    }
}
