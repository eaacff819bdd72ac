// Stand-in for the NatCorder video recorder plug-in (NatCorder, NatCorder.Clocks, NatCorder.Inputs, NatCorder.Dispatch):
// this machine has no video encoder, so a recorder takes the frames committed to it and keeps none; when it is
// disposed it finishes with an empty MP4 file in the persistent data folder and passes that file's path to its callback.
using System;
using System.IO;
using UnityEngine;
using NatCorder.Clocks;
using NatCorder.Dispatch;

namespace NatCorder
{
    public interface IMediaRecorder : IDisposable
    {
        RenderTexture AcquireFrame();
        void CommitFrame(RenderTexture frame, long timestamp);
    }

    public sealed class MP4Recorder : IMediaRecorder
    {
        readonly Action<string> recordingCallback;
        readonly int width, height;
        RenderTexture frame;
        bool finished;

        public MP4Recorder(int width, int height, int framerate, int sampleRate, int channelCount,
            Action<string> recordingCallback, int bitrate = 5909760, int keyframeInterval = 3)
        {
            this.width = width;
            this.height = height;
            this.recordingCallback = recordingCallback;
        }

        public RenderTexture AcquireFrame() => frame ??= new RenderTexture(width, height, 24);

        // No encoder: the frame is dropped.
        public void CommitFrame(RenderTexture frame, long timestamp) { }

        public void Dispose()
        {
            if (finished) return;
            finished = true;
            var path = Path.Combine(Application.persistentDataPath, "recording_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss_fff") + ".mp4");
            File.WriteAllBytes(path, Array.Empty<byte>());
            recordingCallback?.Invoke(path);
        }
    }
}

namespace NatCorder.Clocks
{
    public interface IClock
    {
        long Timestamp { get; }
    }

    // Nanoseconds since the clock was made, on the engine's real-time clock.
    public sealed class RealtimeClock : IClock
    {
        readonly float start = Time.realtimeSinceStartup;

        public long Timestamp => (long)((Time.realtimeSinceStartup - start) * 1e9);
    }
}

namespace NatCorder.Dispatch
{
    // Raised once every frame of the player loop.
    public static class DispatchUtility
    {
        public static event Action onFrame;

        static DispatchUtility()
        {
            EngineLoop.FrameUpdate += () => onFrame?.Invoke();
        }
    }
}

namespace NatCorder.Inputs
{
    // Commits one frame of the camera each frame; nothing is drawn, so the frame stays as the recorder gave it.
    public sealed class CameraInput : IDisposable
    {
        readonly IMediaRecorder recorder;
        readonly IClock clock;

        public CameraInput(IMediaRecorder recorder, IClock clock, Camera camera)
        {
            this.recorder = recorder;
            this.clock = clock;
            DispatchUtility.onFrame += OnFrame;
        }

        void OnFrame() => recorder.CommitFrame(recorder.AcquireFrame(), clock.Timestamp);

        public void Dispose() => DispatchUtility.onFrame -= OnFrame;
    }

    // There is no sound device, so the listener gives no samples to commit.
    public sealed class AudioInput : IDisposable
    {
        public AudioInput(IMediaRecorder recorder, IClock clock, AudioListener audioListener) { }

        public void Dispose() { }
    }
}
