/*
 * Culling pass modes Depth, Color and Debug; Depth is 0, the default.
 */
namespace PrinoNo.RenderingLib.Runtime.Modules.Culling.Model.Enumerations
{
    public enum CullingPassMode
    {
        Depth,
        Color,
        Debug,
    }
}
