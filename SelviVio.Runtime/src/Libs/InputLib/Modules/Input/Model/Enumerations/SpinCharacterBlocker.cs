/*
 * Two reasons spinning is blocked; Sit is the default (0).
 */
namespace SelviVio.Runtime.Libs.InputLib.Modules.Input.Model.Enumerations {

    public enum SpinCharacterBlocker {
        Sit,
        Eye
    }
}
