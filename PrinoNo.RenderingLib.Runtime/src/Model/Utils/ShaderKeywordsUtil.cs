/*
 * Turns shader keywords on or off, either on one material or globally for all shaders through the
 * Shader class.
 */
using UnityEngine;

namespace PrinoNo.RenderingLib.Runtime.Model.Utils
{
    public static class ShaderKeywordsUtil
    {
        /// <summary>
        /// Walks the keyword list the material reports and disables each entry.
        /// </summary>
        public static void DisableShaderKeywords(Material material)
        {
            foreach (string keyword in material.shaderKeywords)
            {
                material.DisableKeyword(keyword);
            }
        }

        /// <summary>
        /// Only this material's variant selection changes; other materials using the same shader
        /// keep their state.
        /// </summary>
        public static void ChangeKeywordState(Material material, string keyword, bool isEnabled)
        {
            if (isEnabled)
            {
                material.EnableKeyword(keyword);
            }
            else
            {
                material.DisableKeyword(keyword);
            }
        }

        /// <summary>
        /// Global keyword state applies to every shader; RenderingModel uses this for its quality
        /// tier keywords.
        /// </summary>
        public static void ChangeKeywordState(string keyword, bool isEnabled)
        {
            if (isEnabled)
            {
                Shader.EnableKeyword(keyword);
            }
            else
            {
                Shader.DisableKeyword(keyword);
            }
        }
    }
}
