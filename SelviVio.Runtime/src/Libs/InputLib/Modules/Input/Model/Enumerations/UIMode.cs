/*
 * Four UI layers; Hud is the default (0).
 */
namespace SelviVio.Runtime.Libs.InputLib.Modules.Input.Model.Enumerations {

    public enum UIMode {
        Hud,
        Middle,
        Top,
        Popup
    }
}
