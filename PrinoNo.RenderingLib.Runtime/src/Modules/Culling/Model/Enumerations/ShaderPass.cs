/*
 * Shader passes numbered 0 to 6: Blockers, Visibility, its R, G, B and A variants, then Debug.
 */
namespace PrinoNo.RenderingLib.Runtime.Modules.Culling.Model.Enumerations
{
    public enum ShaderPass
    {
        Blockers,
        Visibility,
        VisibilityR,
        VisibilityG,
        VisibilityB,
        VisibilityA,
        Debug,
    }
}
