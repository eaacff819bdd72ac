/*
 * NSWindow stacking levels as 64-bit values, where a window with a higher value sits above one
 * with a lower value.
 */
namespace PrinoNo.NativeLib.Runtime.Model.Enumerations
{
    /// <seealso href="https://developer.apple.com/documentation/appkit/nswindow/level">
    /// Apple Documentation for NSWindow level</seealso>
    public enum WindowLevelOSX : long
    {
        Normal = 0,
        Floating = 3,
        ModalPanel = 8,
        MainMenu = 24,
        Status = 25,
        PopUp = 101,
        ScreenSaver = 1000
    }
}
