/*
 * Three options, None (0), VertexColor and Uv5; it has no Uv6 member.
 */
namespace PrinoNo.RenderingLib.Runtime.Models.Materials.Enumerations
{
    public enum MultiplyUniversalRbKind
    {
        None,
        VertexColor,
        Uv5,
    }
}
