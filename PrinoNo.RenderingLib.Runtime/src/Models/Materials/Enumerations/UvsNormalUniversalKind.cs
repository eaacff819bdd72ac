/*
 * UV channel choices: Uv0 (0, the default), Uv3, or both Uv3 and Uv4.
 */
namespace PrinoNo.RenderingLib.Runtime.Models.Materials.Enumerations
{
    public enum UvsNormalUniversalKind
    {
        Uv0,
        Uv3,
        Uv3And4,
    }
}
