/*
 * Win32 window style bits as a 32-bit flags enum, plus presets that each include Visible and
 * ClipSiblings.
 */
using System;

namespace PrinoNo.NativeLib.Runtime.Model.Enumerations
{
    // Windows style constants
    /// <seealso href="https://learn.microsoft.com/en-us/windows/win32/winmsg/window-styles">
    /// MSDN Microsoft Docs WS</seealso>
    [Flags]
    public enum WindowStylesWin : uint
    {
        ThinBorder = 0x00800000,
        /// <summary>
        /// Equals ThinBorder (0x00800000) combined with DialogFrame (0x00400000).
        /// </summary>
        Caption = 0x00C00000,
        Child = 0x40000000,
        ClipChildren = 0x02000000,
        ClipSiblings = 0x04000000,
        Disabled = 0x08000000,
        DialogFrame = 0x00400000,
        Group = 0x00020000,
        HorizontalScroll = 0x00100000,
        /// <summary>
        /// Iconic and Minimize share a value, as do Group and MinimizeBox and TabStop and
        /// MaximizeBox, so ToString may print either name.
        /// </summary>
        Iconic = 0x20000000,
        Maximize = 0x01000000,
        MaximizeBox = 0x00010000,
        Minimize = 0x20000000,
        MinimizeBox = 0x00020000,
        Overlapped = 0x00000000,
        /// <summary>
        /// Caption, SysMenu, ThickFrame, MinimizeBox and MaximizeBox combined:
        /// 0xC00000+0x80000+0x40000+0x20000+0x10000 = 0xCF0000.
        /// </summary>
        OverlappedWindow = 0x00CF0000,
        Popup = 0x80000000,
        /// <summary>
        /// Popup, ThinBorder and SysMenu combined.
        /// </summary>
        PopupWindow = 0x80880000,
        SysMenu = 0x00080000,
        TabStop = 0x00010000,
        ThickFrame = 0x00040000,
        Visible = 0x10000000,
        VerticalScroll = 0x00200000,
        /// <summary>
        /// 0x10000000|0x04000000|0x00CF0000 = 0x14CF0000.
        /// </summary>
        Default = Visible | ClipSiblings | OverlappedWindow,
        DefaultFullScreen = Visible | ClipSiblings | Popup,
        Borderless = Visible | ClipSiblings | ThinBorder,
        Titled = Visible | ClipSiblings | Caption,
    }
}
