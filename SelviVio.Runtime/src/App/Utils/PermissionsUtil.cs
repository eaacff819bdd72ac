/*
 * Requests camera or microphone permission through the native wrapper and calls onSuccess when it
 * is granted. On refusal, the camera path shows a message, and the microphone path shows a
 * confirmation that opens the microphone settings.
 */
using System;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using PrinoNo.NativeLib.Runtime;
using UnityEngine;

namespace SelviVio.Runtime.App.Utils
{
    public static class PermissionsUtil
    {
        /// <summary>
        /// Delegates are stored once, so every request reuses the same instances.
        /// </summary>
        private static readonly Action ActionCameraFail = CameraFailHandler;
        private static readonly Action ActionMicrophoneFail = MicrophoneFailHandler;

        public static void RequestCamera(Action onSuccess)
        {
            NativeWrapper.RequestCamera(onSuccess, ActionCameraFail);
        }

        public static void RequestMicrophone(Action onSuccess)
        {
            NativeWrapper.RequestMicrophone(onSuccess, ActionMicrophoneFail);
        }

        private static void CameraFailHandler()
        {
            const string messageId = "prm.Camera";
            const string buttonId = "cmn.Ok";

            Message.Show(messageId, buttonId);
        }

        private static void MicrophoneFailHandler()
        {
            const string messageId = "prm.Microphone";

            Confirm.Show(messageId, NativeWrapper.OpenMicrophoneSettings);
        }
    }
}
