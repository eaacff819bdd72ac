// Stand-in for the Agora RTC SDK's engine (Agora.Rtc): joining answers with success through the registered
// event handler, the local user is alone in every channel, no media flows, no devices or screen sources exist.
using System.Collections.Generic;
using System.Diagnostics;

namespace Agora.Rtc
{
    public class IRtcEngineEventHandler
    {
        public virtual void OnJoinChannelSuccess(RtcConnection connection, int elapsed) { }
        public virtual void OnLeaveChannel(RtcConnection connection, RtcStats stats) { }
        public virtual void OnConnectionStateChanged(RtcConnection connection, CONNECTION_STATE_TYPE state, CONNECTION_CHANGED_REASON_TYPE reason) { }
        public virtual void OnUserJoined(RtcConnection connection, uint remoteUid, int elapsed) { }
        public virtual void OnUserOffline(RtcConnection connection, uint remoteUid, USER_OFFLINE_REASON_TYPE reason) { }
        public virtual void OnAudioVolumeIndication(RtcConnection connection, AudioVolumeInfo[] speakers, uint speakerNumber, int totalVolume) { }
        public virtual void OnRemoteVideoStateChanged(RtcConnection connection, uint remoteUid, REMOTE_VIDEO_STATE state, REMOTE_VIDEO_STATE_REASON reason, int elapsed) { }
        public virtual void OnVideoPublishStateChanged(VIDEO_SOURCE_TYPE source, string channel, STREAM_PUBLISH_STATE oldState, STREAM_PUBLISH_STATE newState, int elapseSinceLastState) { }
    }

    public interface IAudioDeviceManager
    {
        DeviceInfo[] EnumerateRecordingDevices();
        int SetRecordingDevice(string deviceId);
    }

    public interface IVideoDeviceManager
    {
        DeviceInfo[] EnumerateVideoDevices();
        int SetDevice(string deviceId);
    }

    public interface IRtcEngine
    {
        int Initialize(RtcEngineContext context);
        int InitEventHandler(IRtcEngineEventHandler handler);
        void Dispose();
        int EnableAudio();
        int DisableAudio();
        int EnableVideo();
        int DisableVideo();
        int EnableLocalAudio(bool enabled);
        int EnableLocalVideo(bool enabled);
        int EnableSoundPositionIndication(bool enabled);
        IAudioDeviceManager GetAudioDeviceManager();
        IVideoDeviceManager GetVideoDeviceManager();
        ScreenCaptureSourceInfo[] GetScreenCaptureSources(SIZE thumbSize, SIZE iconSize, bool includeScreen);
        int StartScreenCaptureByWindowId(long windowId, Rectangle regionRect, ScreenCaptureParameters captureParams);
        int StartScreenCaptureByDisplayId(uint displayId, Rectangle regionRect, ScreenCaptureParameters captureParams);
        int StartScreenCapture(ScreenCaptureParameters2 captureParams);
        int StopScreenCapture();
    }

    public interface IRtcEngineEx : IRtcEngine
    {
        int JoinChannelEx(string token, RtcConnection connection, ChannelMediaOptions options);
        int LeaveChannelEx(RtcConnection connection);
        CONNECTION_STATE_TYPE GetConnectionStateEx(RtcConnection connection);
        int UpdateChannelMediaOptionsEx(ChannelMediaOptions options, RtcConnection connection);
        int EnableAudioVolumeIndicationEx(int interval, int smooth, bool reportVad, RtcConnection connection);
        int SetVideoEncoderConfigurationEx(VideoEncoderConfiguration config, RtcConnection connection);
        int SetDualStreamModeEx(SIMULCAST_STREAM_MODE mode, SimulcastStreamConfig streamConfig, RtcConnection connection);
        int MuteRemoteAudioStreamEx(uint uid, bool mute, RtcConnection connection);
        int MuteRemoteVideoStreamEx(uint uid, bool mute, RtcConnection connection);
        int SetRemoteVoicePositionEx(uint uid, double pan, double gain, RtcConnection connection);
        int SetRemoteVideoStreamTypeEx(uint uid, VIDEO_STREAM_TYPE streamType, RtcConnection connection);
    }

    public class RtcEngine : IRtcEngineEx
    {
        private const int Ok = 0;
        private const int ErrInvalidArgument = -2;
        private const int ErrNotInitialized = -7;
        private const int ErrJoinRejected = -17;

        private class Joined
        {
            public string Token;
            public ChannelMediaOptions Options;
            public Stopwatch Since;
            public int IndicationInterval, IndicationSmooth;
            public bool IndicationVad;
            public VideoEncoderConfiguration Encoder;
            public SIMULCAST_STREAM_MODE SimulcastMode;
            public SimulcastStreamConfig Simulcast;
            public readonly Dictionary<uint, bool> MutedAudio = new Dictionary<uint, bool>();
            public readonly Dictionary<uint, bool> MutedVideo = new Dictionary<uint, bool>();
            public readonly Dictionary<uint, double[]> VoicePositions = new Dictionary<uint, double[]>();
            public readonly Dictionary<uint, VIDEO_STREAM_TYPE> StreamTypes = new Dictionary<uint, VIDEO_STREAM_TYPE>();
        }

        private class NoDevices : IAudioDeviceManager, IVideoDeviceManager
        {
            public DeviceInfo[] EnumerateRecordingDevices() => new DeviceInfo[0];
            public int SetRecordingDevice(string deviceId) => ErrInvalidArgument;
            public DeviceInfo[] EnumerateVideoDevices() => new DeviceInfo[0];
            public int SetDevice(string deviceId) => ErrInvalidArgument;
        }

        private readonly Dictionary<(string, uint), Joined> _joined = new Dictionary<(string, uint), Joined>();
        private readonly NoDevices _devices = new NoDevices();
        private RtcEngineContext _context;
        private IRtcEngineEventHandler _handler;
        private bool _audioEnabled, _videoEnabled, _localAudioEnabled = true, _localVideoEnabled = true, _soundPositionIndication;
        private object _screenCapture;

        public static IRtcEngine CreateAgoraRtcEngine() => new RtcEngine();
        public static IRtcEngineEx CreateAgoraRtcEngineEx() => new RtcEngine();

        public int Initialize(RtcEngineContext context)
        {
            // This stores any context, even one with an empty app id, and returns 0, unlike the
            // SDK, which refuses an invalid app id with an error; later calls only check that a
            // context was stored.
            _context = context;
            return Ok;
        }

        public int InitEventHandler(IRtcEngineEventHandler handler)
        {
            _handler = handler;
            return Ok;
        }

        public void Dispose()
        {
            _joined.Clear();
            _handler = null;
            _context = null;
            _screenCapture = null;
        }

        public int EnableAudio() => Set(ref _audioEnabled, true);
        public int DisableAudio() => Set(ref _audioEnabled, false);
        public int EnableVideo() => Set(ref _videoEnabled, true);
        public int DisableVideo() => Set(ref _videoEnabled, false);
        public int EnableLocalAudio(bool enabled) => Set(ref _localAudioEnabled, enabled);
        public int EnableLocalVideo(bool enabled) => Set(ref _localVideoEnabled, enabled);
        public int EnableSoundPositionIndication(bool enabled) => Set(ref _soundPositionIndication, enabled);

        public IAudioDeviceManager GetAudioDeviceManager() => _context == null ? null : _devices;
        public IVideoDeviceManager GetVideoDeviceManager() => _context == null ? null : _devices;

        public ScreenCaptureSourceInfo[] GetScreenCaptureSources(SIZE thumbSize, SIZE iconSize, bool includeScreen) => new ScreenCaptureSourceInfo[0];
        /// <summary>
        /// Every window id and display id is refused with -2 here, so screen capture can start only
        /// through StartScreenCapture.
        /// </summary>
        public int StartScreenCaptureByWindowId(long windowId, Rectangle regionRect, ScreenCaptureParameters captureParams) => ErrInvalidArgument;
        public int StartScreenCaptureByDisplayId(uint displayId, Rectangle regionRect, ScreenCaptureParameters captureParams) => ErrInvalidArgument;

        public int StartScreenCapture(ScreenCaptureParameters2 captureParams)
        {
            if (_context == null) return ErrNotInitialized;
            _screenCapture = captureParams;
            return Ok;
        }

        public int StopScreenCapture()
        {
            _screenCapture = null;
            return Ok;
        }

        public int JoinChannelEx(string token, RtcConnection connection, ChannelMediaOptions options)
        {
            if (_context == null) return ErrNotInitialized;
            if (connection == null || string.IsNullOrEmpty(connection.channelId)) return ErrInvalidArgument;
            var key = (connection.channelId, connection.localUid);
            if (_joined.ContainsKey(key)) return ErrJoinRejected;
            var joined = new Joined { Token = token, Options = options, Since = Stopwatch.StartNew() };
            _joined[key] = joined;
            var handler = _handler;
            if (handler != null)
            {
                // Both callbacks run at once on the caller's thread, inside this call, and the
                // connecting state is skipped; the SDK reports the join later, from its own
                // thread, after a connecting state.
                handler.OnConnectionStateChanged(Copy(connection), CONNECTION_STATE_TYPE.CONNECTION_STATE_CONNECTED, CONNECTION_CHANGED_REASON_TYPE.CONNECTION_CHANGED_JOIN_SUCCESS);
                handler.OnJoinChannelSuccess(Copy(connection), (int)joined.Since.ElapsedMilliseconds);
            }
            return Ok;
        }

        public int LeaveChannelEx(RtcConnection connection)
        {
            if (_context == null) return ErrNotInitialized;
            if (connection == null) return ErrInvalidArgument;
            var key = (connection.channelId, connection.localUid);
            if (_joined.TryGetValue(key, out var joined) == false) return Ok;
            _joined.Remove(key);
            var handler = _handler;
            if (handler != null)
            {
                handler.OnLeaveChannel(Copy(connection), new RtcStats { duration = (uint)joined.Since.Elapsed.TotalSeconds });
                handler.OnConnectionStateChanged(Copy(connection), CONNECTION_STATE_TYPE.CONNECTION_STATE_DISCONNECTED, CONNECTION_CHANGED_REASON_TYPE.CONNECTION_CHANGED_LEAVE_CHANNEL);
            }
            return Ok;
        }

        public CONNECTION_STATE_TYPE GetConnectionStateEx(RtcConnection connection)
        {
            return Find(connection) != null ? CONNECTION_STATE_TYPE.CONNECTION_STATE_CONNECTED : CONNECTION_STATE_TYPE.CONNECTION_STATE_DISCONNECTED;
        }

        public int UpdateChannelMediaOptionsEx(ChannelMediaOptions options, RtcConnection connection)
        {
            var joined = Find(connection);
            if (joined == null) return ErrNotInitialized;
            // The stored options are replaced as a whole and none of them is acted on, whereas the
            // SDK applies each field that has a value; only the token is read back here.
            joined.Options = options;
            if (options.token.HasValue) joined.Token = options.token.GetValue();
            return Ok;
        }

        public int EnableAudioVolumeIndicationEx(int interval, int smooth, bool reportVad, RtcConnection connection)
        {
            var joined = Find(connection);
            if (joined == null) return ErrNotInitialized;
            // This is only recorded: OnAudioVolumeIndication is never raised here, unlike the SDK,
            // which reports volumes every interval milliseconds once this is enabled.
            joined.IndicationInterval = interval;
            joined.IndicationSmooth = smooth;
            joined.IndicationVad = reportVad;
            return Ok;
        }

        public int SetVideoEncoderConfigurationEx(VideoEncoderConfiguration config, RtcConnection connection)
        {
            var joined = Find(connection);
            if (joined == null) return ErrNotInitialized;
            joined.Encoder = config;
            return Ok;
        }

        public int SetDualStreamModeEx(SIMULCAST_STREAM_MODE mode, SimulcastStreamConfig streamConfig, RtcConnection connection)
        {
            var joined = Find(connection);
            if (joined == null) return ErrNotInitialized;
            joined.SimulcastMode = mode;
            joined.Simulcast = streamConfig;
            return Ok;
        }

        public int MuteRemoteAudioStreamEx(uint uid, bool mute, RtcConnection connection) => OnRemote(connection, j => j.MutedAudio[uid] = mute);
        public int MuteRemoteVideoStreamEx(uint uid, bool mute, RtcConnection connection) => OnRemote(connection, j => j.MutedVideo[uid] = mute);
        public int SetRemoteVoicePositionEx(uint uid, double pan, double gain, RtcConnection connection) => OnRemote(connection, j => j.VoicePositions[uid] = new[] { pan, gain });
        public int SetRemoteVideoStreamTypeEx(uint uid, VIDEO_STREAM_TYPE streamType, RtcConnection connection) => OnRemote(connection, j => j.StreamTypes[uid] = streamType);

        private int Set(ref bool field, bool value)
        {
            if (_context == null) return ErrNotInitialized;
            field = value;
            return Ok;
        }

        private int OnRemote(RtcConnection connection, System.Action<Joined> apply)
        {
            var joined = Find(connection);
            if (joined == null) return ErrNotInitialized;
            apply(joined);
            return Ok;
        }

        private Joined Find(RtcConnection connection)
        {
            if (_context == null || connection == null || connection.channelId == null) return null;
            return _joined.TryGetValue((connection.channelId, connection.localUid), out var joined) ? joined : null;
        }

        private static RtcConnection Copy(RtcConnection connection) => new RtcConnection { channelId = connection.channelId, localUid = connection.localUid };
    }
}
