/*
 * Connects the app's communication models to a real-time voice and video engine through
 * AgoraWrapper, for broadcasts, calls and zones in either voice or video mode. Callers use the
 * interface methods to prepare a channel's options and then join or leave it. Each join or leave
 * recomputes the single channel the local user publishes to and rewrites the local options of
 * every active channel. Engine events about remote users, videos and speakers are turned from uids
 * into user ids and pushed into CommunicationModel, while model events about muting, spatial
 * audio, transmit toggles, devices and sanctions flow back to the engine. All state is static, and
 * Init wires every handler, so it has to run before any channel is used; calling it again would
 * subscribe each handler a second time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.Core.Models.Communication;
using SelviVio.Runtime.Core.Models.Communication.Data;
using SelviVio.Runtime.Core.Models.Communication.Enumerations;
using SelviVio.Runtime.Core.Models.Communication.Interfaces;
using SelviVio.Runtime.Core.Models.Communication.VO;
using SelviVio.Runtime.Core.Models.Local;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Enumerations;
using SelviVio.Runtime.Core.Models.Users.VO;
using SelviVio.Runtime.Core.Services.Agora.Model.Data;
using PrinoNo.AgoraLib.Runtime;
using PrinoNo.AgoraLib.Runtime.Model.Data;
using PrinoNo.AgoraLib.Runtime.Model.Enumerations;
using PrinoNo.AgoraLib.Runtime.Model.Interfaces;
using PrinoNo.AgoraLib.Runtime.Model.VO;
using PrinoNo.AssFramework.Runtime.Core.Services;
using PrinoNo.CoreLib.Runtime.Enumerations;
using PrinoNo.NativeLib.Runtime;
using UnityEngine;

namespace SelviVio.Runtime.Core.Services.Agora
{
    /// <summary>
    /// Both interfaces are implemented explicitly, so the Prepare, Join and Leave members are
    /// reachable only through an IVideoCommunication or IVoiceCommunication reference; they keep no
    /// instance state and delegate to the static members.
    /// </summary>
    public class AgoraService : BaseService<AgoraService>, IVideoCommunication, IVoiceCommunication
    {
        /// <summary>
        /// Scales the model's fractional volumes into the value passed to SetRemote: with
        /// VideosVolume 0.5 and a spatial volume of 0.8, the remote volume is 0.8 * 0.5 * 100 = 40.
        /// </summary>
        private const float MaxVolume = 100f;

        /// <summary>
        /// Icon and thumbnail sizes requested for each screen share variant returned by
        /// GetScreenShareVariants.
        /// </summary>
        private static readonly Vector2Int SizeIcon = new(128, 128);
        private static readonly Vector2Int SizeThumb = new(320, 180);

        /// <summary>
        /// Given to the wrapper as a function, so the current user id is read and cast to uint each
        /// time the wrapper asks, not once at startup.
        /// </summary>
        private static readonly Func<uint> FuncLocalUid =
            () => (uint)UsersModel.CurrentUserId;

        /// <summary>
        /// UpdateChannelToPublish makes the first active channel this predicate accepts the publish
        /// target.
        /// </summary>
        private static readonly Func<AgoraChannelData, bool> FuncCanPublish =
            CommunicationModel.CanPublish<AgoraChannelData>;

        /// <summary>
        /// The only channel that local audio and video go out on, or null when no active channel
        /// qualifies or the current user is under a VideoAndVoice sanction. UpdateLocalOptions
        /// compares channels to it by reference.
        /// </summary>
        private static AgoraChannelData _channelToPublish;

        /// <summary>
        /// These mirror the last values sent to AgoraWrapper.EnableLocalAudio and EnableLocalVideo.
        /// They start true so that the first ApplyTransmitAudioVideo, which finds no publish
        /// target, actually switches the engine's local audio and video off.
        /// </summary>
        private static bool _enabledLocalAudio = true;
        private static bool _enabledLocalVideo = true;

        /// <summary>
        /// The last device names sent to the wrapper. A name is only sent while its device is
        /// enabled, so a change made while disabled is sent when ChangeLocalAudio or
        /// ChangeLocalVideo re-enables the device with LocalModel's current name.
        /// </summary>
        private static string _lastCameraName = string.Empty;
        private static string _lastMicrophoneName = string.Empty;

        #region INITIALIZATION

        /// <summary>
        /// The engine is created before any handler is attached to it. The last two calls push the
        /// current video volume and transmit state, so the engine starts in line with the models.
        /// </summary>
        public static void Init()
        {
            InitAgora();
            InitAgoraHandlers();
            InitModelsHandlers();
            ApplyVideosVolume();
            ApplyTransmitAudioVideo();
        }

        /// <summary>
        /// Only the engine is released here; the model subscriptions made in Init stay attached.
        /// </summary>
        public static void Dispose()
        {
            AgoraWrapper.Dispose();
        }

        private static void InitAgora()
        {
            // The local uid is passed as FuncLocalUid, so the wrapper reads it on demand.
            AgoraWrapper.Init("YOUR_AGORA_APP_ID",
                "YOUR_AGORA_APP_CERTIFICATE", FuncLocalUid);
        }

        private static void InitAgoraHandlers()
        {
            // Local speaker events go straight to the model; remote speaker events first need
            // their uids mapped to user ids.
            AgoraWrapper.OnActiveSpeakerLocal += CommunicationModel.UpdateActiveSpeaker;
            AgoraWrapper.OnActiveSpeakersRemote += ActiveSpeakersRemoteHandler;
            AgoraWrapper.OnRemoteUserJoined += RemoteUserJoinedHandler;
            AgoraWrapper.OnRemoteUserOffline += RemoteUserOfflineHandler;
            AgoraWrapper.OnVideoReceived += VideoReceivedHandler;
            AgoraWrapper.OnVideoDisappeared += VideoDisappearedHandler;
        }

        private static void InitModelsHandlers()
        {
            // A basic broadcast change reruns the whole publishing pipeline, while a screen
            // broadcast change only starts or stops screen sharing on the current target.
            CommunicationModel.OnBroadcastBasicChanged += ProcessChannelsPublishing;
            CommunicationModel.OnBroadcastScreenChanged += BroadcastScreenHandler;
            CommunicationModel.OnTransmitAudioChanged += ApplyTransmitAudio;
            CommunicationModel.OnTransmitVideoChanged += ApplyTransmitVideo;
            CommunicationModel.OnActiveSpeakerState += ActiveSpeakerHandler;
            CommunicationModel.OnMutingUpdated += MutingUpdatedHandler;
            CommunicationModel.OnSpatialUpdated += SpatialUpdatedHandler;
            // Device changes reach the engine only while that device is enabled; see EnsureCamera
            // and EnsureMicrophone.
            LocalModel.OnCameraNameChanged += EnsureCamera;
            LocalModel.OnMicrophoneNameChanged += EnsureMicrophone;
            LocalModel.OnVideosVolumeChanged += ApplyVideosVolume;
            // This event fires for any user; the handler reacts only to the current user.
            UsersModel.OnSanctionsChanged += SanctionsChangedHandler;
        }

        #endregion

        #region STATES

        /// <summary>
        /// The model is queried again on every access, so each loop sees the current set of active
        /// channels.
        /// </summary>
        private static IEnumerable<AgoraChannelData> ActiveChannels =>
            CommunicationModel.GetActiveChannels<AgoraChannelData>();

        private static IEnumerable<AgoraChannelData> GetActiveChannels(
            CommunicationKind kind, CommunicationMode mode) =>
            CommunicationModel.GetActiveChannels<AgoraChannelData>(kind, mode);

        private static AgoraChannelData GetBroadcastChannel(int id,
            CommunicationMode mode) =>
            CommunicationModel.GetBroadcastChannel<AgoraChannelData>(id, mode);

        private static AgoraChannelData GetCallChannel(int idCreator, long creationTicks,
            CommunicationMode mode) =>
            CommunicationModel.GetCallChannel<AgoraChannelData>(idCreator, creationTicks, mode);

        private static AgoraChannelData GetZoneChannel(int id,
            CommunicationMode mode) =>
            CommunicationModel.GetZoneChannel<AgoraChannelData>(id, mode);

        /// <summary>
        /// Engine events carry a channel name. Names the model does not know make every event
        /// handler below do nothing.
        /// </summary>
        private static bool TryGetChannel(string channelName, out AgoraChannelData channel) =>
            CommunicationModel.TryGetChannel(channelName, out channel);

        #endregion

        #region CHANNELS

        /// <summary>
        /// IsActive is set before the state update and the publish choice, so both see this channel
        /// as active. The engine join comes last.
        /// </summary>
        private static void JoinChannel(AgoraChannelData channel)
        {
            channel.IsActive = true;
            HandleJoinLeave(channel.Kind, channel.Mode);
            channel.AgoraChannel.Join();
        }

        /// <summary>
        /// Users are reset before the state update. If this channel was the publish target, another
        /// active channel may take over, or publishing stops and local audio and video are
        /// disabled.
        /// </summary>
        private static void LeaveChannel(AgoraChannelData channel)
        {
            channel.IsActive = false;
            CommunicationModel.ResetUsers(channel);
            HandleJoinLeave(channel.Kind, channel.Mode);
            channel.AgoraChannel.Leave();
        }

        /// <summary>
        /// Joining or leaving one channel can change the model's state for its kind and mode, and
        /// it can change which channel is published to.
        /// </summary>
        private static void HandleJoinLeave(CommunicationKind kind, CommunicationMode mode)
        {
            CommunicationModel.UpdateChannelsState<AgoraChannelData>(kind, mode);
            ProcessChannelsPublishing();
        }

        #endregion

        #region LOCAL PUBLISHER

        /// <summary>
        /// The target is chosen first because ProcessLocalOptions and both ApplyTransmit methods
        /// read _channelToPublish.
        /// </summary>
        private static void ProcessChannelsPublishing()
        {
            UpdateChannelToPublish();
            ProcessLocalOptions();
            ApplyTransmitAudioVideo();
        }

        private static void UpdateChannelToPublish()
        {
            // A VideoAndVoice sanction clears the target even when a publishable channel is
            // active.
            _channelToPublish = UsersModel.IsCurrentUnderSanctions(SanctionKinds.VideoAndVoice)
                ? null
                : ActiveChannels.FirstOrDefault(FuncCanPublish);
        }

        /// <summary>
        /// Every active channel is rewritten, because moving the target changes two channels: the
        /// old one stops publishing and the new one starts.
        /// </summary>
        private static void ProcessLocalOptions()
        {
            foreach (var channel in ActiveChannels)
            {
                UpdateLocalOptions(channel);
            }
        }

        private static void ApplyTransmitAudioVideo()
        {
            ApplyTransmitAudio();
            ApplyTransmitVideo();
        }

        /// <summary>
        /// There are three cases. If the user wants to transmit, a target exists and local audio is
        /// off, microphone permission is requested; on grant, EnableLocalAudio runs, and it
        /// refreshes options itself, and a denial has no callback. With no target, audio is
        /// disabled. Otherwise only the options are refreshed, so TransmitAudio false with a target
        /// keeps the microphone enabled and only clears PublishAudio.
        /// </summary>
        private static void ApplyTransmitAudio()
        {
            bool hasChannelToPublish = _channelToPublish != null;

            if (CommunicationModel.TransmitAudio && hasChannelToPublish && !_enabledLocalAudio)
            {
                NativeWrapper.RequestMicrophone(EnableLocalAudio, null);
                return;
            }

            if (!hasChannelToPublish)
            {
                DisableLocalAudio();
                return;
            }

            ProcessLocalOptions();
        }

        /// <summary>
        /// Video needs a target in Video mode and TransmitVideo on; a null target or a Voice-mode
        /// target disables the camera even when TransmitVideo is true. When video is wanted and
        /// already enabled, nothing is done here.
        /// </summary>
        private static void ApplyTransmitVideo()
        {
            bool isForVideo = _channelToPublish?.Mode == CommunicationMode.Video;
            bool transmitVideoOk = CommunicationModel.TransmitVideo && isForVideo;

            if (transmitVideoOk)
            {
                if (!_enabledLocalVideo)
                {
                    NativeWrapper.RequestCamera(EnableLocalVideo, null);
                }
            }
            else
            {
                DisableLocalVideo();
            }
        }

        private static void EnableLocalAudio() => ChangeLocalAudio(true);

        private static void EnableLocalVideo() => ChangeLocalVideo(true);

        private static void DisableLocalAudio() => ChangeLocalAudio(false);

        private static void DisableLocalVideo() => ChangeLocalVideo(false);

        /// <summary>
        /// The guard makes repeated calls harmless. After a real change, the device is re-sent,
        /// which only happens when enabling, and the options are refreshed, because PublishAudio
        /// depends on _enabledLocalAudio.
        /// </summary>
        private static void ChangeLocalAudio(bool enabled)
        {
            if (_enabledLocalAudio != enabled)
            {
                _enabledLocalAudio = enabled;
                AgoraWrapper.EnableLocalAudio(_enabledLocalAudio);
                EnsureMicrophone(LocalModel.MicrophoneName);
                ProcessLocalOptions();
            }
        }

        /// <summary>
        /// Same pattern as ChangeLocalAudio: after a real change, the camera name is re-sent only
        /// when enabling, and PublishVideo is recomputed for every active channel.
        /// </summary>
        private static void ChangeLocalVideo(bool enabled)
        {
            if (_enabledLocalVideo != enabled)
            {
                _enabledLocalVideo = enabled;
                AgoraWrapper.EnableLocalVideo(_enabledLocalVideo);
                EnsureCamera(LocalModel.CameraName);
                ProcessLocalOptions();
            }
        }

        /// <summary>
        /// The name is sent only while video is enabled and only when it differs from the last one
        /// sent, so repeated events with the same name cost nothing.
        /// </summary>
        private static void EnsureCamera(string deviceName)
        {
            if (_enabledLocalVideo && deviceName != _lastCameraName)
            {
                AgoraWrapper.UpdateDeviceVideo(deviceName);
                _lastCameraName = deviceName;
            }
        }

        /// <summary>
        /// Same rule as EnsureCamera, applied to the microphone and _enabledLocalAudio.
        /// </summary>
        private static void EnsureMicrophone(string deviceName)
        {
            if (_enabledLocalAudio && deviceName != _lastMicrophoneName)
            {
                AgoraWrapper.UpdateDeviceAudio(deviceName);
                _lastMicrophoneName = deviceName;
            }
        }

        /// <summary>
        /// Only the current user's sanctions affect publishing, and the sanction details are not
        /// read; UpdateChannelToPublish checks the sanction state itself.
        /// </summary>
        private static void SanctionsChangedHandler(int userId, SanctionsInfo _)
        {
            if (userId == UsersModel.CurrentUserId)
            {
                ProcessChannelsPublishing();
            }
        }

        #endregion

        #region NATIVE OPTIONS

        /// <summary>
        /// Only broadcast preparations call this. UseBroadcastProfile later makes every channel
        /// that is not the publish target an audience member in UpdateLocalOptions.
        /// </summary>
        private static void SetBroadcastOptions(IAgoraChannel channel,
            BroadcastOptionsData options)
        {
            channel.Options.UseBroadcastProfile = options.UseBroadcastProfile;
            channel.Options.UseUltraLatency = options.UseUltraLatency;
        }

        /// <summary>
        /// UseVideo is forced on, and three stream profiles are set: high, low and screen share.
        /// Voice preparations never call this.
        /// </summary>
        private static void SetVideoOptions(IAgoraChannel channel,
            VideoOptionsData options)
        {
            channel.Options.UseDualStream = options.UseDualStream;
            channel.Options.UseScreenShareFrame = options.UseScreenShareFrame;
            channel.Options.UseVideo = true;
            channel.Options.VideoHigh = new VideoOptions(options.WidthHigh,
                options.HeightHigh, options.FrameRateHigh);
            channel.Options.VideoLow = new VideoOptions(options.WidthLow,
                options.HeightLow, options.FrameRateLow);
            channel.Options.VideoScreenShare = new VideoOptions(options.WidthScreenShare,
                options.HeightScreenShare, options.FrameRateScreenShare);
        }

        /// <summary>
        /// The voice options are also stored on the channel data, beside the indication settings
        /// given to the engine.
        /// </summary>
        private static void SetVoiceOptions(AgoraChannelData channel,
            VoiceOptionsData options)
        {
            var indication = new IndicationOptions(options.IndicationInterval,
                options.IndicationSmooth,
                options.IndicationVad, options.IndicationVolume);
            channel.AgoraChannel.Options.Indication = indication;
            channel.VoiceOptions = options;
        }

        /// <summary>
        /// Each Prepare method calls this last, after setting every option group, so the engine
        /// gets the full set at once.
        /// </summary>
        private static void ApplyOptions(AgoraChannelData channel)
        {
            channel.AgoraChannel.ApplyOptions(channel.ChannelName);
        }

        /// <summary>
        /// Example: a broadcast-profile channel that is not the target gets IsAudience true and
        /// publishes nothing. The target, with TransmitAudio on and local audio enabled, gets
        /// PublishAudio true, and it gets PublishVideo only if it also uses video and video is
        /// transmitted and enabled. While the screen is broadcast, dual stream is off and VideoMode
        /// is High; otherwise it is Low.
        /// </summary>
        private static void UpdateLocalOptions(AgoraChannelData channel)
        {
            var agoraChannel = channel.AgoraChannel;
            var local = agoraChannel.LocalOptions;
            var options = agoraChannel.Options;
            bool useVideo = options.UseVideo;
            bool isReferenced = ReferenceEquals(channel, _channelToPublish);
            bool isReferencedVideo = isReferenced && useVideo;

            local.IsAudience = options.UseBroadcastProfile && !isReferenced;
            local.PublishAudio = isReferenced && CommunicationModel.TransmitAudio &&
                                 _enabledLocalAudio;
            local.PublishVideo = isReferencedVideo && CommunicationModel.TransmitVideo &&
                                 _enabledLocalVideo;
            local.UseDualStream = options.UseDualStream && !CommunicationModel.BroadcastScreen;
            local.VideoMode = CommunicationModel.BroadcastScreen
                ? VideoMode.High
                : VideoMode.Low;

            agoraChannel.ApplyLocalOptions();
        }

        /// <summary>
        /// Screen sharing starts only on the current target. When the broadcast stops, or there is
        /// no target, Stop is called on the target if one exists. The target's options are then
        /// refreshed, because dual stream and video mode depend on BroadcastScreen.
        /// </summary>
        private static void BroadcastScreenHandler()
        {
            if (CommunicationModel.BroadcastScreen && _channelToPublish != null)
            {
                _channelToPublish.AgoraChannel
                    .StartScreenShare(CommunicationModel.BroadcastScreenVariant);
            }
            else
            {
                _channelToPublish?.AgoraChannel.StopScreenShare();
            }

            if (_channelToPublish != null)
            {
                UpdateLocalOptions(_channelToPublish);
            }
        }

        #endregion

        #region REMOTE OPTIONS

        /// <summary>
        /// Only video broadcasts use VideosVolume, so only their remote users are re-positioned.
        /// EnsureVoicePosition re-sends each user's pan together with the new volume.
        /// </summary>
        private static void ApplyVideosVolume()
        {
            var channels = GetActiveChannels(CommunicationKind.Broadcast,
                CommunicationMode.Video);

            foreach (var channel in channels)
            {
                foreach (int userId in channel.OtherUsers)
                {
                    EnsureVoicePosition(channel, userId);
                }
            }
        }

        /// <summary>
        /// Only with dual stream on and only for remote uids: the active speaker gets the high
        /// stream and everyone else the low one.
        /// </summary>
        private static void EnsureDualStreamRemote(IAgoraChannel channel, int userId, uint uid)
        {
            if (channel.Options.UseDualStream && AgoraWrapper.IsRemoteUid(uid))
            {
                var mode = CommunicationModel.IsActiveSpeaker(userId)
                    ? VideoMode.High
                    : VideoMode.Low;
                channel.SetRemote(uid, mode);
            }
        }

        /// <summary>
        /// Reads the model's muting for this user in this channel and applies it through the uid
        /// overload.
        /// </summary>
        private static void EnsureMuting(AgoraChannelData channel, int userId)
        {
            var muting = CommunicationModel.GetMuting(channel.ChannelName, userId);
            uint uid = AgoraWrapper.GetUid(userId, false);
            EnsureMuting(channel, uid, muting);
        }

        /// <summary>
        /// Inactive channels are skipped. Distance muting always mutes audio, and it mutes video
        /// only in Video-mode channels.
        /// </summary>
        private static void EnsureMuting(AgoraChannelData channel, uint uid,
            MutingInfo muting)
        {
            if (channel.IsActive)
            {
                bool mutedByDistance = muting.MutedByDistance;
                channel.AgoraChannel.MuteRemoteAudio(uid, mutedByDistance);
                if (channel.Mode == CommunicationMode.Video)
                {
                    channel.AgoraChannel.MuteRemoteVideo(uid, mutedByDistance);
                }
            }
        }

        /// <summary>
        /// Reads the model's spatial data for this user in this channel and applies it through the
        /// uid overload.
        /// </summary>
        private static void EnsureVoicePosition(AgoraChannelData channel, int userId)
        {
            var spatial = CommunicationModel.GetSpatial(channel.ChannelName, userId);
            uint uid = AgoraWrapper.GetUid(userId, false);
            EnsureVoicePosition(channel, uid, spatial);
        }

        /// <summary>
        /// Example: in a video broadcast with VideosVolume 0.5 and a spatial volume of 0.8,
        /// SetRemote gets 40; in any other channel the factor is 1, so the same user gets 80.
        /// </summary>
        private static void EnsureVoicePosition(AgoraChannelData channel, uint uid,
            SpatialInfo spatial)
        {
            if (channel.IsActive)
            {
                float volume = channel is
                    { Kind: CommunicationKind.Broadcast, Mode: CommunicationMode.Video }
                        ? LocalModel.VideosVolume
                        : 1;
                float volume100 = volume * MaxVolume;
                float remoteVolume = spatial.Volume * volume100;
                channel.AgoraChannel.SetRemote(uid, spatial.Pan, remoteVolume);
            }
        }

        #endregion

        #region EVENTS HANDLERS

        /// <summary>
        /// A single list reused by every remote speaker event and cleared at the start of each one,
        /// so it holds only the latest channel's speakers.
        /// </summary>
        private static readonly List<int> BufferIds = new();

        /// <summary>
        /// Each uid is mapped to a user id before the model updates the speakers for the channel's
        /// kind and mode.
        /// </summary>
        private static void ActiveSpeakersRemoteHandler(string channelName,
            IReadOnlyList<uint> uints)
        {
            if (TryGetChannel(channelName, out var channel))
            {
                BufferIds.Clear();
                foreach (var uid in uints)
                {
                    BufferIds.Add(AgoraWrapper.GetUserId(uid));
                }

                CommunicationModel.UpdateActiveSpeakers(channel.Kind, channel.Mode, BufferIds);
            }
        }

        /// <summary>
        /// The user is added first, and then the model's current muting, spatial position and
        /// stream quality are applied, so a user who joins starts with the same state as the
        /// others.
        /// </summary>
        private static void RemoteUserJoinedHandler(string channelName, uint uid)
        {
            if (TryGetChannel(channelName, out var channel))
            {
                int userId = AgoraWrapper.GetUserId(uid);
                CommunicationModel.EnsureOtherUserAdded(channel, userId);
                EnsureMuting(channel, userId);
                EnsureVoicePosition(channel, userId);
                EnsureDualStreamRemote(channel.AgoraChannel, userId, uid);
            }
        }

        /// <summary>
        /// Only the model is updated; the engine needs no further call when a user goes offline.
        /// </summary>
        private static void RemoteUserOfflineHandler(string channelName, uint uid)
        {
            if (TryGetChannel(channelName, out var channel))
            {
                int userId = AgoraWrapper.GetUserId(uid);
                CommunicationModel.EnsureOtherUserRemoved(channel, userId);
            }
        }

        /// <summary>
        /// The descriptor is built with the received texture and added to the model.
        /// </summary>
        private static void VideoReceivedHandler(string channelName, uint uid, Texture texture)
        {
            if (TryGetChannel(channelName, out var channel))
            {
                CommunicationModel.EnsureVideoAdded(GetUserVideo(channel, uid, texture));
            }
        }

        /// <summary>
        /// The descriptor built for removal carries no texture.
        /// </summary>
        private static void VideoDisappearedHandler(string channelName, uint uid)
        {
            if (TryGetChannel(channelName, out var channel))
            {
                CommunicationModel.EnsureVideoRemoved(GetUserVideo(channel, uid));
            }
        }

        /// <summary>
        /// Screen-share uids become Screen videos and the others Basic videos. Every video is
        /// flipped horizontally and tagged with its channel's kind.
        /// </summary>
        private static UserVideo GetUserVideo(BaseChannelData channel, uint uid, Texture texture = null)
        {
            string channelName = channel.ChannelName;
            var kind = GetUserVideoKind(uid);
            int userId = AgoraWrapper.GetUserId(uid);
            return new UserVideo(channelName, userId, texture, FlipModes.Horizontal,
                channel.Kind, kind);
        }

        private static UserVideoKind GetUserVideoKind(uint uid)
        {
            return AgoraWrapper.IsScreenShareUid(uid)
                ? UserVideoKind.Screen
                : UserVideoKind.Basic;
        }

        /// <summary>
        /// A change of speaker reruns the high-or-low stream choice for that user in every active
        /// channel.
        /// </summary>
        private static void ActiveSpeakerHandler(int userId)
        {
            uint uid = AgoraWrapper.GetUid(userId, false);

            foreach (var channel in ActiveChannels)
            {
                EnsureDualStreamRemote(channel.AgoraChannel, userId, uid);
            }
        }

        /// <summary>
        /// The muting passed with the event is applied directly, with no new model lookup.
        /// </summary>
        private static void MutingUpdatedHandler(string channelName, int userId,
            MutingInfo muting)
        {
            if (TryGetChannel(channelName, out var channel))
            {
                EnsureMuting(channel, AgoraWrapper.GetUid(userId, false), muting);
            }
        }

        /// <summary>
        /// The spatial data passed with the event is applied directly. For video broadcasts the
        /// current VideosVolume still scales it.
        /// </summary>
        private static void SpatialUpdatedHandler(string channelName, int userId,
            SpatialInfo spatial)
        {
            if (TryGetChannel(channelName, out var channel))
            {
                EnsureVoicePosition(channel, AgoraWrapper.GetUid(userId, false), spatial);
            }
        }

        #endregion

        #region PREPARATIONS

        /// <summary>
        /// Prepare sets the broadcast, video and voice options and then applies them. Join does not
        /// apply options, so Prepare is expected to run before Join for the same id.
        /// </summary>
        void IVideoCommunication.PrepareVideoBroadcast(int id,
            VideoOptionsData video, VoiceOptionsData voice, BroadcastOptionsData broadcast)
        {
            var channel = GetBroadcastChannel(id, CommunicationMode.Video);
            SetBroadcastOptions(channel.AgoraChannel, broadcast);
            SetVideoOptions(channel.AgoraChannel, video);
            SetVoiceOptions(channel, voice);
            ApplyOptions(channel);
        }

        /// <summary>
        /// The out name lets callers match the engine events, which identify channels by name.
        /// </summary>
        void IVideoCommunication.JoinVideoBroadcast(int id, out string channelName)
        {
            var channel = GetBroadcastChannel(id, CommunicationMode.Video);
            channelName = channel.ChannelName;
            JoinChannel(channel);
        }

        void IVideoCommunication.LeaveVideoBroadcast(int id)
        {
            var channel = GetBroadcastChannel(id, CommunicationMode.Video);
            LeaveChannel(channel);
        }

        /// <summary>
        /// Calls set no broadcast options, so UpdateLocalOptions never makes their users an
        /// audience.
        /// </summary>
        void IVideoCommunication.PrepareVideoCall(int idCreator, long creationTicks,
            VideoOptionsData video, VoiceOptionsData voice)
        {
            var channel = GetCallChannel(idCreator, creationTicks, CommunicationMode.Video);
            SetVideoOptions(channel.AgoraChannel, video);
            SetVoiceOptions(channel, voice);
            ApplyOptions(channel);
        }

        void IVideoCommunication.JoinVideoCall(int idCreator, long creationTicks,
            out string channelName)
        {
            var channel = GetCallChannel(idCreator, creationTicks, CommunicationMode.Video);
            channelName = channel.ChannelName;
            JoinChannel(channel);
        }

        void IVideoCommunication.LeaveVideoCall(int idCreator, long creationTicks)
        {
            var channel = GetCallChannel(idCreator, creationTicks, CommunicationMode.Video);
            LeaveChannel(channel);
        }

        /// <summary>
        /// Zones, like calls, get video and voice options but no broadcast options.
        /// </summary>
        void IVideoCommunication.PrepareVideoZone(int id,
            VideoOptionsData video, VoiceOptionsData voice)
        {
            var channel = GetZoneChannel(id, CommunicationMode.Video);
            SetVideoOptions(channel.AgoraChannel, video);
            SetVoiceOptions(channel, voice);
            ApplyOptions(channel);
        }

        void IVideoCommunication.JoinVideoZone(int id, out string channelName)
        {
            var channel = GetZoneChannel(id, CommunicationMode.Video);
            channelName = channel.ChannelName;
            JoinChannel(channel);
        }

        void IVideoCommunication.LeaveVideoZone(int id)
        {
            var channel = GetZoneChannel(id, CommunicationMode.Video);
            LeaveChannel(channel);
        }

        /// <summary>
        /// Each variant comes with an icon and a thumbnail at the sizes set above. Passing one to
        /// BroadcastScreenVariant selects what StartScreenShare shares.
        /// </summary>
        IReadOnlyList<ScreenShareVariant> IVideoCommunication.GetScreenShareVariants()
        {
            return AgoraWrapper.GetScreenShareVariants(SizeIcon, SizeThumb);
        }

        /// <summary>
        /// Voice broadcasts get broadcast and voice options but no video options.
        /// </summary>
        void IVoiceCommunication.PrepareVoiceBroadcast(int id,
            VoiceOptionsData voice, BroadcastOptionsData broadcast)
        {
            var channel = GetBroadcastChannel(id, CommunicationMode.Voice);
            SetBroadcastOptions(channel.AgoraChannel, broadcast);
            SetVoiceOptions(channel, voice);
            ApplyOptions(channel);
        }

        void IVoiceCommunication.JoinVoiceBroadcast(int id, out string channelName)
        {
            var channel = GetBroadcastChannel(id, CommunicationMode.Voice);
            channelName = channel.ChannelName;
            JoinChannel(channel);
        }

        void IVoiceCommunication.LeaveVoiceBroadcast(int id)
        {
            var channel = GetBroadcastChannel(id, CommunicationMode.Voice);
            LeaveChannel(channel);
        }

        /// <summary>
        /// The channel is looked up by creator and creation ticks; these must match the values
        /// later passed to JoinVoiceCall and LeaveVoiceCall.
        /// </summary>
        void IVoiceCommunication.PrepareVoiceCall(int idCreator, long creationTicks,
            VoiceOptionsData voice)
        {
            var channel = GetCallChannel(idCreator, creationTicks, CommunicationMode.Voice);
            SetVoiceOptions(channel, voice);
            ApplyOptions(channel);
        }

        void IVoiceCommunication.JoinVoiceCall(int idCreator, long creationTicks,
            out string channelName)
        {
            var channel = GetCallChannel(idCreator, creationTicks, CommunicationMode.Voice);
            channelName = channel.ChannelName;
            JoinChannel(channel);
        }

        void IVoiceCommunication.LeaveVoiceCall(int idCreator, long creationTicks)
        {
            var channel = GetCallChannel(idCreator, creationTicks, CommunicationMode.Voice);
            LeaveChannel(channel);
        }

        /// <summary>
        /// Voice zones only set voice options before applying them.
        /// </summary>
        void IVoiceCommunication.PrepareVoiceZone(int id, VoiceOptionsData voice)
        {
            var channel = GetZoneChannel(id, CommunicationMode.Voice);
            SetVoiceOptions(channel, voice);
            ApplyOptions(channel);
        }

        void IVoiceCommunication.JoinVoiceZone(int id, out string channelName)
        {
            var channel = GetZoneChannel(id, CommunicationMode.Voice);
            channelName = channel.ChannelName;
            JoinChannel(channel);
        }

        /// <summary>
        /// Leaving resets the zone's users and may change or clear the publish target.
        /// </summary>
        void IVoiceCommunication.LeaveVoiceZone(int id)
        {
            var channel = GetZoneChannel(id, CommunicationMode.Voice);
            LeaveChannel(channel);
        }

        #endregion
    }
}
