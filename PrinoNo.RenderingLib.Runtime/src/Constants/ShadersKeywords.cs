/*
 * Shader keyword strings, kept here so callers share one spelling for each keyword. Ultra and
 * Medium quality have keywords while Low has none here, and the render-mode keywords match
 * RenderKind members except Opaque.
 */
namespace PrinoNo.RenderingLib.Runtime.Constants
{
    public static class ShadersKeywords
    {
        public const string ShadersUltra                = "_PRINONO_SHADERS_ULTRA";
        public const string ShadersMedium               = "_PRINONO_SHADERS_MEDIUM";
        public const string HighlightsAndReflections    = "_PRINONO_HIGHLIGHTS_AND_REFLECTIONS";
        public const string AlphaTestZWriteOn           = "_PRINONO_ALPHA_TEST_ZWRITE_ON";
        public const string AlphaTest                   = "_PRINONO_ALPHA_TEST";
        public const string Transparent                 = "_PRINONO_TRANSPARENT";
        public const string TransparentBlur             = "_PRINONO_TRANSPARENT_BLUR";
        public const string UseDetails                  = "_PRINONO_USE_DETAILS";
        public const string UseVertexColor              = "_PRINONO_USE_VERTEX_COLOR";
        public const string UseTexture                  = "_PRINONO_USE_TEXTURE";
        /// <summary>
        /// These two lack the library prefix; they are the keywords Universal Render Pipeline Lit
        /// shaders use to turn off shadow receiving and environment reflections.
        /// </summary>
        public const string ReceiveShadowsOff           = "_RECEIVE_SHADOWS_OFF";
        public const string EnvironmentReflectionsOff   = "_ENVIRONMENTREFLECTIONS_OFF";
    }
}
