// Stand-in for the Unity engine's Application, Screen, Display (UnityEngine): platform facts of this machine, quit requests, a fixed-size screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, WebGLPlayer = 17 }

    public enum UserAuthorization { WebCam = 1, Microphone = 2 }

    public static class Application
    {
        public delegate void LowMemoryCallback();
        public static event Func<bool> wantsToQuit;
        public static event Action quitting;
        public static event LowMemoryCallback lowMemory;

        public static RuntimePlatform platform
        {
            get
            {
                // The platform is read from the host operating system alone, and any system other
                // than Windows or macOS reads as Linux; Unity reports the platform of the running
                // player or editor.
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return RuntimePlatform.WindowsPlayer;
                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return RuntimePlatform.OSXPlayer;
                return RuntimePlatform.LinuxPlayer;
            }
        }
        /// <summary>
        /// isEditor is fixed to false and isPlaying to true; in Unity's editor isEditor is true,
        /// and isPlaying is false outside play mode.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; } = -1;

        public static string persistentDataPath
        {
            // A fixed folder under the system temp path, created on every read; Unity gives a
            // per-platform folder named after the company and product.
            get
            {
                var path = Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        // The program's own folder stands for the player's data folder.
        public static string dataPath => Path.GetFullPath(AppContext.BaseDirectory).TrimEnd(Path.DirectorySeparatorChar);

        /// <summary>
        /// Only logs the URL; Unity opens it with the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

        public static void Quit()
        {
            if (wantsToQuit != null)
                foreach (Func<bool> handler in wantsToQuit.GetInvocationList())
                    if (!handler()) return;
            quitting?.Invoke();
            EngineLoop.QuitRequested = true;
        }

        static readonly HashSet<UserAuthorization> granted = new HashSet<UserAuthorization>();
        public static bool HasUserAuthorization(UserAuthorization mode) { return granted.Contains(mode); }
        /// <summary>
        /// Completes at once without adding the mode to granted, and nothing else here adds to it,
        /// so HasUserAuthorization keeps returning false; in Unity a granted request makes it true.
        /// </summary>
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        internal static void Reset() { granted.Clear(); targetFrameRate = -1; }
    }

    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        // Held only: this machine's screen never dims.
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.Windowed;
        public static bool fullScreen
        {
            get { return fullScreenMode != FullScreenMode.Windowed; }
            set { fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed; }
        }
        public static Resolution[] resolutions
        {
            // A fixed list of three sizes; Unity lists the display modes the monitor supports.
            get
            {
                return new[]
                {
                    new Resolution { width = 1280, height = 720 },
                    new Resolution { width = 1600, height = 900 },
                    new Resolution { width = Display.main.systemWidth, height = Display.main.systemHeight }
                };
            }
        }
        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            // The new size takes effect at once; Unity switches resolution only when the current
            // frame ends.
            Screen.width = width;
            Screen.height = height;
            fullScreenMode = fullscreenMode;
        }
        internal static void Reset() { width = 1920; height = 1080; fullScreenMode = FullScreenMode.Windowed; sleepTimeout = SleepTimeout.SystemSetting; }
    }

    public class Display
    {
        public static Display main { get; } = new Display();
        /// <summary>
        /// Fixed at 1920 by 1080; Unity reports the monitor's native size.
        /// </summary>
        public int systemWidth { get { return 1920; } }
        public int systemHeight { get { return 1080; } }
    }
}
