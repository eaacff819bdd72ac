// Stand-in for the Agora RTC SDK's value types and enums (Agora.Rtc): plain holders of what the caller sets.
namespace Agora.Rtc
{
    public enum VIDEO_SOURCE_TYPE { VIDEO_SOURCE_CAMERA, VIDEO_SOURCE_CAMERA_SECONDARY, VIDEO_SOURCE_SCREEN, VIDEO_SOURCE_SCREEN_SECONDARY, VIDEO_SOURCE_REMOTE }
    public enum CONNECTION_STATE_TYPE { CONNECTION_STATE_DISCONNECTED = 1, CONNECTION_STATE_CONNECTING, CONNECTION_STATE_CONNECTED, CONNECTION_STATE_RECONNECTING, CONNECTION_STATE_FAILED }
    /// <summary>
    /// Only two reasons exist here, numbered 0 and 1, unlike the SDK, where join success is 1 and
    /// leave channel is 5, among many others.
    /// </summary>
    public enum CONNECTION_CHANGED_REASON_TYPE { CONNECTION_CHANGED_JOIN_SUCCESS, CONNECTION_CHANGED_LEAVE_CHANNEL }
    public enum REMOTE_VIDEO_STATE { REMOTE_VIDEO_STATE_STOPPED, REMOTE_VIDEO_STATE_STARTING, REMOTE_VIDEO_STATE_DECODING, REMOTE_VIDEO_STATE_FROZEN, REMOTE_VIDEO_STATE_FAILED }
    /// <summary>
    /// This enum and the next one have no members here, unlike the SDK, which names each reason, so
    /// any value handled is a bare number.
    /// </summary>
    public enum REMOTE_VIDEO_STATE_REASON { }
    public enum USER_OFFLINE_REASON_TYPE { }
    public enum STREAM_PUBLISH_STATE { PUBLISH_STATE_IDLE, PUBLISH_STATE_NO_PUBLISH, PUBLISH_STATE_PUBLISHING, PUBLISH_STATE_PUBLISHED }
    public enum CLIENT_ROLE_TYPE { CLIENT_ROLE_BROADCASTER = 1, CLIENT_ROLE_AUDIENCE }
    public enum CHANNEL_PROFILE_TYPE { CHANNEL_PROFILE_COMMUNICATION, CHANNEL_PROFILE_LIVE_BROADCASTING }
    public enum AUDIENCE_LATENCY_LEVEL_TYPE { AUDIENCE_LATENCY_LEVEL_LOW_LATENCY = 1, AUDIENCE_LATENCY_LEVEL_ULTRA_LOW_LATENCY }
    public enum LOG_LEVEL { LOG_LEVEL_NONE }
    public enum SIMULCAST_STREAM_MODE { AUTO_SIMULCAST_STREAM, ENABLE_SIMULCAST_STREAM }
    public enum VIDEO_STREAM_TYPE { VIDEO_STREAM_HIGH, VIDEO_STREAM_LOW }
    public enum ScreenCaptureSourceType { ScreenCaptureSourceType_Window, ScreenCaptureSourceType_Screen }

    public class Optional<T>
    {
        private T _value;
        public bool HasValue { get; private set; }
        public void SetValue(T value) { _value = value; HasValue = true; }
        public T GetValue() => _value;
    }

    public class RtcConnection
    {
        public string channelId;
        public uint localUid;
    }

    public class ChannelMediaOptions
    {
        public readonly Optional<CHANNEL_PROFILE_TYPE> channelProfile = new Optional<CHANNEL_PROFILE_TYPE>();
        public readonly Optional<CLIENT_ROLE_TYPE> clientRoleType = new Optional<CLIENT_ROLE_TYPE>();
        public readonly Optional<bool> autoSubscribeAudio = new Optional<bool>();
        public readonly Optional<bool> autoSubscribeVideo = new Optional<bool>();
        public readonly Optional<bool> enableAudioRecordingOrPlayout = new Optional<bool>();
        public readonly Optional<bool> publishMicrophoneTrack = new Optional<bool>();
        public readonly Optional<bool> publishCameraTrack = new Optional<bool>();
        public readonly Optional<bool> publishScreenTrack = new Optional<bool>();
        public readonly Optional<bool> publishScreenCaptureAudio = new Optional<bool>();
        public readonly Optional<bool> publishScreenCaptureVideo = new Optional<bool>();
        public readonly Optional<bool> publishRhythmPlayerTrack = new Optional<bool>();
        public readonly Optional<string> token = new Optional<string>();
    }

    public class LogConfig
    {
        public LOG_LEVEL level;
    }

    public class RtcEngineContext
    {
        public string appId;
        public LogConfig logConfig = new LogConfig();
    }

    public class RtcStats
    {
        public uint duration;
    }

    public class SIZE
    {
        public int width;
        public int height;
    }

    public class VideoDimensions
    {
        public int width;
        public int height;
    }

    public class VideoEncoderConfiguration
    {
        public VideoDimensions dimensions = new VideoDimensions();
        public int frameRate;
    }

    public class SimulcastStreamConfig
    {
        public VideoDimensions dimensions = new VideoDimensions();
        public int framerate;
    }

    public class ScreenCaptureParameters
    {
        public VideoDimensions dimensions = new VideoDimensions();
        public int frameRate;
        public bool enableHighLight;
        public bool windowFocus;
    }

    public class ScreenVideoParameters
    {
        public VideoDimensions dimensions = new VideoDimensions();
        public int frameRate;
    }

    public class ScreenCaptureParameters2
    {
        public ScreenVideoParameters videoParams = new ScreenVideoParameters();
    }

    /// <summary>
    /// This class is empty here, unlike the SDK's Rectangle, which carries x, y, width and height,
    /// so no capture region can be given.
    /// </summary>
    public class Rectangle
    {
    }

    public class ThumbImageBuffer
    {
        public byte[] buffer = new byte[0];
        public uint width;
        public uint height;
    }

    public class ScreenCaptureSourceInfo
    {
        public ScreenCaptureSourceType type;
        public long sourceId;
        public string sourceName;
        public ThumbImageBuffer thumbImage = new ThumbImageBuffer();
    }

    public class AudioVolumeInfo
    {
        public uint uid;
        public uint volume;
        public uint vad;
    }

    public class DeviceInfo
    {
        public string deviceName;
        public string deviceId;
    }
}
