/*
 * Shader kinds; Unknown is 0, so an unset value reads as Unknown.
 */
namespace PrinoNo.RenderingLib.Runtime.Models.Materials.Enumerations
{
    public enum ShaderKind
    {
        Unknown,
        Lit,
        Unlit,
    }
}
