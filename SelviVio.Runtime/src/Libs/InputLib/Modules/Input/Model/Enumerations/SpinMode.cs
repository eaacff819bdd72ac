/*
 * Spin modes; None (0) is the default and means no spinning.
 */
namespace SelviVio.Runtime.Libs.InputLib.Modules.Input.Model.Enumerations {

    public enum SpinMode {
        None,
        Head,
        Hand
    }
}
