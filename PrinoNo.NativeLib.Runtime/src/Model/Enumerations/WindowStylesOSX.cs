/*
 * Combinable NSWindow style-mask bits as a 64-bit flags enum, with panel-only bits and presets
 * built from the other members.
 */
using System;

namespace PrinoNo.NativeLib.Runtime.Model.Enumerations
{
    /// <seealso href="https://developer.apple.com/documentation/appkit/nswindow/stylemask-swift.struct">
    /// Apple Documentation for NSWindow.StyleMask</seealso>
    [Flags]
    public enum WindowStylesOSX : ulong
    {
        /// <summary>
        /// Zero, so HasFlag(Borderless) is true for every value and only an equality test detects
        /// it.
        /// </summary>
        Borderless = 0,
        Titled = 1 << 0,
        Closable = 1 << 1,
        Minimizable = 1 << 2,
        Resizable = 1 << 3,
        UnifiedTitleAndToolbar = 1 << 12,
        FullScreen = 1 << 14,
        FullSizeContentView = 1 << 15,

        PanelUtility = 1 << 4,
        PanelDocModal = 1 << 6,
        PanelNonActivating = 1 << 7,
        PanelHUD = 1 << 13,
        
        /// <summary>
        /// 1|2|4|8 = 15. DefaultFullScreen adds 1 &lt;&lt; 14, giving 16399.
        /// </summary>
        Default = Titled | Closable | Minimizable | Resizable,
        DefaultFullScreen = Default | FullScreen
    }
}
