/*
 * Routes native features through one INativeImpl chosen when the class initializes: permissions,
 * file picking and saving, embedded web views, and desktop window level and style. Each public
 * method forwards to that implementation. The Windows implementation uses user32 calls on a cached
 * window handle, a file-browser dialog and WWebView components. Web views are kept in a static
 * map, so the handle ShowWebView returns is what HideWebView needs. Permission requests read a
 * status first and only ask the platform when that status is Unknown. EnsureInit must run before
 * the window calls, since they use the handle it captures.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Crosstales.FB;
using Cysharp.Threading.Tasks;
using PrinoNo.CoreLib.Runtime.Components.Helpers;
using PrinoNo.CoreLib.Runtime.Enumerations;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.NativeLib.Runtime.Model.Enumerations;
using PrinoNo.NativeLib.Runtime.Model.Interfaces;
using ICODES.STUDIO.WWebView;
using UnityEngine;
using Application = UnityEngine.Application;

namespace PrinoNo.NativeLib.Runtime
{
    public static class NativeWrapper
    {
        /// <summary>
        /// Stub that grants every request at once, reports Unknown statuses and empty paths, and
        /// hands ChooseFile an empty string. Its save methods never invoke their callback.
        /// </summary>
        private class EmptyImpl : INativeImpl
        {
            void INativeImpl.EnsureInit()
            {
            }

            string INativeImpl.GetDownloadsPath()
            {
                return string.Empty;
            }

            PermissionStatus INativeImpl.GetCameraStatus()
            {
                return PermissionStatus.Unknown;
            }

            PermissionStatus INativeImpl.GetMicrophoneStatus()
            {
                return PermissionStatus.Unknown;
            }

            PermissionStatus INativeImpl.GetStorageWriteStatus()
            {
                return PermissionStatus.Unknown;
            }

            void INativeImpl.RequestCamera(Action onSuccess, Action onFail)
            {
                onSuccess.SafeInvoke();
            }

            void INativeImpl.RequestMicrophone(Action onSuccess, Action onFail)
            {
                onSuccess.SafeInvoke();
            }

            void INativeImpl.RequestStorageWrite(Action onSuccess, Action onFail)
            {
                onSuccess.SafeInvoke();
            }

            void INativeImpl.OpenMicrophoneSettings()
            {
            }

            void INativeImpl.ChooseFile(NativeFileKind fileKind, string message, Action<string> onChosen)
            {
                onChosen.SafeInvoke(string.Empty);
            }

            void INativeImpl.SaveFile(NativeFileKind fileKind, byte[] bytes, string pathToSave, Action<bool> onResult)
            {
            }

            void INativeImpl.SaveFile(NativeFileKind fileKind, string path, string pathToSave, Action<bool> onResult)
            {
            }

            IntPtr INativeImpl.ShowWebView(string url, Rect rect, GameObject gameObject)
            {
                return IntPtr.Zero;
            }

            void INativeImpl.HideWebView(IntPtr pointer)
            {
            }

            WindowLevel INativeImpl.GetWindowLevel()
            {
                return WindowLevel.Normal;
            }

            WindowStyle INativeImpl.GetWindowStyleMask()
            {
                return default;
            }

            void INativeImpl.SetWindowLevel(WindowLevel level)
            {
            }

            void INativeImpl.SetWindowStyle(WindowStyle style)
            {
            }
        }

        private class WinImpl : INativeImpl
        {
            /// <summary>
            /// HWND_NOTOPMOST and HWND_TOPMOST, the insert-after values SetWindowPos takes for
            /// changing topmost state.
            /// </summary>
            private static readonly IntPtr PtrNoTopmost = new(-2);
            private static readonly IntPtr PtrTopmost = new(-1);
            /// <summary>
            /// Window handle shared by every window call; it stays zero until EnsureInit captures
            /// it.
            /// </summary>
            private static IntPtr _ptrWindow = IntPtr.Zero;

            private const string DllUser32 = "user32.dll";
            private const ushort FlagFrameChanged = 0x20;
            private const ushort FlagNoMove = 0x0002;
            private const ushort FlagNoSize = 0x0001;
            private const ushort FlagNoZOrder = 0x0004;
            private const ushort FlagShowWindow = 0x0040;
            /// <summary>
            /// FlagsSetLevel keeps position and size and shows the window. FlagsSetStyle also keeps
            /// z-order and adds FRAMECHANGED, so Windows reapplies the new style to the frame.
            /// </summary>
            private const ushort FlagsNoRect = FlagNoMove | FlagNoSize;
            private const ushort FlagsSetLevel = FlagNoMove | FlagNoSize | FlagShowWindow;
            private const ushort FlagsSetStyle = FlagsSetLevel | FlagNoZOrder | FlagFrameChanged;
            /// <summary>
            /// GWL_STYLE, the index of the window style value.
            /// </summary>
            private const int IndexStyle = -16;

            [DllImport(DllUser32, EntryPoint = "GetActiveWindow")]
            private static extern IntPtr GetActiveWindow();

            [DllImport(DllUser32, EntryPoint = "GetWindowLongPtr")]
            private static extern IntPtr GetWindowLongPtr(IntPtr ptr, int index);

            [DllImport(DllUser32, EntryPoint = "SetWindowLongPtr")]
            private static extern IntPtr SetWindowLongPtr(IntPtr ptr, int index, IntPtr ptrValue);

            [DllImport(DllUser32, EntryPoint = "SetWindowPos")]
            private static extern bool SetWindowPos(IntPtr ptr, IntPtr insertAfter, short x, short y, short w, short h,
                ushort flags);

            /// <summary>
            /// A raw style matches only when it equals a case exactly; any other combination of
            /// bits yields the WindowStyle default.
            /// </summary>
            private static WindowStyle Convert(WindowStylesWin value)
            {
                return value switch
                {
                    WindowStylesWin.Default => WindowStyle.Default,
                    WindowStylesWin.DefaultFullScreen => WindowStyle.DefaultFullScreen,
                    WindowStylesWin.Borderless => WindowStyle.Borderless,
                    WindowStylesWin.Titled => WindowStyle.Titled,
                    _ => default
                };
            }

            /// <summary>
            /// Any unlisted WindowStyle falls back to DefaultFullScreen.
            /// </summary>
            private static WindowStylesWin Convert(WindowStyle value)
            {
                return value switch
                {
                    WindowStyle.Default => WindowStylesWin.Default,
                    WindowStyle.DefaultFullScreen => WindowStylesWin.DefaultFullScreen,
                    WindowStyle.Borderless => WindowStylesWin.Borderless,
                    WindowStyle.Titled => WindowStylesWin.Titled,
                    _ => WindowStylesWin.DefaultFullScreen
                };
            }

            private static void EnsurePtrWindow()
            {
                // Captured once, so later calls keep the first handle even if another window
                // becomes active.
                if (_ptrWindow == IntPtr.Zero)
                {
                    _ptrWindow = GetActiveWindow();
                }
            }

            void INativeImpl.EnsureInit()
            {
                EnsurePtrWindow();
            }

            string INativeImpl.GetDownloadsPath()
            {
                return string.Empty;
            }

            PermissionStatus INativeImpl.GetCameraStatus()
            {
                return PermissionStatus.Unknown;
            }

            PermissionStatus INativeImpl.GetMicrophoneStatus()
            {
                return PermissionStatus.Unknown;
            }

            PermissionStatus INativeImpl.GetStorageWriteStatus()
            {
                return PermissionStatus.Unknown;
            }

            void INativeImpl.RequestCamera(Action onSuccess, Action onFail)
            {
                // Camera status is always Unknown here, so Request always ends up here, and
                // success means only that at least one camera device exists. The microphone check
                // below works the same way.
                var action = WebCamTexture.devices.Length > 0 ? onSuccess : onFail;
                action.SafeInvoke();
            }

            void INativeImpl.RequestMicrophone(Action onSuccess, Action onFail)
            {
                var action = Microphone.devices.Length > 0 ? onSuccess : onFail;
                action.SafeInvoke();
            }

            void INativeImpl.RequestStorageWrite(Action onSuccess, Action onFail)
            {
                onSuccess.SafeInvoke();
            }

            void INativeImpl.OpenMicrophoneSettings()
            {
            }

            void INativeImpl.ChooseFile(NativeFileKind fileKind, string message, Action<string> onChosen)
            {
                ChooseFromFileDialog(fileKind, message, onChosen);
            }

            void INativeImpl.SaveFile(NativeFileKind fileKind, byte[] bytes, string pathToSave, Action<bool> onResult)
            {
                // fileKind plays no part on Windows. An empty source path makes SaveToFile write
                // the bytes.
                SaveToFile(bytes, string.Empty, pathToSave, onResult);
            }

            void INativeImpl.SaveFile(NativeFileKind fileKind, string path, string pathToSave, Action<bool> onResult)
            {
                // Passing null bytes relies on path being non-empty so the move branch runs.
                SaveToFile(null, path, pathToSave, onResult);
            }

            IntPtr INativeImpl.ShowWebView(string url, Rect rect, GameObject gameObject)
            {
                // Turns the bottom-up rect into distances from the left, top, right and bottom
                // screen edges. Example: on a 1920x1080 screen, a rect at x 100, y 200, size
                // 800x400 gives 100, 1080-600=480, 1920-900=1020 and 200.
                var xMin = rect.x;
                var yMax = Screen.height - rect.yMax;
                var xMax = Screen.width - rect.xMax;
                var yMin = rect.y;
                // Each call adds a new WWebView to the object; the returned handle is the only way
                // to destroy it later.
                var component = gameObject.AddComponent<WWebView>();
                var margin = new Vector4(xMin, yMax, xMax, yMin);
                component.Initialize(margin, Vector2.zero);
                component.Navigate(url);
                component.Show();
                return RegisterComponent(component);
            }

            void INativeImpl.HideWebView(IntPtr pointer)
            {
                RemoveComponent(pointer);
            }

            WindowLevel INativeImpl.GetWindowLevel()
            {
                return WindowLevel.Normal;
            }

            WindowStyle INativeImpl.GetWindowStyleMask()
            {
                // Reads GWL_STYLE; the cast through uint keeps the low 32 bits, which hold the
                // style.
                var ptrStyle = GetWindowLongPtr(_ptrWindow, IndexStyle);
                var uintValue = (WindowStylesWin)(uint)ptrStyle.ToInt64();
                return Convert(uintValue);
            }

            void INativeImpl.SetWindowLevel(WindowLevel level)
            {
                // Floating maps to topmost and every other level to not topmost.
                var ptrValue = level == WindowLevel.Floating ? PtrTopmost : PtrNoTopmost;
                SetWindowPos(_ptrWindow, ptrValue, 0, 0, 0, 0, FlagsSetLevel);
            }

            void INativeImpl.SetWindowStyle(WindowStyle style)
            {
                var styleValue = Convert(style);
                // The style is written first, then SetWindowPos with FRAMECHANGED makes the frame
                // pick up the change.
                var ptrValue = new IntPtr((uint)styleValue);
                SetWindowLongPtr(_ptrWindow, IndexStyle, ptrValue);
                SetWindowPos(_ptrWindow, IntPtr.Zero, 0, 0, 0, 0, FlagsSetStyle);
            }
        }
        
        private delegate PermissionStatus DelegateGetStatus();

        private delegate void DelegateRequest(Action onSuccess, Action onFail);
        
        /// <summary>
        /// Real-time wait after a Unity authorization prompt before the status is read again.
        /// </summary>
        private const int MillisecondsDelay = 1000;

        private const string DefaultNameImage = "Image.png";

        private const string DefaultNameVideo = "Video.mp4";

        private const string Directory = "";

        /// <summary>
        /// Chosen once when the type initializes; every platform call goes through it.
        /// </summary>
        private static readonly INativeImpl Impl = CreateNativeImpl();
        
        /// <summary>
        /// Live web views, keyed by the handle from RegisterComponent.
        /// </summary>
        private static readonly Dictionary<IntPtr, Component> ComponentByPtr = new();
        /// <summary>
        /// Buffer reused by every ShowWebView call to avoid allocating per call.
        /// </summary>
        private static readonly Vector3[] FourCorners = new Vector3[4];
        
        private static readonly ExtensionFilter ExtensionAll = new("All", "");
        private static readonly ExtensionFilter ExtensionImages = new("Images", "png", "jpg", "jpeg");
        private static readonly ExtensionFilter ExtensionVideos = new("Videos", "mp4");
        private static readonly ExtensionFilter[] ExtensionsAllOnly = { ExtensionAll };
        /// <summary>
        /// The type-specific filter comes first, with All kept as a second choice.
        /// </summary>
        private static readonly ExtensionFilter[] ExtensionsImages = { ExtensionImages, ExtensionAll };
        private static readonly ExtensionFilter[] ExtensionsVideos = { ExtensionVideos, ExtensionAll };

        /// <summary>
        /// Must precede window style and level calls, since they use the handle captured here.
        /// </summary>
        public static void EnsureInit()
        {
            Impl.EnsureInit();
        }

        public static void ClearCache()
        {
            Caching.ClearCache();
        }
        
        public static IList<string> GetMicrophoneDevices()
        {
            return Microphone.devices;
        }

        public static IntPtr ShowWebView(string url, RectTransform rectTransform)
        {
            rectTransform.GetWorldCorners(FourCorners);

            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right in that order,
            // so indices 0 and 2 span the rect.
            var bottomLeft = FourCorners[0];
            var topRight = FourCorners[2];
            var width = topRight.x - bottomLeft.x;
            var height = topRight.y - bottomLeft.y;
            var rect = new Rect(bottomLeft.x, bottomLeft.y, width, height);
            return Impl.ShowWebView(url, rect, rectTransform.gameObject);
        }

        public static void HideWebView(IntPtr pointer)
        {
            Impl.HideWebView(pointer);
        }

        public static string GetDownloadsPath()
        {
            return Impl.GetDownloadsPath();
        }

        public static WindowLevel GetWindowLevel()
        {
            return Impl.GetWindowLevel();
        }

        public static WindowStyle GetWindowStyleMask()
        {
            return Impl.GetWindowStyleMask();
        }

        public static void SetWindowLevel(WindowLevel level)
        {
            Impl.SetWindowLevel(level);
        }

        public static void SetWindowStyle(WindowStyle style)
        {
            Impl.SetWindowStyle(style);
        }

        public static void ChooseFile(NativeFileKind fileKind, string message, Action<string> onChosen)
        {
            Impl.ChooseFile(fileKind, message, onChosen);
        }

        /// <summary>
        /// async void, so the caller gets no task and the result comes only through onLoaded. On
        /// non-web builds it receives null when the path does not exist.
        /// </summary>
        public static async void LoadTextureFile(string path, Action<Texture2D> onLoaded)
        {
            Texture2D texture = null;
            // Web builds load through LoadingUtil with no File.Exists check.
            if (ApplicationUtil.IsWebBuild)
            {
                texture = await LoadingUtil.LoadTexture(path);
            }
            else if (File.Exists(path))
            {
                texture = await NativeGallery.LoadImageAtPathAsync(path, -1, true, true, false);
            }

            onLoaded.SafeInvoke(texture);
        }

        public static void SaveFile(NativeFileKind fileKind, byte[] bytes, string pathToSave, Action<bool> onResult)
        {
            Impl.SaveFile(fileKind, bytes, pathToSave, onResult);
        }

        public static void SaveFile(NativeFileKind fileKind, string path, string pathToSave, Action<bool> onResult)
        {
            Impl.SaveFile(fileKind, path, pathToSave, onResult);
        }

        public static void RequestCamera(Action onSuccess, Action onFail = null)
        {
            Request(Impl.GetCameraStatus, Impl.RequestCamera, onSuccess, onFail);
        }

        public static void RequestMicrophone(Action onSuccess, Action onFail = null)
        {
            Request(Impl.GetMicrophoneStatus, Impl.RequestMicrophone, onSuccess, onFail);
        }

        public static void RequestStorageWrite(Action onSuccess, Action onFail = null)
        {
            Request(Impl.GetStorageWriteStatus, Impl.RequestStorageWrite, onSuccess, onFail);
        }

        public static void OpenMicrophoneSettings()
        {
            Impl.OpenMicrophoneSettings();
        }

        /// <summary>
        /// Serves only the Unity UserAuthorization flow. Anything not granted reads as Unknown,
        /// never Denied.
        /// </summary>
        private static PermissionStatus GetStatus(UserAuthorization authorization)
        {
            return Application.HasUserAuthorization(authorization)
                ? PermissionStatus.Authorized
                : PermissionStatus.Unknown;
        }

        private static async void Request(UserAuthorization authorization, Action onSuccess, Action onFail)
        {
            // After the prompt completes, waits MillisecondsDelay of real time at the end of a
            // frame. It then picks success or failure from a fresh status read.
            await Application.RequestUserAuthorization(authorization);
            await UniTask.Delay(MillisecondsDelay, DelayType.Realtime, PlayerLoopTiming.LastPostLateUpdate);
            var action = GetStatus(authorization) == PermissionStatus.Authorized ? onSuccess : onFail;
            action.SafeInvoke();
        }

        private static void Request(DelegateGetStatus getStatus, DelegateRequest request, Action onSuccess,
            Action onFail)
        {
            // The status decides whether the platform request runs at all.
            var status = getStatus();
            switch (status)
            {
                // Only this branch calls the platform request. Its callbacks are routed through
                // ThreadHelper.ExecuteOnMain, so the caller's actions run on the main thread.
                case PermissionStatus.Unknown:
                {
                    // When the status is not determined, request permission
                    request(
                        () => ThreadHelper.ExecuteOnMain(onSuccess),
                        () => ThreadHelper.ExecuteOnMain(onFail));
                    break;
                }
                case PermissionStatus.Authorized:
                {
                    // If permission is already granted, proceed
                    onSuccess.SafeInvoke();
                    break;
                }
                // Restricted, Denied and any unlisted status fail without asking again.
                case PermissionStatus.Restricted:
                case PermissionStatus.Denied:
                default:
                {
                    // If permission is restricted or denied, notify user
                    onFail.SafeInvoke();
                    break;
                }
            }
        }

        private static IntPtr RegisterComponent(Component component)
        {
            // The handle is the component's instance ID wrapped as an IntPtr, not a native
            // pointer. Registering the same component again overwrites its entry.
            var ptr = new IntPtr(component.GetInstanceID());
            ComponentByPtr[ptr] = component;
            return ptr;
        }

        private static void RemoveComponent(IntPtr ptr)
        {
            // Unknown or already hidden handles are ignored, so hiding twice does nothing.
            if (!ComponentByPtr.TryGetValue(ptr, out var component))
            {
                return;
            }

            // Destroys the component before dropping its map entry.
            ObjectUtil.Destroy(component);
            ComponentByPtr.Remove(ptr);
        }

        private static INativeImpl CreateNativeImpl()
        {
            // Always the Windows implementation.
            return new WinImpl();
        }

        private static void ChooseFromFileDialog(NativeFileKind fileKind, string message,
            Action<string> onChosen)
        {
            // Image and Video suggest a default file name; other kinds suggest none.
            var name = fileKind switch
            {
                NativeFileKind.Image => DefaultNameImage,
                NativeFileKind.Video => DefaultNameVideo,
                _ => string.Empty
            };

            // Other kinds offer only the All filter.
            var filters = fileKind switch
            {
                NativeFileKind.Image => ExtensionsImages,
                NativeFileKind.Video => ExtensionsVideos,
                _ => ExtensionsAllOnly
            };

            // The returned path goes straight to onChosen.
            var path = FileBrowser.Instance.OpenSingleFile(message, Directory, name, filters);
            onChosen.SafeInvoke(path);
        }

        private static void SaveToFile(byte[] bytes, string pathOriginal, string pathToSave, Action<bool> onResult)
        {
            try
            {
                // Creates the target directory first, so both the write and the move have a
                // destination folder.
                PathsUtil.EnsureDirectory(Path.GetDirectoryName(pathToSave));
                SaveToFile(bytes, pathOriginal, pathToSave);
                onResult.SafeInvoke(true);
            }
            catch (Exception)
            {
                // Any exception reports false instead of propagating. Examples are null bytes with
                // no source path, or a move onto an existing file.
                onResult.SafeInvoke(false);
            }
        }

        private static void SaveToFile(byte[] bytes, string pathOriginal, string pathToSave)
        {
            // A non-empty source path moves that file away from its old location. Otherwise the
            // bytes are written, replacing any existing file.
            if (pathOriginal?.Length > 0)
            {
                File.Move(pathOriginal, pathToSave);
            }
            else
            {
                File.WriteAllBytes(pathToSave, bytes);
            }
        }
    }
}
