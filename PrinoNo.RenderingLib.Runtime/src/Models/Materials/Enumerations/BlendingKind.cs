/*
 * Blending modes for materials; Default is 0 and so the default value.
 */
namespace PrinoNo.RenderingLib.Runtime.Models.Materials.Enumerations
{
    public enum BlendingKind
    {
        Default,
        Multiply,
        Screen,
        HardLight,
        Overlay,
    }
}
