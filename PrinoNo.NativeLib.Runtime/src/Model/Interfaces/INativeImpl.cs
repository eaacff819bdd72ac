/*
 * Declares the platform layer behind the native features: initialization, the downloads path,
 * permission checks and requests, file choosing and saving, a native web view, and window level
 * and style. Results come back through callbacks, and the web view is addressed by a pointer
 * handle.
 */
using System;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Enumerations;
using PrinoNo.NativeLib.Runtime.Model.Enumerations;

namespace PrinoNo.NativeLib.Runtime.Model.Interfaces
{
    public interface INativeImpl
    {
        public void EnsureInit();

        public string GetDownloadsPath();

        public PermissionStatus GetCameraStatus();

        public PermissionStatus GetMicrophoneStatus();

        public PermissionStatus GetStorageWriteStatus();

        /// <summary>
        /// The request reports its outcome by invoking onSuccess or onFail.
        /// </summary>
        public void RequestCamera(Action onSuccess, Action onFail);

        public void RequestMicrophone(Action onSuccess, Action onFail);

        public void RequestStorageWrite(Action onSuccess, Action onFail);

        public void OpenMicrophoneSettings();
        
        public void ChooseFile(NativeFileKind fileKind, string message, Action<string> onChosen);
        
        public void SaveFile(NativeFileKind fileKind, byte[] bytes, string pathToSave, Action<bool> onResult);

        /// <summary>
        /// Takes the source as a file path instead of bytes.
        /// </summary>
        public void SaveFile(NativeFileKind fileKind, string path, string pathToSave, Action<bool> onResult);

        /// <summary>
        /// The returned handle is what HideWebView takes, and NativeWebView treats IntPtr.Zero as
        /// nothing shown.
        /// </summary>
        public IntPtr ShowWebView(string url, Rect rect, GameObject gameObject);

        public void HideWebView(IntPtr pointer);

        public WindowLevel GetWindowLevel();

        public WindowStyle GetWindowStyleMask();

        public void SetWindowLevel(WindowLevel level);

        public void SetWindowStyle(WindowStyle style);
    }
}
