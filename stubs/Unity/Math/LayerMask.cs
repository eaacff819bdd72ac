// Stand-in for the Unity engine's LayerMask value type (UnityEngine): a 32-bit layer mask, and the layer names table.
// The game's own layer names live in its project settings, which are not shipped: the engine's built-in layers are
// fixed, and each other name gets the next free user layer (8..31) the first time it is asked for, then keeps it.
namespace UnityEngine
{
    public struct LayerMask
    {
        private int m_Mask;

        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
            null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
            null, null, null, null, null, null, null, null };

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int index = System.Array.IndexOf(names, layerName);
            if (index >= 0) return index;
            for (int i = 8; i < names.Length; i++)
            {
                if (names[i] != null) continue;
                names[i] = layerName;
                return i;
            }
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };
    }
}
