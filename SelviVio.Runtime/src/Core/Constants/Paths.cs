using System.IO;
using System;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.NativeLib.Runtime;

namespace SelviVio.Runtime.Core.Constants
{
    /// <summary>
    /// Target folder for files the user saves on desktop.
    /// </summary>
    public static class Paths
    {
        /// <summary>
        /// Read once at class load.
        /// </summary>
        private static readonly string DesktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

        /// <summary>
        /// On macOS files go to Downloads through the native call, on Windows to the Desktop;
        /// elsewhere the base is empty.
        /// </summary>
        private static string BasePath => ApplicationUtil.IsOSX
            ? NativeWrapper.GetDownloadsPath()
            : ApplicationUtil.IsWin
                ? DesktopPath
                : string.Empty;

        /// <summary>
        /// With an empty base, Path.Combine returns just "selviVio", which is relative to the
        /// working directory.
        /// </summary>
        public static string PathToSave => Path.Combine(BasePath, "selviVio");
    }
}
