/*
 * Derives a material's render queue from its shader kind, render kind and feature flags, so
 * materials with the same settings share a queue and materials with different settings sort apart.
 */
using PrinoNo.RenderingLib.Runtime.Constants;
using PrinoNo.RenderingLib.Runtime.Models.Materials.Enumerations;
using UnityEngine;

namespace PrinoNo.RenderingLib.Runtime.Models.Materials.Utils
{
    /// <remarks>
    /// <b>RenderType</b>(ShaderKind) & <b>RenderKind</b>(Offset) & <b>Properties</b>(Offset) --> <b>RenderQueue</b>
    /// </remarks>
    public static class RenderQueueUtil
    {
        private const int Queue500 = 500;
        private const int Queue1500 = 1500;
        private const int LitBaseOffset = 50;
        private const int UnlitBaseOffset = 1;

        public static int GetQueue(Material material)
        {
            // The stored int is read with GetFloat and truncated before the cast.
            var shaderKind = (ShaderKind)(int)material.GetFloat(ShadersProperties.IdShaderKind);

            return GetQueue(material, shaderKind);
        }

        public static int GetQueue(Material material, ShaderKind shaderKind)
        {
            var renderKind = (RenderKind)(int)material.GetFloat(ShadersProperties.IdRenderKind);
            // Each render kind gets a 500-wide band starting at 1500: a kind with value 1 starts
            // at 2000.
            int renderOffset = Queue1500 + Queue500 * (int)renderKind;

            return shaderKind switch
            {
                ShaderKind.Lit => renderOffset + GetLitOffset(material),
                ShaderKind.Unlit => renderOffset + GetUnlitOffset(material),
                _ => renderOffset,
            };
        }


        private static int GetLitOffset(Material material)
        {
            var cullMode = (UnityEngine.Rendering.CullMode)material.GetInt(ShadersProperties.IdCull);
            bool isReceiveShadows = material.GetInt(ShadersProperties.IdReceiveShadows) > 0;
            bool isHighlightsAndReflections = material.GetInt(ShadersProperties.IdHighlightsAndReflections) > 0;
            bool isUseDetails = material.GetInt(ShadersProperties.IdUseDetails) > 0;

            // Back culling adds 0, Front 1 and Off 2, and the flags add 3, 6 and 12, so every
            // combination lands on a distinct offset from 50 to 73. Example: kind 1 with Back
            // culling and with shadows and highlights on gives 2000 + 50 + 3 + 6 = 2059.
            return LitBaseOffset + (int)UnityEngine.Rendering.CullMode.Back - (int)cullMode +
                   ( isReceiveShadows ? 1 : 0 ) * 3 +
                   ( isHighlightsAndReflections ? 1 : 0 ) * 6 +
                   ( isUseDetails ? 1 : 0 ) * 12;
        }

        private static int GetUnlitOffset(Material material)
        {
            var cullMode = (UnityEngine.Rendering.CullMode)material.GetInt(ShadersProperties.IdCull);
            bool isUseVertexColor = material.GetInt(ShadersProperties.IdUseVertexColor) > 0;
            bool isUseTexture = material.GetInt(ShadersProperties.IdUseTexture) > 0;

            // Same scheme with base 1 and weights 3 and 6, giving offsets 1 to 12, all below every
            // lit offset.
            return UnlitBaseOffset + (int)UnityEngine.Rendering.CullMode.Back - (int)cullMode +
                   ( isUseVertexColor ? 1 : 0 ) * 3 +
                   ( isUseTexture ? 1 : 0 ) * 6;
        }
    }
}
