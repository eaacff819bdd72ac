/*
 * Wraps an Agora RTC engine behind a static facade. Init stores the app id, certificate and a
 * local-uid callback, then creates one shared engine and its device managers. GetChannel hands out
 * per-name Channel objects that join, leave and push media options over their own connections.
 * Engine callbacks arrive on a logging event handler, which routes them by channel name to static
 * handlers that raise the public events for users, active speakers and video. Video is shown
 * through one VideoReceiver GameObject per channel and uid, and screen sharing uses a second
 * connection whose uid is the user uid plus int.MaxValue.
 */
using System;
using System.Collections.Generic;
using AgoraIO.Media;
using Agora.Rtc;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.AgoraLib.Runtime.Model.Data;
using PrinoNo.AgoraLib.Runtime.Model.Enumerations;
using PrinoNo.AgoraLib.Runtime.Model.Interfaces;
using PrinoNo.AgoraLib.Runtime.Model.VO;
using PrinoNo.AssFramework.Runtime.App.Modules.PlayerLoop;
using PrinoNo.AssFramework.Runtime.App.Modules.PlayerLoop.Model.Interfaces;
using PrinoNo.CoreLib.Runtime.Data;
using PrinoNo.CoreLib.Runtime.Enumerations;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using Object = UnityEngine.Object;
using Texture = UnityEngine.Texture;
using Texture2D = UnityEngine.Texture2D;

namespace PrinoNo.AgoraLib.Runtime
{
    public static partial class AgoraWrapper
    {
        #region Declarations

        /// <summary>
        /// Seam between the static API and the engine-backed code. CreateImpl always returns a
        /// DefaultImpl, and every public API method forwards to it.
        /// </summary>
        private interface IImpl
        {
            void                                       Init();
            void                                       Dispose();
            IAgoraChannel                              GetChannel(string channelName);
            void                                       EnableLocalAudio(bool   enabled);
            void                                       EnableLocalVideo(bool   enabled);
            void                                       UpdateDeviceAudio(string deviceName);
            void                                       UpdateDeviceVideo(string deviceName);
            IReadOnlyList<ScreenShareVariant>          GetScreenShareVariants(Vector2Int sizeIcon, Vector2Int sizeThumb);
        }

        /// <summary>
        /// Read view over one volume callback, so the speaker logic in the outer class works
        /// without engine types. LastActiveSpeakers is the channel's own list, which
        /// HandleSpeakersRemote rewrites in place.
        /// </summary>
        private interface IVolumeIndicationInfo
        {
            string                                     ChannelName { get; }
            List<uint>                                 LastActiveSpeakers { get; }
            float                                      LastActiveSpeakersTime { set; }
            int                                        SpeakersNumber { get; }
            IndicationOptions                          Indication { get; }

            SpeakerInfo                                GetSpeaker(int index);
        }

        /* NESTED */

        private partial class DefaultImpl : IImpl
        {
            /// <summary>
            /// Adds behaviour on top of the logging base. Each override calls base first, so the
            /// event is logged, then filters by connection and uid before handing off to the static
            /// handlers.
            /// </summary>
            private class EventHandler : LogEventHandler
            {
                #region Methods

                /// <summary>
                /// On connect, a known active channel gets its media options and volume indication
                /// pushed. If the channel is unknown, or was left (IsActive false) while the join
                /// was in flight, the connection is left at once, so a late connect does not keep
                /// it open.
                /// </summary>
                private static void HandleStateConnected(RtcConnection connection)
                {
                    if (TryGetChannel(connection, out var channel) && channel.IsActive)
                    {
                        channel.ApplyOptionsToAgora();
                    }
                    else
                    {
                        _rtcEx.LeaveChannelEx(connection);
                    }
                }
                /// <summary>
                /// Only the camera connection clears the channel's video receivers. A screen-share
                /// connection dropping (local uid at or above int.MaxValue) leaves remote and
                /// camera videos in place.
                /// </summary>
                private static void HandleStateDisconnected(RtcConnection connection)
                {
                    if (IsScreenShareUid(connection.localUid) == false)
                    {
                        HandleDisconnectedForVideos(connection.channelId);
                    }
                }

                #endregion

                #region Events

                public override void OnAudioVolumeIndication(RtcConnection connection, AudioVolumeInfo[] speakers, uint speakerNumber, int totalVolume)
                {
                    base.OnAudioVolumeIndication(connection, speakers, speakerNumber, totalVolume);

                    // Callbacks for channel names never requested through GetChannel are dropped,
                    // since there are no indication options to judge them by.
                    if (TryGetChannel(connection, out var channel) == false) return;

                    var channelName = connection.channelId;
                    // A new wrapper is built per callback; it keeps a reference to the engine's
                    // speaker array rather than copying it.
                    var info = new VolumeIndicationInfo(channel, channelName, speakers);
                    HandleVolumeIndication(info);
                }

                public override void OnRemoteVideoStateChanged(RtcConnection connection, uint remoteUid, REMOTE_VIDEO_STATE state, REMOTE_VIDEO_STATE_REASON reason, int elapsed)
                {
                    base.OnRemoteVideoStateChanged(connection, remoteUid, state, reason, elapsed);

                    // Skips this client's own camera and screen-share uids, so only other users
                    // get receivers here; local video goes through OnVideoPublishStateChanged
                    // instead.
                    if (IsRemoteUid(remoteUid) == false) return;

                    // STARTING, DECODING and FROZEN all count as video present, so a frozen stream
                    // keeps its receiver. STOPPED, FAILED and any other state tear it down.
                    switch (state)
                    {
                        case REMOTE_VIDEO_STATE.REMOTE_VIDEO_STATE_STARTING:
                        case REMOTE_VIDEO_STATE.REMOTE_VIDEO_STATE_DECODING:
                        case REMOTE_VIDEO_STATE.REMOTE_VIDEO_STATE_FROZEN:
                            HandleRemoteVideoYes(connection.channelId, remoteUid);
                            break;

                        case REMOTE_VIDEO_STATE.REMOTE_VIDEO_STATE_STOPPED:
                        case REMOTE_VIDEO_STATE.REMOTE_VIDEO_STATE_FAILED:
                        default:
                            HandleVideoNo(connection.channelId, remoteUid);
                            break;
                    }
                }

                public override void OnUserJoined(RtcConnection connection, uint remoteUid, int elapsed)
                {
                    base.OnUserJoined(connection, remoteUid, elapsed);

                    // Events seen on the screen-share connection are skipped, so each remote user
                    // is reported once, through the camera connection. This client's own uids are
                    // skipped as well.
                    if (IsScreenShareUid(connection.localUid) || IsRemoteUid(remoteUid) == false) return;

                    HandleUserJoined(connection.channelId, remoteUid);
                }
                public override void OnUserOffline(RtcConnection connection, uint remoteUid, USER_OFFLINE_REASON_TYPE reason)
                {
                    base.OnUserOffline(connection, remoteUid, reason);

                    if (IsScreenShareUid(connection.localUid) || IsRemoteUid(remoteUid) == false) return;

                    HandleUserOffline(connection.channelId, remoteUid);
                }

                public override void OnConnectionStateChanged(RtcConnection connection, CONNECTION_STATE_TYPE state, CONNECTION_CHANGED_REASON_TYPE reason)
                {
                    base.OnConnectionStateChanged(connection, state, reason);

                    // Only CONNECTED and DISCONNECTED act. Connecting, reconnecting and failed
                    // states are logged by the base and otherwise ignored, so a failed connection
                    // keeps its receivers.
                    switch (state)
                    {
                        case CONNECTION_STATE_TYPE.CONNECTION_STATE_CONNECTED:  HandleStateConnected(connection);  break;

                        case CONNECTION_STATE_TYPE.CONNECTION_STATE_DISCONNECTED:     HandleStateDisconnected(connection);    break;

                        case CONNECTION_STATE_TYPE.CONNECTION_STATE_CONNECTING:
                        case CONNECTION_STATE_TYPE.CONNECTION_STATE_RECONNECTING:
                        case CONNECTION_STATE_TYPE.CONNECTION_STATE_FAILED:     break;
                    }
                }

                public override void OnVideoPublishStateChanged(VIDEO_SOURCE_TYPE source, string channel, STREAM_PUBLISH_STATE oldState, STREAM_PUBLISH_STATE newState, int elapseSinceLastState)
                {
                    base.OnVideoPublishStateChanged(source, channel, oldState, newState, elapseSinceLastState);

                    // Only this client's camera and screen sources are handled. The source decides
                    // which local uid, camera or screen-share, keys the receiver.
                    if (IsLocal(source) == false) return;

                    // PUBLISHED creates the local preview receiver and NO_PUBLISH removes it; IDLE
                    // and PUBLISHING change nothing.
                    switch (newState)
                    {
                        case STREAM_PUBLISH_STATE.PUBLISH_STATE_IDLE:
                        case STREAM_PUBLISH_STATE.PUBLISH_STATE_PUBLISHING: break;
                        case STREAM_PUBLISH_STATE.PUBLISH_STATE_PUBLISHED: HandleLocalVideoYes(channel, source); break;
                        case STREAM_PUBLISH_STATE.PUBLISH_STATE_NO_PUBLISH: HandleLocalVideoNo(channel, source); break;
                    }
                }

                #endregion
            }
            /// <summary>
            /// Lightweight per-callback view pairing the speaker array with its Channel. The
            /// speaker count comes from the array length, not from the speakerNumber argument.
            /// </summary>
            private readonly struct VolumeIndicationInfo : IVolumeIndicationInfo
            {
                private readonly Channel _channel;
                private readonly string _channelName;
                private readonly AudioVolumeInfo[] _volumeInfos;

                public VolumeIndicationInfo(Channel channel, string channelName, AudioVolumeInfo[] volumeInfos)
                {
                    this._channel      = channel;
                    this._channelName  = channelName;
                    this._volumeInfos  = volumeInfos;
                }

                string IVolumeIndicationInfo.ChannelName => _channelName;
                IndicationOptions IVolumeIndicationInfo.Indication => _channel.Options.Indication;
                List<uint> IVolumeIndicationInfo.LastActiveSpeakers => _channel.LastActiveSpeakers;
                float IVolumeIndicationInfo.LastActiveSpeakersTime { set => _channel.LastActiveSpeakersTime = value; }
                int IVolumeIndicationInfo.SpeakersNumber => _volumeInfos.Length;
                /// <summary>
                /// Converts the engine entry to a SpeakerInfo on every call, so index 0 may be
                /// converted twice. The index must be below SpeakersNumber.
                /// </summary>
                SpeakerInfo IVolumeIndicationInfo.GetSpeaker(int index)
                {
                    var info = _volumeInfos[index];
                    return new SpeakerInfo(info.uid, info.vad, info.volume);
                }
            }
            /// <summary>
            /// Base handler that writes one Debug.Log line per overridden callback, for example
            /// "Agora OnUserJoined: lobby 42". It is abstract, so only EventHandler is ever
            /// instantiated.
            /// </summary>
            private abstract class LogEventHandler : IRtcEngineEventHandler
            {
                private const string FormatLog = "Agora {0}: {1}";

                #region Methods

                protected LogEventHandler() { }

                private static void Log(string name, string details) => Debug.Log(string.Format(FormatLog, name, details));

                #endregion

                #region Events

                public override void OnAudioVolumeIndication(RtcConnection connection, AudioVolumeInfo[] speakers, uint speakerNumber, int totalVolume)
                    => Log(nameof(OnAudioVolumeIndication), $"{connection.channelId} {speakerNumber} {totalVolume}");
                public override void OnRemoteVideoStateChanged(RtcConnection connection, uint remoteUid, REMOTE_VIDEO_STATE state, REMOTE_VIDEO_STATE_REASON reason, int elapsed)
                    => Log(nameof(OnRemoteVideoStateChanged), $"{connection.channelId} {remoteUid} {state} {reason}");
                public override void OnUserJoined(RtcConnection connection, uint remoteUid, int elapsed)
                    => Log(nameof(OnUserJoined), $"{connection.channelId} {remoteUid}");
                public override void OnUserOffline(RtcConnection connection, uint remoteUid, USER_OFFLINE_REASON_TYPE reason)
                    => Log(nameof(OnUserOffline), $"{connection.channelId} {remoteUid} {reason}");
                public override void OnConnectionStateChanged(RtcConnection connection, CONNECTION_STATE_TYPE state, CONNECTION_CHANGED_REASON_TYPE reason)
                    => Log(nameof(OnConnectionStateChanged), $"{connection.channelId} {state} {reason}");
                public override void OnVideoPublishStateChanged(VIDEO_SOURCE_TYPE source, string channel, STREAM_PUBLISH_STATE oldState, STREAM_PUBLISH_STATE newState, int elapseSinceLastState)
                    => Log(nameof(OnVideoPublishStateChanged), $"{channel} {source} {oldState} {newState}");

                #endregion
            }
            /// <summary>
            /// Per-channel state, created lazily by GetChannelBy and never removed from
            /// ChannelByName. Call ApplyOptions with the channel name before Join or
            /// StartScreenShare: it writes channelId and localUid into both connections and sets
            /// the capture and encoder sizes. IsActive records the caller's intent and is read by
            /// the connect handler.
            /// </summary>
            private class Channel : IAgoraChannel
            {
                #region Data

                public bool IsActive { get; private set; }
                /// <summary>
                /// Stamped with Time.realtimeSinceStartup each time remote speakers are recomputed.
                /// </summary>
                public float LastActiveSpeakersTime { get; set; }
                /// <summary>
                /// Reused list of the remote uids that passed the active-speaker test in the latest
                /// callback. It is cleared and refilled each time, and the same instance is passed
                /// to OnActiveSpeakersRemote.
                /// </summary>
                public List<uint> LastActiveSpeakers { get; } = new List<uint>();

                #endregion

                #region Methods

                /// <summary>
                /// IsActive is set before joining, so the connect callback, which arrives later,
                /// sees the channel as wanted.
                /// </summary>
                void IAgoraChannel.Join()
                {
                    IsActive = true;
                    Join(_connection, LocalUid, _agoraOptions);
                }

                /// <summary>
                /// Clearing IsActive first means a connect that lands after this call makes
                /// HandleStateConnected leave again.
                /// </summary>
                void IAgoraChannel.Leave()
                {
                    IsActive = false;
                    Leave(_connection);
                }

                /// <summary>
                /// Order matters here. Role and publish flags are written into the options first.
                /// Encoder and dual-stream settings follow only when publishing video. The result
                /// reaches the engine only if the connection is already connected; otherwise
                /// HandleStateConnected applies it on connect.
                /// </summary>
                void IAgoraChannel.ApplyLocalOptions()
                {
                    UpdateAgoraOptions();
                    EnsureLocalVideoOptions();
                    ApplyOptionsToAgora();
                }

                /// <summary>
                /// Copies Options into the engine structures and binds both connections to
                /// channelName. The camera connection uses LocalUid and the screen-share connection
                /// LocalUid plus int.MaxValue, and the simulcast low stream takes the VideoLow
                /// size. LocalUid is read here, so the uid callback from Init must already answer.
                /// </summary>
                void IAgoraChannel.ApplyOptions(string channelName)
                {
                    InitAgoraOptions(_agoraOptions, Options);
                    InitCapture(_capture, Options.VideoScreenShare, Options.UseScreenShareFrame);
                    InitCaptureMobile(_captureMobile, Options.VideoScreenShare);
                    InitConnection(_connection, channelName, LocalUid);
                    InitConnection(_connectionScreenShare, channelName, LocalUidScreenShare);
                    InitSimulcast(_simulcast, Options.VideoLow);
                    InitVideo(_videoHigh, Options.VideoHigh);
                    InitVideo(_videoLow, Options.VideoLow);
                }

                void IAgoraChannel.MuteRemoteAudio(uint uid, bool mute)
                {
                    _rtcEx.MuteRemoteAudioStreamEx(uid, mute, _connection);
                }
                void IAgoraChannel.MuteRemoteVideo(uint uid, bool mute)
                {
                    _rtcEx.MuteRemoteVideoStreamEx(uid, mute, _connection);
                }

                void IAgoraChannel.SetRemote(uint uid, double pan, double gain)
                {
                    _rtcEx.SetRemoteVoicePositionEx(uid, pan, gain, _connection);
                }
                /// <summary>
                /// Any VideoMode other than Low asks for the high stream.
                /// </summary>
                void IAgoraChannel.SetRemote(uint uid, VideoMode mode)
                {
                    var stream = mode switch
                    {
                        VideoMode.Low => VIDEO_STREAM_TYPE.VIDEO_STREAM_LOW,
                        VideoMode.High => VIDEO_STREAM_TYPE.VIDEO_STREAM_HIGH,
                        _ => VIDEO_STREAM_TYPE.VIDEO_STREAM_HIGH
                    };
                    _rtcEx.SetRemoteVideoStreamTypeEx(uid, stream, _connection);
                }

                /// <summary>
                /// Capture starts before the screen-share connection joins. The join uses the
                /// static screen-share options, which publish only the screen track.
                /// </summary>
                void IAgoraChannel.StartScreenShare(ScreenShareVariant variant)
                {
                    StartScreenCapture(variant);
                    Join(_connectionScreenShare, LocalUidScreenShare, AgoraOptionsScreenShare);
                }
                /// <summary>
                /// Reverse order of StartScreenShare: capture stops first, then the screen-share
                /// connection leaves.
                /// </summary>
                void IAgoraChannel.StopScreenShare()
                {
                    _rtcEx.StopScreenCapture();
                    Leave(_connectionScreenShare);
                }

                /// <summary>
                /// Pushes the current _agoraOptions and volume-indication settings only while
                /// connected. Calls made earlier are not queued, which is why the connect handler
                /// repeats this step.
                /// </summary>
                public void ApplyOptionsToAgora()
                {
                    if (_rtcEx.GetConnectionStateEx(_connection) == CONNECTION_STATE_TYPE.CONNECTION_STATE_CONNECTED)
                    {
                        var indication = Options.Indication;
                        var interval = indication.Interval;
                        var smooth   = indication.Smooth;
                        var report   = indication.Vad;
                        _rtcEx.UpdateChannelMediaOptionsEx(_agoraOptions, _connection);
                        _rtcEx.EnableAudioVolumeIndicationEx(interval, smooth, report, _connection);
                    }
                }

                /// <summary>
                /// The communication profile pairs with the broadcaster role and the broadcast
                /// profile with the audience role; UpdateAgoraOptions later overwrites the role
                /// from LocalOptions. Audio is always auto-subscribed, video only when UseVideo is
                /// set.
                /// </summary>
                private static void InitAgoraOptions(ChannelMediaOptions agora, ChannelOptionsData options)
                {
                    var isCommunication = options.UseBroadcastProfile == false;
                    var profile = isCommunication ? CHANNEL_PROFILE_TYPE.CHANNEL_PROFILE_COMMUNICATION : CHANNEL_PROFILE_TYPE.CHANNEL_PROFILE_LIVE_BROADCASTING;
                    var role    = isCommunication ? CLIENT_ROLE_TYPE.CLIENT_ROLE_BROADCASTER : CLIENT_ROLE_TYPE.CLIENT_ROLE_AUDIENCE;
                    agora.channelProfile.SetValue(profile);
                    agora.clientRoleType.SetValue(role);
                    agora.autoSubscribeAudio.SetValue(true);
                    agora.autoSubscribeVideo.SetValue(options.UseVideo);
                    agora.publishRhythmPlayerTrack.SetValue(false);
                }
                /// <summary>
                /// Desktop capture parameters take size and frame rate from the screen-share video
                /// options. The highlight frame is on only when requested, and the captured window
                /// is focused.
                /// </summary>
                private static void InitCapture(ScreenCaptureParameters capture, VideoOptions options, bool useFrame)
                {
                    capture.dimensions.width = options.Width;
                    capture.dimensions.height = options.Height;
                    capture.enableHighLight = useFrame;
                    capture.frameRate = options.FrameRate;
                    capture.windowFocus = true;
                }
                /// <summary>
                /// Mobile capture parameters carry only size and frame rate.
                /// </summary>
                private static void InitCaptureMobile(ScreenCaptureParameters2 capture, VideoOptions options)
                {
                    capture.videoParams.dimensions.width = options.Width;
                    capture.videoParams.dimensions.height = options.Height;
                    capture.videoParams.frameRate = options.FrameRate;
                }
                private static void InitConnection(RtcConnection connection, string channelId, uint localUid)
                {
                    connection.channelId    = channelId;
                    connection.localUid     = localUid;
                }
                /// <summary>
                /// Low-stream settings for dual stream mode; ApplyOptions feeds in the VideoLow
                /// options.
                /// </summary>
                private static void InitSimulcast(SimulcastStreamConfig simulcast, VideoOptions options)
                {
                    simulcast.dimensions.width = options.Width;
                    simulcast.dimensions.height = options.Height;
                    simulcast.framerate = options.FrameRate;
                }
                private static void InitVideo(VideoEncoderConfiguration video, VideoOptions options)
                {
                    video.dimensions.width  = options.Width;
                    video.dimensions.height = options.Height;
                    video.frameRate         = options.FrameRate;
                }

                /// <summary>
                /// Builds a fresh token for this channel and uid on every join. Only the camera
                /// join stores it in _agoraOptions, which UpdateChannelMediaOptionsEx later sends;
                /// the screen-share options are static and shared by all channels, so they stay
                /// untouched. Audio, video and sound-position indication are switched on
                /// engine-wide after each join request.
                /// </summary>
                private void Join(RtcConnection connection, uint uid, ChannelMediaOptions agoraOptions)
                {
                    var token = BuildToken(connection.channelId, uid);
                    if (IsScreenShareUid(uid) == false)
                    {
                        _agoraOptions.token.SetValue(token);
                    }

                    _rtcEx.JoinChannelEx(token, connection, agoraOptions);
                    _rtcEx.EnableSoundPositionIndication(true);
                    _rtcEx.EnableAudio();
                    _rtcEx.EnableVideo();
                }
                private static void Leave(RtcConnection connection)
                {
                    _rtcEx.LeaveChannelEx(connection);
                }

                /// <summary>
                /// The role comes from IsAudience, and microphone and camera publishing follow the
                /// local flags. Only the camera connection's options are written, not the
                /// screen-share ones.
                /// </summary>
                private void UpdateAgoraOptions()
                {
                    var role = LocalOptions.IsAudience ? CLIENT_ROLE_TYPE.CLIENT_ROLE_AUDIENCE : CLIENT_ROLE_TYPE.CLIENT_ROLE_BROADCASTER;
                    _agoraOptions.clientRoleType.SetValue(role);
                    _agoraOptions.publishMicrophoneTrack.SetValue(LocalOptions.PublishAudio);
                    _agoraOptions.publishCameraTrack.SetValue(LocalOptions.PublishVideo);
                }
                /// <summary>
                /// Encoder and dual-stream settings matter only for a publishing camera, so they
                /// are skipped otherwise.
                /// </summary>
                private void EnsureLocalVideoOptions()
                {
                    if (LocalOptions.PublishVideo)
                    {
                        EnsureDualStreamMode();
                        UpdateVideoEncoder();
                    }
                }
                private void UpdateVideoEncoder()
                {
                    // High mode uses _videoHigh; any other mode uses _videoLow.
                    var video = LocalOptions.VideoMode == VideoMode.High ? _videoHigh : _videoLow;
                    _rtcEx.SetVideoEncoderConfigurationEx(video, _connection);
                }
                /// <summary>
                /// The channel-level UseDualStream gates the call, and the local flag then chooses
                /// ENABLE or AUTO simulcast mode. With the channel flag off, no dual-stream call is
                /// made.
                /// </summary>
                private void EnsureDualStreamMode()
                {
                    if (Options.UseDualStream)
                    {
                        var streamMode = LocalOptions.UseDualStream ? SIMULCAST_STREAM_MODE.ENABLE_SIMULCAST_STREAM : SIMULCAST_STREAM_MODE.AUTO_SIMULCAST_STREAM;
                        _rtcEx.SetDualStreamModeEx(streamMode, _simulcast, _connection);
                    }
                }

                /// <summary>
                /// Ids found in ScreenSourceById come from the last desktop source listing. Any
                /// other id falls back to the mobile capture parameters.
                /// </summary>
                private void StartScreenCapture(ScreenShareVariant variant)
                {
                    if (ScreenSourceById.TryGetValue(variant.Id, out var info))
                    {
                        StartScreenCapture(info);
                    }
                    else
                    {
                        _rtcEx.StartScreenCapture(_captureMobile);
                    }
                }
                /// <summary>
                /// Windows are captured by window id. Any other source type is treated as a
                /// display, with its long id cast to uint.
                /// </summary>
                private void StartScreenCapture(ScreenCaptureSourceInfo info)
                {
                    if (info.type == ScreenCaptureSourceType.ScreenCaptureSourceType_Window)
                    {
                        _rtcEx.StartScreenCaptureByWindowId(info.sourceId, null, _capture);
                    }
                    else
                    {
                        _rtcEx.StartScreenCaptureByDisplayId((uint)info.sourceId, null, _capture);
                    }
                }

                #endregion

                #region Aspects

                /// <summary>
                /// Engine structures are allocated once per channel and mutated in place by
                /// ApplyOptions and the update methods, so the engine always receives the same
                /// instances.
                /// </summary>
                private readonly ChannelMediaOptions _agoraOptions = new ChannelMediaOptions();
                private readonly ScreenCaptureParameters _capture = new ScreenCaptureParameters();
                private readonly ScreenCaptureParameters2 _captureMobile = new ScreenCaptureParameters2();
                private readonly RtcConnection _connection = new RtcConnection();
                private readonly RtcConnection _connectionScreenShare = new RtcConnection();

                private readonly SimulcastStreamConfig _simulcast = new SimulcastStreamConfig();
                private readonly VideoEncoderConfiguration _videoHigh = new VideoEncoderConfiguration();
                private readonly VideoEncoderConfiguration _videoLow = new VideoEncoderConfiguration();

                public ChannelOptionsData Options { get; } = new ChannelOptionsData();
                public ChannelLocalOptionsData LocalOptions { get; } = new ChannelLocalOptionsData();

                #endregion
            }
            /// <summary>
            /// Helper GameObject that owns an engine VideoSurface for one channel and uid. It
            /// registers with the player loop on Init and checks every update for a texture on its
            /// RawImage. On the first texture it leaves the loop and raises OnReceived once. The
            /// RawImage is added disabled and serves only as a texture holder.
            /// </summary>
            private class VideoReceiver : MonoBehaviour, IUpdateLooped
            {
                #region Methods

                /// <summary>
                /// Polls until a texture is present. The texture is taken with "as Texture2D", so a
                /// texture of another type arrives as null.
                /// </summary>
                void IUpdateLooped.ProcessUpdate()
                {
                    if (_rawImage.texture != null)
                    {
                        RemoveFromLoop();
                        HandleTextureReceived(_rawImage.texture as Texture2D);
                    }
                }

                /// <summary>
                /// Local sources are bound with user id 0 and an empty channel name; remote sources
                /// with their uid and channel name. Example: a local camera with uid 42 binds
                /// SetForUser(0, empty, CAMERA), while ChannelName and Uid still record 42 for the
                /// events.
                /// </summary>
                public void Init(string channelName, uint uid, VIDEO_SOURCE_TYPE source)
                {
                    bool isAudience     = source == VIDEO_SOURCE_TYPE.VIDEO_SOURCE_REMOTE;
                    uint userId         = (uint)(source == VIDEO_SOURCE_TYPE.VIDEO_SOURCE_REMOTE ? uid : 0);
                    string deliveryName = isAudience ? channelName : string.Empty;
                    ChannelName = channelName;
                    Uid = uid;
                    _rawImage   = gameObject.AddComponent<RawImage>();
                    _rawImage.enabled = false;
                    _videoSurface = gameObject.AddComponent<VideoSurface>();
                    _videoSurface.SetForUser(userId, deliveryName, source);
                    _videoSurface.SetEnable(true);
                    AddToLoop();
                }
                /// <summary>
                /// _isAddedToLoop records membership, so OnDestroy removes only a receiver that is
                /// still polling.
                /// </summary>
                private void AddToLoop()
                {
                    PlayerLoopModule.Add(this);
                    _isAddedToLoop = true;
                }
                private void HandleTextureReceived(Texture2D texture)
                {
                    Texture = texture;
                    OnReceived.SafeInvoke(this);
                }
                /// <summary>
                /// A receiver destroyed before any texture arrived is still taken out of the player
                /// loop here.
                /// </summary>
                private void OnDestroy()
                {
                    if (_isAddedToLoop) RemoveFromLoop();
                }
                private void RemoveFromLoop()
                {
                    PlayerLoopModule.Remove(this);
                    _isAddedToLoop = false;
                }

                #endregion

                #region Properties

                public string ChannelName { get; private set; }
                public Texture2D Texture { get; private set; }
                public uint Uid { get; private set; }

                #endregion

                #region Events

                /// <summary>
                /// Starts with an empty handler so it is never null. CreateReceiver subscribes and
                /// DestroyReceiver unsubscribes.
                /// </summary>
                public event Action<VideoReceiver> OnReceived = _ => { };

                #endregion

                #region Aspects

                private bool _isAddedToLoop;
                private RawImage _rawImage;
                private VideoSurface _videoSurface;

                #endregion
            }

            #region Const

            /// <summary>
            /// Short aliases for engine enum values; InitEngine and CreateOptionsScreenShare use a
            /// few of them.
            /// </summary>
            private const AUDIENCE_LATENCY_LEVEL_TYPE LatencyLow = AUDIENCE_LATENCY_LEVEL_TYPE.AUDIENCE_LATENCY_LEVEL_LOW_LATENCY;
            private const AUDIENCE_LATENCY_LEVEL_TYPE LatencyUltra = AUDIENCE_LATENCY_LEVEL_TYPE.AUDIENCE_LATENCY_LEVEL_ULTRA_LOW_LATENCY;
            private const LOG_LEVEL LogLevelNone = LOG_LEVEL.LOG_LEVEL_NONE;
            private const CHANNEL_PROFILE_TYPE ProfileBroadcasting = CHANNEL_PROFILE_TYPE.CHANNEL_PROFILE_LIVE_BROADCASTING;
            private const CHANNEL_PROFILE_TYPE ProfileCommunication = CHANNEL_PROFILE_TYPE.CHANNEL_PROFILE_COMMUNICATION;
            private const STREAM_PUBLISH_STATE PublishStateIdle = STREAM_PUBLISH_STATE.PUBLISH_STATE_IDLE;
            private const STREAM_PUBLISH_STATE PublishStateNo = STREAM_PUBLISH_STATE.PUBLISH_STATE_NO_PUBLISH;
            private const STREAM_PUBLISH_STATE PublishStatePublished = STREAM_PUBLISH_STATE.PUBLISH_STATE_PUBLISHED;
            private const STREAM_PUBLISH_STATE PublishStatePublishing = STREAM_PUBLISH_STATE.PUBLISH_STATE_PUBLISHING;
            private const REMOTE_VIDEO_STATE RemoteVideoDecoding = REMOTE_VIDEO_STATE.REMOTE_VIDEO_STATE_DECODING;
            private const REMOTE_VIDEO_STATE RemoteVideoFailed = REMOTE_VIDEO_STATE.REMOTE_VIDEO_STATE_FAILED;
            private const REMOTE_VIDEO_STATE RemoteVideoFrozen = REMOTE_VIDEO_STATE.REMOTE_VIDEO_STATE_FROZEN;
            private const REMOTE_VIDEO_STATE RemoteVideoStarting = REMOTE_VIDEO_STATE.REMOTE_VIDEO_STATE_STARTING;
            private const REMOTE_VIDEO_STATE RemoteVideoStopped = REMOTE_VIDEO_STATE.REMOTE_VIDEO_STATE_STOPPED;
            private const CLIENT_ROLE_TYPE RoleAudience = CLIENT_ROLE_TYPE.CLIENT_ROLE_AUDIENCE;
            private const CLIENT_ROLE_TYPE RoleBroadcaster = CLIENT_ROLE_TYPE.CLIENT_ROLE_BROADCASTER;
            private const ScreenCaptureSourceType ScreenSourceWindow = ScreenCaptureSourceType.ScreenCaptureSourceType_Window;
            private const SIMULCAST_STREAM_MODE SimulcastAuto = SIMULCAST_STREAM_MODE.AUTO_SIMULCAST_STREAM;
            private const SIMULCAST_STREAM_MODE SimulcastEnabled = SIMULCAST_STREAM_MODE.ENABLE_SIMULCAST_STREAM;
            private const CONNECTION_STATE_TYPE StateConnected = CONNECTION_STATE_TYPE.CONNECTION_STATE_CONNECTED;
            private const CONNECTION_STATE_TYPE StateConnecting = CONNECTION_STATE_TYPE.CONNECTION_STATE_CONNECTING;
            private const CONNECTION_STATE_TYPE StateDisconnected = CONNECTION_STATE_TYPE.CONNECTION_STATE_DISCONNECTED;
            private const CONNECTION_STATE_TYPE StateFailed = CONNECTION_STATE_TYPE.CONNECTION_STATE_FAILED;
            private const CONNECTION_STATE_TYPE StateReconnecting = CONNECTION_STATE_TYPE.CONNECTION_STATE_RECONNECTING;
            private const VIDEO_SOURCE_TYPE VideoSourceCamera = VIDEO_SOURCE_TYPE.VIDEO_SOURCE_CAMERA;
            private const VIDEO_SOURCE_TYPE VideoSourceCameraSecondary = VIDEO_SOURCE_TYPE.VIDEO_SOURCE_CAMERA_SECONDARY;
            private const VIDEO_SOURCE_TYPE VideoSourceRemote = VIDEO_SOURCE_TYPE.VIDEO_SOURCE_REMOTE;
            private const VIDEO_SOURCE_TYPE VideoSourceScreen = VIDEO_SOURCE_TYPE.VIDEO_SOURCE_SCREEN;
            private const VIDEO_SOURCE_TYPE VideoSourceScreenSecondary = VIDEO_SOURCE_TYPE.VIDEO_SOURCE_SCREEN_SECONDARY;
            private const VIDEO_STREAM_TYPE VideoStreamHigh = VIDEO_STREAM_TYPE.VIDEO_STREAM_HIGH;
            private const VIDEO_STREAM_TYPE VideoStreamLow = VIDEO_STREAM_TYPE.VIDEO_STREAM_LOW;

            #endregion

            #region Static

            /// <summary>
            /// Engine and device state shared by all channels. These are null until IImpl.Init
            /// runs, and Dispose resets _rtcEx to null.
            /// </summary>
            private static IAudioDeviceManager _deviceManagerAudio;
            private static IVideoDeviceManager _deviceManagerVideo;
            /// <summary>
            /// Delegates bound once in InitDeviceManagers, so one UpdateDevice routine serves both
            /// audio and video.
            /// </summary>
            private static Func<DeviceInfo[]> _funcDevicesAudio;
            private static Func<DeviceInfo[]> _funcDevicesVideo;
            private static Func<string, int> _funcSetDeviceAudio;
            private static Func<string, int> _funcSetDeviceVideo;
            private static IRtcEngineEx _rtcEx;

            #endregion

            #region Data
            
            /// <summary>
            /// Built once at type initialization, before Init, and shared by every channel's
            /// screen-share join. The mobile check is made at that moment.
            /// </summary>
            private static readonly ChannelMediaOptions AgoraOptionsScreenShare = CreateOptionsScreenShare();
            /// <summary>
            /// Channels by name. Entries are added on first request and never removed here.
            /// </summary>
            private static readonly Dictionary<string, Channel> ChannelByName = new Dictionary<string, Channel>();
            /// <summary>
            /// Single handler instance, registered with the engine in InitEngine.
            /// </summary>
            private static readonly IRtcEngineEventHandler Handler = new EventHandler();
            /// <summary>
            /// Current desktop capture choices and their source infos by id.
            /// UpdateScreenShareVariants rebuilds both together.
            /// </summary>
            private static readonly List<ScreenShareVariant> ScreenShareVariants = new List<ScreenShareVariant>();
            private static readonly Dictionary<long, ScreenCaptureSourceInfo> ScreenSourceById = new Dictionary<long, ScreenCaptureSourceInfo>();
            /// <summary>
            /// Reused size objects passed to GetScreenCaptureSources and overwritten on each
            /// listing.
            /// </summary>
            private static readonly SIZE SizeThumb = new SIZE();
            private static readonly SIZE SizeIcon = new SIZE();
            /// <summary>
            /// Receivers keyed by channel name, then uid. There is at most one per pair, since
            /// HandleVideoYes checks before creating.
            /// </summary>
            private static readonly Dictionary<string, uint, VideoReceiver> VideoReceivers = new Dictionary<string, uint, VideoReceiver>();

            #endregion

            #region Static methods

            /// <summary>
            /// Creates and stores a Channel on the first request for a name, so repeated calls
            /// return the same object.
            /// </summary>
            private static Channel GetChannelBy(string name)
            {
                return CollectionsUtil.GetOrAddNew(name, ChannelByName);
            }
            /// <summary>
            /// Lookup only. Unlike GetChannelBy it never creates, so callbacks for unknown channels
            /// are dropped.
            /// </summary>
            private static bool TryGetChannel(RtcConnection connection, out Channel channel)
            {
                return ChannelByName.TryGetValue(connection.channelId, out channel);
            }

            /// <summary>
            /// The engine's own log level is set to none; callback logging comes from
            /// LogEventHandler instead. _appId must already be stored, which AgoraWrapper.Init does
            /// before calling in.
            /// </summary>
            private static void InitEngine()
            {
                var context = new RtcEngineContext
                {
                    appId = _appId,
                    logConfig = { level = LogLevelNone }
                };
                _rtcEx = RtcEngine.CreateAgoraRtcEngineEx();
                _rtcEx.Initialize(context);
                _rtcEx.InitEventHandler(Handler);
            }
            /// <summary>
            /// Audio and video are disabled before disposal, and the field is cleared so a second
            /// Dispose is skipped.
            /// </summary>
            private static void DisposeEngine()
            {
                _rtcEx.DisableAudio();
                _rtcEx.DisableVideo();
                _rtcEx.Dispose();
                _rtcEx = null;
            }

            /// <summary>
            /// Requires InitEngine first, since both managers come from _rtcEx.
            /// </summary>
            private static void InitDeviceManagers()
            {
                _deviceManagerAudio = _rtcEx.GetAudioDeviceManager();
                _deviceManagerVideo = _rtcEx.GetVideoDeviceManager();
                _funcDevicesAudio = _deviceManagerAudio.EnumerateRecordingDevices;
                _funcDevicesVideo = _deviceManagerVideo.EnumerateVideoDevices;
                _funcSetDeviceAudio = _deviceManagerAudio.SetRecordingDevice;
                _funcSetDeviceVideo = _deviceManagerVideo.SetDevice;
            }

            /// <summary>
            /// Picks the first device whose name contains the given text (ordinal, case-sensitive)
            /// and stops there. Example: with "USB Mic" and "USB Mic 2" listed, the name "USB Mic"
            /// selects the first. No match changes nothing.
            /// </summary>
            private static void UpdateDevice(string name, Func<DeviceInfo[]> funcDevices, Func<string, int> funcSet)
            {
                var devices = funcDevices();
                foreach (var info in devices)
                {
                    var isMatch = info.deviceName.Contains(name);
                    if (isMatch)
                    {
                        funcSet(info.deviceId);
                        break;
                    }
                }
            }

            /// <summary>
            /// Mutates the shared SizeIcon or SizeThumb in place.
            /// </summary>
            private static void SetSize(SIZE size, Vector2Int source)
            {
                size.width = source.x;
                size.height = source.y;
            }

            /// <summary>
            /// Screen sources map to the screen-share uid; every other source, cameras included,
            /// maps to the camera uid.
            /// </summary>
            private static uint GetLocalUid(VIDEO_SOURCE_TYPE source) => IsLocalScreen(source) ? LocalUidScreenShare : LocalUid;
            /// <summary>
            /// Primary and secondary cameras and screens count as local; remote and other sources
            /// do not.
            /// </summary>
            private static bool IsLocal(VIDEO_SOURCE_TYPE source) => IsLocalCamera(source) || IsLocalScreen(source);
            private static bool IsLocalCamera(VIDEO_SOURCE_TYPE source) => source == VIDEO_SOURCE_TYPE.VIDEO_SOURCE_CAMERA || source == VIDEO_SOURCE_TYPE.VIDEO_SOURCE_CAMERA_SECONDARY;
            private static bool IsLocalScreen(VIDEO_SOURCE_TYPE source) => source == VIDEO_SOURCE_TYPE.VIDEO_SOURCE_SCREEN || source == VIDEO_SOURCE_TYPE.VIDEO_SOURCE_SCREEN_SECONDARY;

            #endregion

            #region IImpl methods

            /// <summary>
            /// The engine is created first, then the device managers taken from it.
            /// </summary>
            void IImpl.Init()
            {
                InitEngine();
                InitDeviceManagers();
            }
            /// <summary>
            /// Does nothing when the engine was never created or was already disposed. Channel
            /// objects and receivers are left as they are.
            /// </summary>
            void IImpl.Dispose()
            {
                if (_rtcEx != null) DisposeEngine();
            }
            
            IAgoraChannel IImpl.GetChannel(string channelName)
            {
                return GetChannelBy(channelName);
            }

            /// <summary>
            /// Engine-wide switches, independent of any channel.
            /// </summary>
            void IImpl.EnableLocalAudio(bool enabled)
            {
                _rtcEx.EnableLocalAudio(enabled);
            }
            void IImpl.EnableLocalVideo(bool enabled)
            {
                _rtcEx.EnableLocalVideo(enabled);
            }

            /// <summary>
            /// Device names match by substring; see UpdateDevice.
            /// </summary>
            void IImpl.UpdateDeviceAudio(string deviceName)
            {
                UpdateDevice(deviceName, _funcDevicesAudio, _funcSetDeviceAudio);
            }
            void IImpl.UpdateDeviceVideo(string deviceName)
            {
                UpdateDevice(deviceName, _funcDevicesVideo, _funcSetDeviceVideo);
            }

            /// <summary>
            /// Only desktop builds refresh the list; elsewhere the current list is returned
            /// unchanged. A refresh sends the previous result's thumbnail textures back to the pool
            /// and empties the same list object that was returned before.
            /// </summary>
            IReadOnlyList<ScreenShareVariant> IImpl.GetScreenShareVariants(Vector2Int sizeIcon, Vector2Int sizeThumb)
            {
                if (ApplicationUtil.IsDesktop) UpdateScreenShareVariants(sizeIcon, sizeThumb);
                return ScreenShareVariants;
            }

            #endregion
            #region Methods

            /// <summary>
            /// Screen-share connections publish only the screen track, as a broadcaster, and
            /// subscribe to nothing. Audio recording and playout are off for them. On mobile,
            /// screen-capture video is published and screen-capture audio is not.
            /// </summary>
            private static ChannelMediaOptions CreateOptionsScreenShare()
            {
                var screenShare = new ChannelMediaOptions();
                screenShare.channelProfile.SetValue(ProfileBroadcasting);
                screenShare.clientRoleType.SetValue(RoleBroadcaster);
                screenShare.autoSubscribeAudio.SetValue(false);
                screenShare.autoSubscribeVideo.SetValue(false);
                screenShare.enableAudioRecordingOrPlayout.SetValue(false);
                screenShare.publishMicrophoneTrack.SetValue(false);
                screenShare.publishCameraTrack.SetValue(false);
                screenShare.publishScreenTrack.SetValue(true);
                screenShare.publishRhythmPlayerTrack.SetValue(false);
                var isMobile = ApplicationUtil.IsMobile;
                if (isMobile)
                {
                    screenShare.publishScreenCaptureAudio.SetValue(false);
                    screenShare.publishScreenCaptureVideo.SetValue(true);
                }
                return screenShare;
            }

            /// <summary>
            /// Copies thumbnail pixels into a pooled texture of the thumbnail's size; a zero width
            /// or height yields null. The format is BGRA32 on Windows and RGBA32 elsewhere.
            /// SetPixelData needs width × height × 4 bytes, e.g. 4 × 3 px → 48 bytes.
            /// </summary>
            private static Texture2D GetTexture(ThumbImageBuffer image)
            {
                int width = (int)image.width;
                int height = (int)image.height;
                if (width > 0 && height > 0)
                {
                    var format = ApplicationUtil.IsWin ? TextureFormat.BGRA32 : TextureFormat.RGBA32;
                    var texture = PoolTextures.Get(width, height, format);
                    texture.SetPixelData(image.buffer, 0);
                    texture.Apply();
                    return texture;
                }

                return null;
            }
            
            /// <summary>
            /// Sizes are set before the listing call, and old variants are released before new ones
            /// are filled, so pooled textures go back before new ones are taken.
            /// </summary>
            private static void UpdateScreenShareVariants(Vector2Int sizeIcon, Vector2Int sizeThumb)
            {
                SetSize(SizeIcon, sizeIcon);
                SetSize(SizeThumb, sizeThumb);
                ReleaseScreenShareVariants();
                FillScreenShareVariants();
            }
            /// <summary>
            /// Returns each thumbnail to PoolTextures and empties both the list and the id lookup.
            /// </summary>
            private static void ReleaseScreenShareVariants()
            {
                foreach (ScreenShareVariant variant in ScreenShareVariants)
                {
                    PoolTextures.Release(variant.TextureThumb);
                }
                ScreenShareVariants.Clear();

                ScreenSourceById.Clear();
            }
            /// <summary>
            /// Sources whose thumbnail has no non-zero colour byte are skipped, so blank previews
            /// are not offered.
            /// </summary>
            private static void FillScreenShareVariants()
            {
                var infos = _rtcEx.GetScreenCaptureSources(SizeThumb, SizeIcon, true);
                foreach (var info in infos)
                {
                    var hasImage = HasImage(info.thumbImage);
                    if (hasImage)
                    {
                        AddScreenShareVariant(info);
                    }
                }
            }
            /// <summary>
            /// Scans the bytes but ignores every fourth one (indices 3, 7, 11 …), the alpha byte of
            /// each four-byte pixel; any non-zero colour byte counts as an image. Example:
            /// {0,0,0,255, 0,0,0,255} gives false and {0,0,9,255} gives true. An empty buffer gives
            /// false.
            /// </summary>
            private static bool HasImage(ThumbImageBuffer image)
            {
                var buffer = image.buffer;
                for (int i = 0; i < buffer.Length; i++)
                {
                    var isOpacity = (i % 4) != 3;
                    if (buffer[i] > 0 && isOpacity) return true;
                }
                return false;
            }
            /// <summary>
            /// A later source with an id already seen replaces the stored info and also appends
            /// another variant to the list.
            /// </summary>
            private static void AddScreenShareVariant(ScreenCaptureSourceInfo source)
            {
                long id = source.sourceId;
                string name = source.sourceName;
                var texture = GetTexture(source.thumbImage);
                // Thumbnails are tagged for vertical flipping when shown.
                var variant = new ScreenShareVariant(FlipModes.Vertical, id, name, texture);
                ScreenSourceById[id] = source;
                ScreenShareVariants.Add(variant);
            }

            /// <summary>
            /// Local receivers are keyed by the camera or screen-share uid chosen from the source.
            /// </summary>
            private static void HandleLocalVideoYes(string channelName, VIDEO_SOURCE_TYPE source)
            {
                var uid = GetLocalUid(source);
                HandleVideoYes(channelName, uid, source);
            }
            private static void HandleLocalVideoNo(string channelName, VIDEO_SOURCE_TYPE source)
            {
                var uid = GetLocalUid(source);
                HandleVideoNo(channelName, uid);
            }
            private static void HandleRemoteVideoYes(string channelName, uint uid)
            {
                HandleVideoYes(channelName, uid, VIDEO_SOURCE_TYPE.VIDEO_SOURCE_REMOTE);
            }
            /// <summary>
            /// Idempotent per channel and uid: a repeated "video present" for a pair that already
            /// has a receiver does nothing, so repeated decoding or frozen states keep the existing
            /// texture.
            /// </summary>
            private static void HandleVideoYes(string channelName, uint uid, VIDEO_SOURCE_TYPE source)
            {
                bool hasVideo = VideoReceivers.TryGetValue(channelName, uid, out _);
                if (hasVideo == false)
                {
                    VideoReceiver receiver = CreateReceiver(channelName, uid, source);
                    VideoReceivers.Set(channelName, uid, receiver);
                }
            }
            /// <summary>
            /// The entry is removed before the receiver is destroyed, and OnVideoDisappeared fires
            /// only for pairs that had a receiver.
            /// </summary>
            private static void HandleVideoNo(string channelName, uint uid)
            {
                if (VideoReceivers.TryGetValue(channelName, uid, out VideoReceiver receiver))
                {
                    VideoReceivers.Remove(channelName, uid);
                    DestroyReceiver(channelName, uid, receiver);
                }
            }
            /// <summary>
            /// Destroys every receiver of the channel, each raising OnVideoDisappeared, and clears
            /// the channel's entries only afterwards, so the enumeration runs over an unchanged
            /// collection.
            /// </summary>
            private static void HandleDisconnectedForVideos(string channelName)
            {
                var pairs = VideoReceivers.Get(channelName);
                foreach (KeyValuePair<uint, VideoReceiver> pair in pairs)
                {
                    var uid = pair.Key;
                    var receiver = pair.Value;
                    DestroyReceiver(channelName, uid, receiver);
                }
                
                VideoReceivers.Clear(channelName);
            }

            /// <summary>
            /// The handler is attached before Init registers the receiver with the player loop.
            /// </summary>
            private static VideoReceiver CreateReceiver(string channelName, uint uid, VIDEO_SOURCE_TYPE source)
            {
                var receiver = new GameObject("VideoReceiver").AddComponent<VideoReceiver>();
                receiver.OnReceived += VideoReceivedHandler;
                receiver.Init(channelName, uid, source);
                return receiver;
            }
            /// <summary>
            /// Unsubscribes before destroying. Object.Destroy takes effect at the end of the frame,
            /// and after unsubscribing the receiver no longer reaches OnVideoReceived.
            /// </summary>
            private static void DestroyReceiver(string channelName, uint uid, VideoReceiver receiver)
            {
                receiver.OnReceived -= VideoReceivedHandler;
                Object.Destroy(receiver.gameObject);
                OnVideoDisappeared.SafeInvoke(channelName, uid);
            }

            /// <summary>
            /// Forwards the first received texture with the receiver's channel name and uid.
            /// </summary>
            private static void VideoReceivedHandler(VideoReceiver receiver)
            {
                OnVideoReceived.SafeInvoke(receiver.ChannelName, receiver.Uid, receiver.Texture);
            }

            #endregion
        }

        #endregion

        #region Static

        /// <summary>
        /// Created in the static initializer, so the implementation exists before Init; the engine
        /// itself does not.
        /// </summary>
        private static readonly IImpl Impl = CreateImpl();
        /// <summary>
        /// Invoked each time LocalUid is read, so the local uid can change between calls. It stays
        /// null until Init.
        /// </summary>
        private static Func<uint> _funcLocalUid;
        private static string _appCertificate;
        private static string _appId;

        #endregion

        #region Events

        /// <summary>
        /// Every public event starts with an empty handler, so it is never null; SafeInvoke raises
        /// them.
        /// </summary>
        public static event Action<bool> OnActiveSpeakerLocal                    = _ => { };
        public static event Action<string, IReadOnlyList<uint>> OnActiveSpeakersRemote = (_ , _) => { };
        public static event Action<string, uint> OnRemoteUserJoined              = (_, _) => { };
        public static event Action<string, uint> OnRemoteUserOffline             = (_, _) => { };
        public static event Action<string, uint, Texture> OnVideoReceived        = (_, _, _) => { };
        public static event Action<string, uint> OnVideoDisappeared              = (_, _) => { };

        #endregion

        #region API methods

        /// <summary>
        /// Credentials and the uid callback are stored before Impl.Init, because InitEngine reads
        /// _appId and token building later uses the certificate.
        /// </summary>
        public static void Init(string id, string certificate, Func<uint> funcLocalUid)
        {
            _appCertificate = certificate;
            _appId = id;
            _funcLocalUid = funcLocalUid;

            Impl.Init();
        }
        public static void Dispose()
        {
            Impl.Dispose();
        }

        /// <summary>
        /// Returns the same channel object for the same name. The channel does not join until Join
        /// is called.
        /// </summary>
        public static IAgoraChannel GetChannel(string channelName) => Impl.GetChannel(channelName);

        public static void EnableLocalAudio(bool enabled) => Impl.EnableLocalAudio(enabled);
        public static void EnableLocalVideo(bool enabled) => Impl.EnableLocalVideo(enabled);

        public static void UpdateDeviceAudio(string deviceName) => Impl.UpdateDeviceAudio(deviceName);
        public static void UpdateDeviceVideo(string deviceName) => Impl.UpdateDeviceVideo(deviceName);

        public static IReadOnlyList<ScreenShareVariant> GetScreenShareVariants(Vector2Int sizeIcon, Vector2Int sizeThumb) => Impl.GetScreenShareVariants(sizeIcon, sizeThumb);

        #endregion

        #region Static methods

        /// <summary>
        /// LocalUidScreenShare is derived from LocalUid on each read: uid 42 gives 42 + 2147483647
        /// = 2147483689.
        /// </summary>
        private static uint LocalUid => _funcLocalUid.Invoke();
        private static uint LocalUidScreenShare => GetUidScreenShare(LocalUid);

        private static IImpl CreateImpl()
        {
            return new DefaultImpl();
        }

        /// <summary>
        /// Maps an app user id to an engine uid; screen share adds int.MaxValue. For non-negative
        /// ids the sum fits, since 2147483647 + 2147483647 = 4294967294 is below uint.MaxValue.
        /// Example: 5 stays 5 for the camera and becomes 2147483652 for screen share.
        /// </summary>
        public static uint GetUid(int userId, bool isScreenShare = false)
        {
            var origin = (uint)userId;
            return isScreenShare ? GetUidScreenShare(origin) : origin;
        }
        /// <summary>
        /// Inverse of GetUid: uids at or above int.MaxValue are treated as screen share. Example:
        /// 2147483652 − 2147483647 = 5. User 0's screen-share uid is exactly int.MaxValue and maps
        /// back to 0.
        /// </summary>
        public static int GetUserId(uint uid)
        {
            return (int)(IsScreenShareUid(uid) ? uid - int.MaxValue : uid);
        }

        /// <summary>
        /// True for any uid other than this client's camera and screen-share uids; the uid callback
        /// is invoked for each comparison.
        /// </summary>
        public static bool IsRemoteUid(uint uid) => uid != LocalUid && uid != LocalUidScreenShare;
        /// <summary>
        /// A plain threshold test, so camera uids must stay below int.MaxValue for the
        /// camera/screen split to hold.
        /// </summary>
        public static bool IsScreenShareUid(uint uid) => uid >= int.MaxValue;

        /// <summary>
        /// Tokens are built locally from the app id, the certificate, the channel name and the uid
        /// as decimal text.
        /// </summary>
        private static string BuildToken(string channelName, uint uid)
        {
            return BuildTokenImpl(channelName, uid);
        }
        private static void BuildDebugToken(string channelName, uint uid)
        {
            var token = BuildTokenImpl(channelName, uid);
            Debug.Log($"!!! <b><color=green>Debug Token:</color></b> {token.Length} chars\nApp Id: {_appId}\nChannel: {channelName}\nUid: {uid}");
        }
        private static string BuildTokenImpl(string channelName, uint uid)
        {
            var userId = uid.ToString();
            return new AccessToken(_appId, _appCertificate, channelName, userId).build();
        }

        /// <summary>
        /// Unchecked uint addition: camera uids up to 2147483648 fit, and larger ones wrap around.
        /// </summary>
        private static uint GetUidScreenShare(uint uid) => uid + int.MaxValue;

        /// <summary>
        /// Remote screen-share uids are filtered out, so joins are reported only for camera uids.
        /// </summary>
        private static void HandleUserJoined(string channelId, uint remoteUid)
        {
            var isRemote = IsScreenShareUid(remoteUid) == false;
            if (isRemote) OnRemoteUserJoined.SafeInvoke(channelId, remoteUid);
        }
        private static void HandleUserOffline(string channelId, uint remoteUid)
        {
            var isRemote = IsScreenShareUid(remoteUid) == false;
            if (isRemote) OnRemoteUserOffline.SafeInvoke(channelId, remoteUid);
        }
        
        /// <summary>
        /// A callback with exactly one entry that is local (uid 0 or LocalUid) counts as the local
        /// report and only updates OnActiveSpeakerLocal. Any other shape, e.g. two entries or one
        /// remote entry, takes the remote path, which rebuilds the active list and still reports
        /// any local entry found among them.
        /// </summary>
        private static void HandleVolumeIndication(IVolumeIndicationInfo info)
        {
            var hasSingleSpeaker = info.SpeakersNumber == 1;
            var isLocalSpeaker = hasSingleSpeaker && IsLocal(info.GetSpeaker(0));
            if (hasSingleSpeaker && isLocalSpeaker)
            {
                HandleSpeakerLocal(info, info.GetSpeaker(0));
            }
            else
            {
                HandleSpeakersRemote(info);
            }
        }
        /// <summary>
        /// Local activity applies the VAD test when Indication.Vad is on.
        /// </summary>
        private static void HandleSpeakerLocal(IVolumeIndicationInfo info, SpeakerInfo speaker)
        {
            var has = IsActiveSpeaker(speaker, info.Indication, isRemote: false);
            OnActiveSpeakerLocal.SafeInvoke(has);
        }
        /// <summary>
        /// The channel's list is cleared and refilled in place, and that same list object goes to
        /// OnActiveSpeakersRemote, so listeners that keep it will see it change on the next
        /// callback. A callback with no entries still raises the event with an empty list.
        /// </summary>
        private static void HandleSpeakersRemote(IVolumeIndicationInfo info)
        {
            var speakers = info.LastActiveSpeakers;
            var indication = info.Indication;
            var numberSpeakers = info.SpeakersNumber;
            speakers.Clear();
            for (int i = 0; i < numberSpeakers; i++)
            {
                var speaker = info.GetSpeaker(i);
                if (IsLocal(speaker))
                {
                    HandleSpeakerLocal(info, speaker);
                }
                else if (IsActiveSpeaker(speaker, indication, isRemote: true))
                {
                    speakers.Add(speaker.Uid);
                }
            }
            // Time of the latest remote refresh, measured from startup and unaffected by time
            // scale.
            info.LastActiveSpeakersTime = Time.realtimeSinceStartup;
            OnActiveSpeakersRemote.SafeInvoke(info.ChannelName, speakers);
        }

        /// <summary>
        /// The engine reports the local user as uid 0; LocalUid is accepted too.
        /// </summary>
        private static bool IsLocal(SpeakerInfo info)
        {
            return info.Uid == 0 || info.Uid == LocalUid;
        }
        /// <summary>
        /// Remote speakers skip the VAD test; local ones need Vad &gt; 0 only when Indication.Vad
        /// is set. Volume must reach the threshold in both cases. Example: with threshold 10,
        /// volume 12, vad 0 and Vad on, a local speaker is inactive and a remote one is active.
        /// </summary>
        private static bool IsActiveSpeaker(SpeakerInfo speaker, IndicationOptions indication, bool isRemote)
        {
            var okVad       = isRemote || indication.Vad == false || speaker.Vad > 0;
            var okVolume    = speaker.Volume >= indication.Volume;
            return okVad && okVolume;
        }

        #endregion
    }

}
