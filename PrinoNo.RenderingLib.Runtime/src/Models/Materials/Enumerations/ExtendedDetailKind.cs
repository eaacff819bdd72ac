/*
 * Detail extent: none, albedo only, or all maps; None is the default.
 */
namespace PrinoNo.RenderingLib.Runtime.Models.Materials.Enumerations
{
    public enum ExtendedDetailKind
    {
        None,
		OnlyAlbedo,
		AllMaps,
    }
}
