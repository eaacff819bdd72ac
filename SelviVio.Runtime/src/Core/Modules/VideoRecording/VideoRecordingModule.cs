/*
 * Records a camera and an audio listener to an MP4 file. StartRecording sizes the recorder from
 * the camera's target texture or the screen. It attaches a camera input and an audio input that
 * share one realtime clock. StopRecording disposes the inputs before the recorder.
 * RecordedHandler, the callback given to the recorder, stores the path and raises OnRecorded.
 */
using System;
using NatCorder;
using NatCorder.Clocks;
using NatCorder.Inputs;
using SelviVio.Runtime.Core.Modules.VideoRecording.Components;
using PrinoNo.AssFramework.Runtime.Core.Modules;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using UnityEngine;
using AudioSettings = UnityEngine.AudioSettings;

namespace SelviVio.Runtime.Core.Modules.VideoRecording
{
    public class VideoRecordingModule : BaseModule<VideoRecordingModule>
    {
        public static event Action OnRecorded = () => { };
        public static string RecordedPath { get; private set; } = string.Empty;

        private static AudioInput _audioInput;
        private static IDisposable _currentCameraInput;
        private static MP4Recorder _mp4Recorder;
        private static string _pathToSave;

        public static void StartRecording(Camera cameraToRecord, Camera cameraAudio)
        {
            var audioListener = cameraAudio.GetComponent<AudioListener>();
            var renderTexture = cameraToRecord.targetTexture;
            int width = renderTexture != null ? renderTexture.width : Screen.width;
            int height = renderTexture != null ? renderTexture.height : Screen.height;
            // Bit rate scales with pixel count: 1920 by 1080 gives 2073600 * 2.85, about 5.9
            // million.
            var bitRate = (int)(width * height * 2.85f);
            int sampleRate = AudioSettings.outputSampleRate;
            var speakerMode = (int)AudioSettings.speakerMode;
            var clock = new RealtimeClock();

            _mp4Recorder = new MP4Recorder(width, height, 30, sampleRate, speakerMode, RecordedHandler, bitRate, 1);

            // The custom input blits the target texture; without a target texture the library's
            // CameraInput is used.
            if (renderTexture != null)
            {
                _currentCameraInput = new CustomCameraInput(_mp4Recorder, clock, cameraToRecord);
            }
            else
            {
                _currentCameraInput = new CameraInput(_mp4Recorder, clock, cameraToRecord);
            }

            _audioInput = new AudioInput(_mp4Recorder, clock, audioListener);
        }

        /// <summary>
        /// Must follow StartRecording, since the fields start out null.
        /// </summary>
        public static void StopRecording()
        {
            _audioInput.Dispose();
            _currentCameraInput.Dispose();
            _mp4Recorder.Dispose();
        }

        private static void RecordedHandler(string path)
        {
            RecordedPath = path;

            ActionsUtil.SafeInvoke(OnRecorded);
        }
    }
}
