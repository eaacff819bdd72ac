/*
 * The RenderType tag key and its two values used here, Opaque and Transparent.
 */
namespace PrinoNo.RenderingLib.Runtime.Constants
{
    public static class ShadersTags
    {
        public const string RenderType  = "RenderType";
        public const string ValueOpaque = "Opaque";
        public const string ValueTransparent  = "Transparent";
    }
}
