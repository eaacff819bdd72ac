/*
 * Feeds a camera's target texture to a media recorder. On each dispatched frame the texture is
 * blitted into a frame acquired from the recorder, and the frame is committed with the clock's
 * timestamp. Frames flow from construction until Dispose unsubscribes.
 */
using NatCorder;
using NatCorder.Clocks;
using NatCorder.Dispatch;
using UnityEngine;

namespace SelviVio.Runtime.Core.Modules.VideoRecording.Components
{
    public class CustomCameraInput : System.IDisposable
    {
        private readonly IMediaRecorder _mediaRecorder;
        private readonly Camera _camera;
        private readonly IClock _clock;

        public CustomCameraInput(IMediaRecorder mediaRecorder, IClock clock, Camera camera)
        {
            _mediaRecorder = mediaRecorder;
            _camera = camera;
            _clock = clock;
            DispatchUtility.onFrame += OnFrame;
        }

        public void Dispose()
        {
            DispatchUtility.onFrame -= OnFrame;
        }

        /// <summary>
        /// Needs the camera to have a non-null target texture.
        /// </summary>
        private void OnFrame()
        {
            var mediaRecorderTarget = _mediaRecorder.AcquireFrame();
            Graphics.Blit(_camera.targetTexture, mediaRecorderTarget);
            _mediaRecorder.CommitFrame(mediaRecorderTarget, _clock.Timestamp);
        }
    }
}
