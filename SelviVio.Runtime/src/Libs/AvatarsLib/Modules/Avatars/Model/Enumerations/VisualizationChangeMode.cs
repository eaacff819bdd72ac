/*
 * Two ways to apply a visualization change; Simple is the default.
 */
namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Enumerations {

    public enum VisualizationChangeMode {
        Simple,
        Effect
    }
}
