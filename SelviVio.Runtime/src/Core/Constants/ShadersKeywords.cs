/*
 * Shader keyword names are matched by exact string, so their spelling must match the shader.
 */
namespace SelviVio.Runtime.Core.Constants
{
    public static class ShadersKeywords
    {
        public const string DetailMaps = "_DETAIL_MULX2";
    }
}
