/*
 * Shader quality levels; Low is 0, so it is the default value.
 */
namespace PrinoNo.RenderingLib.Runtime.Model.Enumerations
{
    public enum ShadersQualityKind
    {
        Low,
        Medium,
        Ultra,
    }
}
