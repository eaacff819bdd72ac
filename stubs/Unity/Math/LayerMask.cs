// Stand-in for the Unity engine's LayerMask value type (UnityEngine): a 32-bit layer mask.
namespace UnityEngine
{
    public struct LayerMask
    {
        private int m_Mask;


        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };
    }
}
