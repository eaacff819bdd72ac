/*
 * Coloring modes None, Single or Multi; None is 0 and the default.
 */
namespace PrinoNo.RenderingLib.Runtime.Models.Materials.Enumerations
{
    public enum ColoringKind
    {
        None,
        Single,
        Multi,
    }
}
