/*
 * Vertex color use: none, multiply albedo, or multiply universal; None is the default.
 */
namespace PrinoNo.RenderingLib.Runtime.Models.Materials.Enumerations
{
    public enum VertexColorUsingKind
    {
        None,
        MultiplyAlbedo,
        MultiplyUniversal,
    }
}
