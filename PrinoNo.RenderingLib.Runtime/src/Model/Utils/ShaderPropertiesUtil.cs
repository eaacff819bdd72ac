/*
 * Maps a shader's property index to that property's name ID. On the first request for a shader it
 * stores the shader's full ID array in a static dictionary, so later lookups skip querying the
 * shader.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PrinoNo.RenderingLib.Runtime.Model.Utils
{
    public static class ShaderPropertiesUtil
    {
        private static readonly Dictionary<Shader, int[]> IdsByShader = new Dictionary<Shader, int[]>();
        
        public static int GetId(this Shader shader, int propertyIndex)
        {
            var ids = GetIds(shader);

            // Out-of-range indices give -1 instead of throwing: for a shader with 3 properties,
            // indices 0 to 2 are valid and 3 returns -1.
            if (propertyIndex < 0 || propertyIndex >= ids.Length)
            {
                return -1;
            }

            return ids[propertyIndex];
        }
        
        private static int[] GetIds(Shader shader)
        {
            if (IdsByShader.TryGetValue(shader, out var ids))
            {
                return ids;
            }

            // Builds one ID for each index from 0 to GetPropertyCount() - 1, in the shader's
            // property order.
            ids = Enumerable.Range(0, shader.GetPropertyCount())
                .Select(shader.GetPropertyNameId)
                .ToArray();
            IdsByShader[shader] = ids;

            return ids;
        }
    }
}
