/*
 * Four options; unlike MultiplyUniversalRbKind, this one also offers Uv6. None is 0.
 */
namespace PrinoNo.RenderingLib.Runtime.Models.Materials.Enumerations
{
    public enum MultiplyUniversalGaKind
    {
        None,
        VertexColor,
        Uv5,
        Uv6,
    }
}
