/*
 * Render modes; Opaque is 0 and has no matching constant in ShadersKeywords.
 */
namespace PrinoNo.RenderingLib.Runtime.Models.Materials.Enumerations
{
    public enum RenderKind
    {
        Opaque,
        AlphaTestZWriteOn,
        AlphaTest,
        Transparent,
        TransparentBlur,
    }
}
