/*
 * Static desktop window manager. Init stores sizing options, requests fullscreen, and two frames
 * later builds a width-sorted resolution list through the platform implementation. It then picks
 * and applies a resolution variant, starts a per-frame poll that raises OnWindowSizeChanged, and
 * initializes the native wrapper. SwitchFloating moves the window between its normal mode and a
 * windowed floating mode. Floating disables the main camera and sets the native window level and
 * style.
 */
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras;
using PrinoNo.AssFramework.Runtime.App.Modules.Window.Model.Enumerations;
using PrinoNo.AssFramework.Runtime.Core.Modules;
using PrinoNo.CoreLib.Runtime.Enumerations;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using System.Collections.Generic;
using PrinoNo.NativeLib.Runtime;
using Cysharp.Threading.Tasks;
using System.Linq;
using UnityEngine;
using System;

namespace PrinoNo.AssFramework.Runtime.App.Modules.Window
{
    public class WindowModule : BaseModule<WindowModule>
    {
        /// <summary>
        /// Orders by width only. List.Sort is unstable, so resolutions of equal width may end up in
        /// either order.
        /// </summary>
        private static readonly Comparison<Vector2Int> Comparison = (lhs, rhs) => lhs.x.CompareTo(rhs.x);
        /// <summary>
        /// An empty list means "not initialized" (IsNotInit). ResolutionsNames and
        /// ResolutionVariant index into this list after sorting.
        /// </summary>
        private static readonly List<Vector2Int> Resolutions = new List<Vector2Int>();

        private static readonly IPlatformImpl PlatformImpl = CreatePlatformImpl();

        /// <summary>
        /// Starts at zero, so the first poll fires OnWindowSizeChanged unless the screen reports 0
        /// x 0.
        /// </summary>
        private static Vector2Int _lastWindowSize = Vector2Int.zero;
        private static int _minHeight = 768;
        private static string _nameFormat = "{0} x {1}";
        private static int _targetHeight = 1080;
        /// <summary>
        /// Compared in SwitchFloating so that re-entering the same mode with a new size still
        /// applies.
        /// </summary>
        private static Vector2Int _lastFloatingResolution = Vector2Int.zero;
        /// <summary>
        /// Holds the mode to restore when floating is turned off. It is captured only when leaving
        /// FloatingMode.None.
        /// </summary>
        private static FullScreenMode _screenModeDefault = FullScreenMode.FullScreenWindow;

        public static event Action OnWindowSizeChanged = delegate { };

        public static bool CanSwitchFloating => PlatformImpl.CanSwitchFloating;
        public static bool CanSwitchFullscreen => PlatformImpl.CanSwitchFullscreen;

        public static FloatingMode FloatingMode { get; private set; } = FloatingMode.None;

        /// <summary>
        /// Reports true before the resolution list exists, whatever the actual screen state.
        /// </summary>
        public static bool IsFullscreen => IsNotInit || Screen.fullScreen;

        public static List<string> ResolutionsNames { get; private set; }
        public static int ResolutionVariant { get; private set; }


        /// <summary>
        /// Async void, so callers get control back at the first await and cannot wait for
        /// completion. The resolution list is built two frames after the fullscreen request.
        /// </summary>
        public static async void Init(int resolutionVariant, int minHeight = 768, int targetHeight = 1080, string nameFormat = "{0} x {1}")
        {
            _minHeight = minHeight;
            _nameFormat = nameFormat;
            _targetHeight = targetHeight;

            if (CanSwitchFullscreen)
            {
                Screen.fullScreen = true;
            }

            await UniTask.Yield();
            await UniTask.Yield();

            // On the first call the list is empty, so it is filled. Because the desktop
            // implementation sets UpdateResolutionsOnce, later calls leave it alone.
            EnsureResolutions();
            InitResolutionVariant(resolutionVariant);
            PlatformImpl.ApplyResolutionVariant();
            // Starts the polling loop, which runs synchronously up to its first yield. Any first
            // event therefore fires before NativeWrapper.EnsureInit.
            DispatchWindowSizeChanges();
            NativeWrapper.EnsureInit();
        }

        public static void EnsureResolutions()
        {
            if (IsNotInit || !PlatformImpl.UpdateResolutionsOnce)
            {
                UpdateResolutions();
            }
        }
        public static Vector2Int GetDisplayResolution() => new Vector2Int(Display.main.systemWidth, Display.main.systemHeight);
        /// <summary>
        /// Height follows the scaled width, not the display height. For a 1920x1080 display with
        /// multiplier 0.5 and aspect (16, 9), x = 960 and y = 960 * 9 / 16 = 540. Both casts
        /// truncate.
        /// </summary>
        public static Vector2Int GetDisplayResolution(float widthMultiplier, Vector2 aspectRatio)
        {
            var resolution = GetDisplayResolution();

            resolution.x = (int)(resolution.x * widthMultiplier);
            resolution.y = (int)(resolution.x * aspectRatio.y / aspectRatio.x);

            return resolution;
        }

        /// <summary>
        /// Stores the index unchecked. Out-of-range values are clamped only when read through
        /// Resolution.
        /// </summary>
        public static void SelectResolution(int resolution)
        {
            ResolutionVariant = resolution;
            PlatformImpl.ApplyResolutionVariant();
        }

        /// <summary>
        /// Does nothing if both mode and resolution match the last call. A default (0, 0)
        /// resolution means the currently selected variant.
        /// </summary>
        public static async void SwitchFloating(FloatingMode mode, Vector2Int resolution = default(Vector2Int))
        {
            if (CanSwitchFloating)
            {
                if (FloatingMode != mode || _lastFloatingResolution != resolution)
                {
                    _lastFloatingResolution = resolution;
                    await ApplyFloatingMode(mode, resolution);
                }
            }
        }

        public static void SwitchToFullscreen()
        {
            if (CanSwitchFullscreen)
            {
                PlatformImpl.SwitchTo(FullScreenMode.FullScreenWindow);
            }
        }

        public static void SwitchToWindowed()
        {
            if (CanSwitchFullscreen)
            {
                PlatformImpl.SwitchTo(FullScreenMode.Windowed);
            }
        }

        private static bool IsNotInit => Resolutions.Count == 0;

        /// <summary>
        /// Requires a non-empty list for Resolution to index safely.
        /// </summary>
        private static int ResolutionVariantClamped => Mathf.Clamp(ResolutionVariant, 0, ResolutionVariantMax);
        private static int ResolutionVariantMax => Resolutions.Count - 1;

        private static Vector2Int Resolution => Resolutions[ResolutionVariantClamped];

        /// <summary>
        /// Always true, so the polling loop never exits.
        /// </summary>
        private static bool ToDispatchWindowSize => true;
        
        /// <summary>
        /// Names are built from the sorted list, so index i of ResolutionsNames labels
        /// Resolutions[i]. For example, 1920x1080 becomes "1920 x 1080" with the default format.
        /// </summary>
        private static void UpdateResolutions()
        {
            Resolutions.Clear();
            PlatformImpl.FillResolutions(_minHeight);
            Resolutions.Sort(Comparison);
            ResolutionsNames = Resolutions.Select(r => string.Format(_nameFormat, r.x, r.y)).ToList();
        }
        private static void InitResolutionVariant(int resolutionVariant)
        {
            // Any index outside 0..Count-1, such as -1, defers the choice to the platform
            // implementation.
            if (resolutionVariant < 0 || resolutionVariant > ResolutionVariantMax)
            {
                PlatformImpl.PickResolutionVariant();
            }
            else
            {
                ResolutionVariant = resolutionVariant;
            }
        }
        private static async void DispatchWindowSizeChanges()
        {
            while (ToDispatchWindowSize)
            {
                // Polls Screen size once per frame instead of relying on a resize callback.
                var newSize = new Vector2Int(Screen.width, Screen.height);
                if (newSize != _lastWindowSize)
                {
                    _lastWindowSize = newSize;
                    ActionsUtil.SafeInvoke(OnWindowSizeChanged);
                }

                await UniTask.Yield();
            }
        }

        private static IPlatformImpl CreatePlatformImpl() => new DesktopPlatformImpl();

        private static async UniTask ApplyFloatingMode(FloatingMode mode, Vector2Int resolution)
        {
            // Saved only when leaving None, so switching Default to Minimal keeps the original
            // mode to return to.
            if (FloatingMode == FloatingMode.None)
            {
                _screenModeDefault = Screen.fullScreenMode;
            }

            FloatingMode = mode;

            if (mode == FloatingMode.None)
            {
                PlatformImpl.SwitchTo(_screenModeDefault);
            }
            else
            {
                PlatformImpl.SwitchTo(FullScreenMode.Windowed, resolution);
            }

            // Camera and native window changes wait two frames after the resolution switch.
            await UniTask.Yield();
            await UniTask.Yield();

            ApplyToRendering(mode);
            ApplyToWindow(mode);
        }
        /// <summary>
        /// The main camera renders only when not floating.
        /// </summary>
        private static void ApplyToRendering(FloatingMode mode) => CamerasModule.GetMainCamera().enabled = mode == FloatingMode.None;

        private static void ApplyToWindow(FloatingMode mode)
        {
            var level = mode == FloatingMode.None ? WindowLevel.Normal : WindowLevel.Floating;
            var style = mode switch
            {
                FloatingMode.Default => WindowStyle.Titled,
                FloatingMode.Minimal => WindowStyle.Borderless,
                _ => Application.isEditor ? WindowStyle.Default : Screen.fullScreen ? WindowStyle.DefaultFullScreen : WindowStyle.Default
            };

            NativeWrapper.SetWindowLevel(level);
            NativeWrapper.SetWindowStyle(style);
        }

        #region Inner Classes

        private class DesktopPlatformImpl : IPlatformImpl
        {
            bool IPlatformImpl.CanSwitchFloating => true;
            bool IPlatformImpl.CanSwitchFullscreen => true;
            bool IPlatformImpl.UpdateResolutionsOnce => true;

            /// <summary>
            /// Keeps entries at least minHeight tall, plus the last two entries of the Unity array
            /// regardless of height, with duplicates removed. For [1280x720, 1366x768, 1920x1080]
            /// and minHeight 768, the result is 1366x768 and 1920x1080. Last() throws on an empty
            /// array.
            /// </summary>
            void IPlatformImpl.FillResolutions(int minHeight)
            {
                var resolutions = Screen.resolutions;
                var filtered = resolutions
                    .Where(r => r.height >= minHeight)
                    .Append(resolutions.Last())
                    .Append(resolutions[Mathf.Max(0, resolutions.Length - 2)])
                    .Select(r => new Vector2Int(r.width, r.height))
                    .Distinct();

                Resolutions.AddRange(filtered);
            }
            void IPlatformImpl.PickResolutionVariant()
            {
                // Uses a 0.01 tolerance below the widest aspect ratio. The first pick is the
                // narrowest resolution near that ratio with height at least _targetHeight, then
                // any resolution of that height, then the last index. For [1366x768, 1920x1080,
                // 2560x1080] with target 1080, the threshold is about 2.36, so index 2 is chosen.
                var maxRatio = Resolutions.Select(r => r.x * 1f / r.y).Max() - 0.01f;
                var widestIndex = Resolutions.FindIndex(r => r.x * 1f / r.y >= maxRatio && r.y >= _targetHeight);
                var fallbackIndex = Resolutions.FindIndex(r => r.y >= _targetHeight);
                ResolutionVariant = widestIndex >= 0 ? widestIndex : fallbackIndex >= 0 ? fallbackIndex : ResolutionVariantMax;
            }
            /// <summary>
            /// Keeps the current fullscreen mode and changes only the size.
            /// </summary>
            void IPlatformImpl.ApplyResolutionVariant() => SwitchTo(Screen.fullScreenMode, Resolution);

            /// <summary>
            /// A default (0, 0) resolution is replaced by the selected variant.
            /// </summary>
            void IPlatformImpl.SwitchTo(FullScreenMode mode, Vector2Int resolution) => SwitchTo(mode, resolution == default ? Resolution : resolution);
            private static void SwitchTo(FullScreenMode mode, Vector2Int resolution) => Screen.SetResolution(resolution.x, resolution.y, mode);
        }

        private interface IPlatformImpl
        {
            bool CanSwitchFloating { get; }
            bool CanSwitchFullscreen { get; }
            bool UpdateResolutionsOnce { get; }
            void FillResolutions(int minHeight);
            void PickResolutionVariant();
            void ApplyResolutionVariant();
            void SwitchTo(FullScreenMode mode, Vector2Int resolution = default);
        }

        #endregion
    }
}
