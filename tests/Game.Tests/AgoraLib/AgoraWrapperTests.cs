/*
 * Tests AgoraWrapper by joining channels through its public IAgoraChannel API and then reading the
 * engine's private state by reflection. The engine comes from the static _rtcEx field and the
 * event handler from the static Handler field of the private nested DefaultImpl type. The engine's
 * _joined dictionary keeps one record per (channel, uid), with public fields such as Options,
 * Token and Encoder. Tests call Handler's callbacks directly to stand in for engine events. They
 * record AgoraWrapper's static events in per-instance lists, which are subscribed in the
 * constructor and removed in Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Agora.Rtc;
using PrinoNo.AgoraLib.Runtime;
using PrinoNo.AgoraLib.Runtime.Model.Enumerations;
using PrinoNo.AgoraLib.Runtime.Model.Interfaces;
using PrinoNo.AgoraLib.Runtime.Model.VO;
using UnityEngine;
using Xunit;

namespace Game.Tests.AgoraLib
{
    public class AgoraWrapperTests : EngineTest, IDisposable
    {
        /// <summary>
        /// Returned to the wrapper by the uid callback given to Init. Connection, the _joined key
        /// and the token all use it.
        /// </summary>
        private const uint LocalUid = 7;
        /// <summary>
        /// Engine and Handler read static fields of this type each time they are used.
        /// </summary>
        private static readonly Type ImplType = typeof(AgoraWrapper).GetNestedType("DefaultImpl", BindingFlags.NonPublic);

        private readonly List<bool> _localSpeaking = new List<bool>();
        private readonly List<(string, uint[])> _remoteSpeakers = new List<(string, uint[])>();
        private readonly List<uint> _joinedUsers = new List<uint>();
        private readonly List<uint> _videosGone = new List<uint>();

        /// <summary>
        /// xUnit builds a new instance for each test, so each test runs with its own Init and empty
        /// lists.
        /// </summary>
        public AgoraWrapperTests()
        {
            AgoraWrapper.Init("app-id", "certificate", () => LocalUid);
            AgoraWrapper.OnActiveSpeakerLocal += OnLocal;
            AgoraWrapper.OnActiveSpeakersRemote += OnRemote;
            AgoraWrapper.OnRemoteUserJoined += OnJoined;
            AgoraWrapper.OnVideoDisappeared += OnVideoGone;
        }

        /// <summary>
        /// The handlers come off the static events before the wrapper is disposed, so later tests
        /// do not write into these lists.
        /// </summary>
        void IDisposable.Dispose()
        {
            AgoraWrapper.OnActiveSpeakerLocal -= OnLocal;
            AgoraWrapper.OnActiveSpeakersRemote -= OnRemote;
            AgoraWrapper.OnRemoteUserJoined -= OnJoined;
            AgoraWrapper.OnVideoDisappeared -= OnVideoGone;
            AgoraWrapper.Dispose();
            Dispose();
        }

        private void OnLocal(bool speaking) => _localSpeaking.Add(speaking);
        /// <summary>
        /// Stores the speaker list copied to an array as it was passed.
        /// </summary>
        private void OnRemote(string channel, IReadOnlyList<uint> uids) => _remoteSpeakers.Add((channel, uids.ToArray()));
        private void OnJoined(string channel, uint uid) => _joinedUsers.Add(uid);
        private void OnVideoGone(string channel, uint uid) => _videosGone.Add(uid);

        private static IRtcEngineEx Engine => (IRtcEngineEx)ImplType.GetField("_rtcEx", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        private static IRtcEngineEventHandler Handler => (IRtcEngineEventHandler)ImplType.GetField("Handler", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        private static RtcConnection Connection(string channel, uint uid = LocalUid) => new RtcConnection { channelId = channel, localUid = uid };

        private static T Joined<T>(string channel, string field)
        {
            // The records are keyed by the tuple (channel name, LocalUid), so only the local
            // user's join in a channel can be read.
            var joinedByKey = (IDictionary)Engine.GetType().GetField("_joined", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Engine);
            var joined = joinedByKey[(channel, LocalUid)];
            return (T)joined.GetType().GetField(field).GetValue(joined);
        }

        private static IAgoraChannel JoinChannel(string name, Action<IAgoraChannel> setUp = null)
        {
            var channel = AgoraWrapper.GetChannel(name);
            // The Indication options are what the join passes on: interval 250 and vad true appear
            // in the joined record. The local volume cases show volume 20 counting as speech and
            // 19 not.
            channel.Options.Indication = new IndicationOptions(250, 3, true, 20);
            channel.Options.VideoHigh = new VideoOptions(1280, 720, 30);
            channel.Options.VideoLow = new VideoOptions(320, 180, 15);
            setUp?.Invoke(channel);
            // Channel options, then local options, are applied before Join, so the join carries
            // both.
            channel.ApplyOptions(name);
            channel.ApplyLocalOptions();
            channel.Join();
            return channel;
        }

        [Theory]
        [InlineData(false, false, CHANNEL_PROFILE_TYPE.CHANNEL_PROFILE_COMMUNICATION, CLIENT_ROLE_TYPE.CLIENT_ROLE_BROADCASTER)]
        [InlineData(true, true, CHANNEL_PROFILE_TYPE.CHANNEL_PROFILE_LIVE_BROADCASTING, CLIENT_ROLE_TYPE.CLIENT_ROLE_AUDIENCE)]
        public void JoinConnectsWithTheChannelOptions(bool broadcast, bool audience, CHANNEL_PROFILE_TYPE profile, CLIENT_ROLE_TYPE role)
        {
            var name = "join-" + broadcast;
            JoinChannel(name, c =>
            {
                c.Options.UseBroadcastProfile = broadcast;
                c.Options.UseVideo = true;
                c.LocalOptions.IsAudience = audience;
                c.LocalOptions.PublishAudio = true;
            });

            Assert.Equal(CONNECTION_STATE_TYPE.CONNECTION_STATE_CONNECTED, Engine.GetConnectionStateEx(Connection(name)));
            var options = Joined<ChannelMediaOptions>(name, "Options");
            Assert.Equal(profile, options.channelProfile.GetValue());
            Assert.Equal(role, options.clientRoleType.GetValue());
            Assert.True(options.publishMicrophoneTrack.GetValue());
            // UseVideo alone does not publish the camera; LocalOptions.PublishVideo is never set
            // here.
            Assert.False(options.publishCameraTrack.GetValue());
            // With UseVideo on, remote video is subscribed automatically.
            Assert.True(options.autoSubscribeVideo.GetValue());
            Assert.Equal(250, Joined<int>(name, "IndicationInterval"));
            Assert.True(Joined<bool>(name, "IndicationVad"));
        }

        [Fact]
        public void JoinTokenIsSignedForTheChannelAndLocalUid()
        {
            JoinChannel("token-room");

            // The token is base64. After its first 32 bytes, the rest is UTF-8 text whose first
            // three lines must be the app id, the channel and the local uid.
            var content = Convert.FromBase64String(Joined<string>("token-room", "Token"));
            var lines = Encoding.UTF8.GetString(content, 32, content.Length - 32).Split('\n');

            Assert.Equal(new[] { "app-id", "token-room", LocalUid.ToString() }, lines.Take(3));
        }

        [Fact]
        public void LeaveDisconnectsAndDropsTheChannelVideos()
        {
            var channel = JoinChannel("leave-room");
            // Makes remote uid 42 start decoding video in the channel, which creates a
            // VideoReceiver object.
            Handler.OnRemoteVideoStateChanged(Connection("leave-room"), 42, REMOTE_VIDEO_STATE.REMOTE_VIDEO_STATE_DECODING, default, 0);
            Assert.NotNull(GameObject.Find("VideoReceiver"));

            channel.Leave();
            // One frame lets the destroyed receiver leave the scene before Find runs.
            EngineLoop.Frame();

            Assert.Equal(CONNECTION_STATE_TYPE.CONNECTION_STATE_DISCONNECTED, Engine.GetConnectionStateEx(Connection("leave-room")));
            Assert.Equal(new uint[] { 42 }, _videosGone);
            Assert.Null(GameObject.Find("VideoReceiver"));
        }

        [Theory]
        [InlineData(VideoMode.High, true, 1280, SIMULCAST_STREAM_MODE.ENABLE_SIMULCAST_STREAM)]
        [InlineData(VideoMode.Low, false, 320, SIMULCAST_STREAM_MODE.AUTO_SIMULCAST_STREAM)]
        public void PublishedVideoUsesTheChosenEncoderAndStreamMode(VideoMode mode, bool localDual, int width, SIMULCAST_STREAM_MODE streamMode)
        {
            var name = "video-" + mode;
            // Dual stream is turned on for the channel. Each case then sets the local flag itself.
            var channel = JoinChannel(name, c => c.Options.UseDualStream = true);

            channel.LocalOptions.PublishVideo = true;
            channel.LocalOptions.VideoMode = mode;
            channel.LocalOptions.UseDualStream = localDual;
            // Applying local options again after the join updates the joined record in place.
            channel.ApplyLocalOptions();

            Assert.True(Joined<ChannelMediaOptions>(name, "Options").publishCameraTrack.GetValue());
            Assert.Equal(width, Joined<VideoEncoderConfiguration>(name, "Encoder").dimensions.width);
            Assert.Equal(streamMode, Joined<SIMULCAST_STREAM_MODE>(name, "SimulcastMode"));
            Assert.Equal(320, Joined<SimulcastStreamConfig>(name, "Simulcast").dimensions.width);
        }

        [Theory]
        [InlineData(0u, 1u, 20u, true)]
        [InlineData(LocalUid, 1u, 19u, false)]
        [InlineData(0u, 0u, 90u, false)]
        public void LocalVolumeIndicationTellsWhetherTheUserSpeaks(uint uid, uint vad, uint volume, bool speaking)
        {
            JoinChannel("local-voice");

            Handler.OnAudioVolumeIndication(Connection("local-voice"), new[] { new AudioVolumeInfo { uid = uid, vad = vad, volume = volume } }, 1, 0);

            Assert.Equal(new[] { speaking }, _localSpeaking);
            // An indication with only a local entry raises no remote speakers event.
            Assert.Empty(_remoteSpeakers);
        }

        [Fact]
        public void RemoteVolumeIndicationListsLoudRemoteSpeakers()
        {
            JoinChannel("remote-voice");
            var speakers = new[]
            {
                new AudioVolumeInfo { uid = 0, vad = 1, volume = 50 },
                new AudioVolumeInfo { uid = 11, vad = 0, volume = 20 },
                new AudioVolumeInfo { uid = 12, vad = 1, volume = 5 }
            };

            // Uid 0 is local, so it raises the local event as speaking. The remote list takes uid
            // 11 even though its vad is 0, since its volume is 20. Uid 12 is left out at volume 5
            // despite vad 1.
            Handler.OnAudioVolumeIndication(Connection("remote-voice"), speakers, 3, 0);

            Assert.Equal(new[] { true }, _localSpeaking);
            var (channel, uids) = Assert.Single(_remoteSpeakers);
            Assert.Equal("remote-voice", channel);
            Assert.Equal(new uint[] { 11 }, uids);
        }

        [Fact]
        public void ScreenShareUidsAreNotRemoteUsers()
        {
            // Maps user 5 to its screen-share uid; GetUserId maps back to 5.
            var screenUid = AgoraWrapper.GetUid(5, isScreenShare: true);

            Handler.OnUserJoined(Connection("users"), 5, 0);
            Handler.OnUserJoined(Connection("users"), screenUid, 0);

            // Only the user's own uid is reported as a remote join; the screen-share uid is not.
            Assert.Equal(new uint[] { 5 }, _joinedUsers);
            Assert.Equal(5, AgoraWrapper.GetUserId(screenUid));
            // The local user's own screen-share uid does not count as remote.
            Assert.False(AgoraWrapper.IsRemoteUid(AgoraWrapper.GetUid((int)LocalUid, isScreenShare: true)));
            Assert.True(AgoraWrapper.IsRemoteUid(5));
        }
    }
}
