/*
 * Bridges the app's communication model to Photon Voice. The API methods mark broadcast, call or
 * zone channels active or inactive, and each change picks the first active channel as the single
 * target. The connection logic then moves the client one step at a time toward that target's room
 * (connect, join or create, or leave a wrong room), and runs again on every client state change.
 * The recorder is kept in line with publish rights, sanctions, the transmit toggle and the chosen
 * microphone. Remote speakers are mapped by user ID to receive muting and spatial settings, and a
 * per-frame update reports who is speaking at the channel's indication interval. Init must run
 * first, because most methods read the recorder, the platform values and Instance as set up there.
 */
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using SelviVio.Runtime.Core.Models.Communication;
using SelviVio.Runtime.Core.Models.Communication.Data;
using SelviVio.Runtime.Core.Models.Communication.Enumerations;
using SelviVio.Runtime.Core.Models.Communication.Interfaces;
using SelviVio.Runtime.Core.Models.Communication.VO;
using SelviVio.Runtime.Core.Models.Local;
using SelviVio.Runtime.Core.Models.Shared;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Enumerations;
using SelviVio.Runtime.Core.Models.Users.VO;
using SelviVio.Runtime.Core.Services.PhotonVoice.Model.Data;
using Photon.Pun;
using Photon.Realtime;
using Photon.Voice;
using Photon.Voice.Unity;
using UnityEngine;
using Debug = UnityEngine.Debug;
using PrinoNo.AssFramework.Runtime.App.Modules.PlayerLoop;
using PrinoNo.CoreLib.Runtime.Patterns;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.NativeLib.Runtime;
using PrinoNo.AssFramework.Runtime.Core.Services;
using PrinoNo.AssFramework.Runtime.App.Modules.PlayerLoop.Model.Interfaces;


namespace SelviVio.Runtime.Core.Services.PhotonVoice
{
    public class PhotonVoiceService :
        BaseMonoService<PhotonVoiceService>,
        IMatchmakingCallbacks,
        IInRoomCallbacks,
        IVoiceCommunication,
        IUpdateLooped
    {
        /// <summary>
        /// Per-platform switches passed to Init. They are stored statically and read again later
        /// when microphones are selected and voice detection is updated.
        /// </summary>
        public class PlatformSpecificValues
        {
            public bool ReliableMode { get; set; }
            public bool UseAec { get; set; }
            public bool UseAecHighPass { get; set; }
            public bool UseAgc { get; set; }
            public bool UseHighPass { get; set; }
            public bool UseNoiseSuppression { get; set; }
            public bool UsePhotonMicAsDefault { get; set; }
            public bool UsePhotonMics { get; set; }
            public bool UseVad { get; set; }
            public bool UseWebRtc { get; set; }
        }

        /// <summary>
        /// Seconds to wait after joining a room before voice detection settings are applied again.
        /// </summary>
        private const float DelayVoiceDetection = 2f;

        [SerializeField] private GameObject _gameObjectVoicePure;
        [SerializeField] private VoiceConnection _voiceConnection;
        [SerializeField] private WebRtcAudioDsp _webRtcAudio;

        /// <summary>
        /// Starts at -MaxValue so that the first EnsureConnect call always passes the throttle
        /// check.
        /// </summary>
        private static float _lastConnectTime = -float.MaxValue;
        /// <summary>
        /// Name of the last microphone applied, compared in EnsureMicrophone so that the same
        /// device is not selected twice.
        /// </summary>
        private static string _lastMicrophoneName = string.Empty;

        /// <summary>
        /// The one channel the client follows. Null means no channel is active, which leads to a
        /// disconnect.
        /// </summary>
        private static PhotonVoiceChannelData _targetChannel;
        private static PlatformSpecificValues _platformValues;

        /// <summary>
        /// Filled by SpeakerLinkedHandler and keyed by the user ID parsed from the Photon player.
        /// Entries are removed on remote voice removal, and the whole map is cleared when the
        /// target channel is left.
        /// </summary>
        private static readonly Dictionary<int, AudioSource> AudioSourceByUserId = new();
        /// <summary>
        /// Reused scratch list of speaking user IDs, so that no new list is allocated on each
        /// indication pass.
        /// </summary>
        private static readonly List<int> BufferIds = new();
        private static readonly Dictionary<int, Speaker> SpeakerByUserId = new();

        /// <summary>
        /// Range for the recorder's voice detection threshold, chosen by interpolating with the
        /// local noise reduction level.
        /// </summary>
        private const float VoiceDetectionThresholdMin = 0.1f;
        private const float VoiceDetectionThresholdMax = 0.3f;

        /// <summary>
        /// Next time at which speaking state may be recomputed. The value -MaxValue makes the first
        /// update run at once.
        /// </summary>
        private static float _timeToUpdateSpeakers = -float.MaxValue;
        private static Recorder _recorder;
        /// <summary>
        /// Cached so that ProcessActiveSpeakers can use it as the speaking threshold when the
        /// channel asks for VAD-based indication.
        /// </summary>
        private static float _voiceDetectionThreshold;

        #region Interface

        public static bool NeedToConnect => _targetChannel != null && !Client.IsConnected;

        /// <summary>
        /// Order matters. InitBasic stores the values that later steps read, the recorder must
        /// exist before voice detection is applied, and the connection is hooked before model
        /// handlers can start recorder changes.
        /// </summary>
        public static void Init(PlatformSpecificValues values)
        {
            InitBasic(values);
            InitWebRtc(Instance._webRtcAudio, values);
            InitRecorder(values);
            InitVoiceConnection(Instance._voiceConnection);
            InitHandlers();

            UpdateVoiceDetection();
            EnsureRecorderSettings();
        }

        /// <summary>
        /// The current user's ID becomes the Photon user ID, which other clients parse back to an
        /// int in the room callbacks. Settings come from PUN's server settings.
        /// </summary>
        public static void Connect()
        {
            Client.UserId = UsersModel.CurrentUserIdAsString;
            Connection.Settings = PhotonNetwork.PhotonServerSettings.AppSettings;
            Connection.ConnectUsingSettings();
        }

        /// <summary>
        /// The HasInstance check keeps this from touching Instance when no service instance exists.
        /// </summary>
        public static void Disconnect()
        {
            if (HasInstance)
                Client.Disconnect();
        }

        void IMatchmakingCallbacks.OnCreatedRoom() { }
        void IMatchmakingCallbacks.OnCreateRoomFailed(short returnCode, string message) { }

        /// <summary>
        /// Registers the players who were already in the room, since OnPlayerEnteredRoom only fires
        /// for later arrivals. It then applies recorder settings again and, after
        /// DelayVoiceDetection seconds, the voice detection values.
        /// </summary>
        void IMatchmakingCallbacks.OnJoinedRoom()
        {
            HandleExistingPlayers(Client.CurrentRoom.Players);
            EnsureRecorderSettings();
            CoroutinesUtil.CallAfter(DelayVoiceDetection, this, UpdateVoiceDetection);
        }

        void IMatchmakingCallbacks.OnJoinRoomFailed(short returnCode, string message) { }
        void IMatchmakingCallbacks.OnJoinRandomFailed(short returnCode, string message) { }
        void IMatchmakingCallbacks.OnLeftRoom() { }

        void IInRoomCallbacks.OnPlayerEnteredRoom(Player newPlayer) =>
            HandleExistingPlayer(newPlayer);

        /// <summary>
        /// Players whose UserId is not an integer are ignored.
        /// </summary>
        void IInRoomCallbacks.OnPlayerLeftRoom(Player otherPlayer)
        {
            if (_targetChannel != null && int.TryParse(otherPlayer.UserId, out var userId))
                CommunicationModel.EnsureOtherUserRemoved(_targetChannel, userId);
        }

        void IInRoomCallbacks.OnRoomPropertiesUpdate(Hashtable propertiesThatChanged) { }
        void IInRoomCallbacks.OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps) { }
        void IInRoomCallbacks.OnMasterClientSwitched(Player newMasterClient) { }
        void IMatchmakingCallbacks.OnFriendListUpdate(List<FriendInfo> friendList) { }

        private static void HandleExistingPlayers(Dictionary<int, Player> players)
        {
            foreach (var kvp in players)
                HandleExistingPlayer(kvp.Value);
        }

        /// <summary>
        /// Skips the local player and any non-numeric user ID, and adds nothing when there is no
        /// target channel.
        /// </summary>
        private static void HandleExistingPlayer(Player player)
        {
            if (_targetChannel != null && !player.IsLocal && int.TryParse(player.UserId, out var userId))
                CommunicationModel.EnsureOtherUserAdded(_targetChannel, userId);
        }

        void IUpdateLooped.ProcessUpdate() => ProcessActiveSpeakers();

        #endregion

        #region Sugar

        /// <summary>
        /// These shortcuts go through Instance, so they work only once the service instance exists.
        /// </summary>
        private static LoadBalancingTransport Client => Connection.Client;
        private static VoiceConnection Connection => Instance._voiceConnection;
        private static ClientState State => Client.State;

        #endregion

        #region Channels

        private static PhotonVoiceChannelData GetBroadcastChannel(int id, CommunicationMode mode) =>
            CommunicationModel.GetBroadcastChannel<PhotonVoiceChannelData>(id, mode);

        private static PhotonVoiceChannelData GetCallChannel(
            int idCreator,
            long creationTicks,
            CommunicationMode mode) =>
            CommunicationModel.GetCallChannel<PhotonVoiceChannelData>(idCreator, creationTicks, mode);

        private static PhotonVoiceChannelData GetZoneChannel(int id, CommunicationMode mode) =>
            CommunicationModel.GetZoneChannel<PhotonVoiceChannelData>(id, mode);

        /// <summary>
        /// Only sets the active flag. HandleJoinLeave then recomputes the target and moves the
        /// connection toward it.
        /// </summary>
        private static void JoinChannel(BaseChannelData channel)
        {
            channel.IsActive = true;
            HandleJoinLeave(channel.Kind, channel.Mode);
        }

        /// <summary>
        /// The model resets the channel's users before the target is recomputed.
        /// </summary>
        private static void LeaveChannel(BaseChannelData channel)
        {
            channel.IsActive = false;
            CommunicationModel.ResetUsers(channel);

            // Both maps are cleared whole, not per channel, so leaving the target channel drops the
            // links to every remote speaker.
            if (channel == _targetChannel)
            {
                AudioSourceByUserId.Clear();
                SpeakerByUserId.Clear();
            }
            HandleJoinLeave(channel.Kind, channel.Mode);
        }

        /// <summary>
        /// The sequence refreshes channel states in the model, picks the new target, steers the
        /// connection toward it, and then matches the recorder to the new target's publish rights.
        /// </summary>
        private static void HandleJoinLeave(CommunicationKind kind, CommunicationMode mode)
        {
            CommunicationModel.UpdateChannelsState<PhotonVoiceChannelData>(kind, mode);
            UpdateTargetChannel();
            EnsureTargetChannel();
            EnsureRecorderSettings();
        }

        /// <summary>
        /// When several channels are active, the first one returned wins. The others stay active
        /// but get no connection.
        /// </summary>
        private static void UpdateTargetChannel()
        {
            var channels = CommunicationModel.GetActiveChannels<PhotonVoiceChannelData>();
            _targetChannel = channels.FirstOrDefault();
        }

        #endregion

        #region Connection

        /// <summary>
        /// Moves one step per call. StateChangedHandler calls it again on each state change, so a
        /// disconnected client goes from connect to ConnectedToMasterServer and then to
        /// join-or-create. When the client is in a room with another name, it leaves, and its
        /// return to the master server then triggers the join of the right room.
        /// </summary>
        private static void EnsureTargetChannel()
        {
            if (_targetChannel == null)
            {
                EnsureDisconnect();
                return;
            }

            if (!Client.IsConnected)
            {
                EnsureConnect();
                return;
            }

            if (State == ClientState.ConnectedToMasterServer)
            {
                Client.OpJoinOrCreateRoom(_targetChannel.RoomParams);
                return;
            }

            // In any other state, such as connecting or joining, nothing is done, and the next
            // state change checks again.
            if (Client.InRoom && Client.CurrentRoom.Name != _targetChannel.RoomParams.RoomName)
                Client.OpLeaveRoom(false, false);
        }

        /// <summary>
        /// Throttled so that a new attempt is made only once KeepConnectionInterval seconds have
        /// passed since the last one. For example, with an interval of 5 and a last attempt at 10,
        /// calls at 12 are skipped and the call at 15 connects.
        /// </summary>
        private static void EnsureConnect()
        {
            if (Time.realtimeSinceStartup >= _lastConnectTime + SharedModel.EventSettings.KeepConnectionInterval)
            {
                _lastConnectTime = Time.realtimeSinceStartup;
                Connect();
            }
        }

        /// <summary>
        /// Skips the call when the client is already disconnecting or is in the PeerCreated state.
        /// </summary>
        private static void EnsureDisconnect()
        {
            if (State != ClientState.Disconnecting && State != ClientState.PeerCreated)
                Disconnect();
        }

        /// <summary>
        /// Both state values are ignored, because every transition simply runs the target check
        /// again.
        /// </summary>
        private static void StateChangedHandler(ClientState previousState, ClientState state) =>
            EnsureTargetChannel();

        #endregion

        #region Recording

        /// <summary>
        /// Moves the service object to the scene root and adds it to the player loop, which then
        /// calls ProcessUpdate.
        /// </summary>
        private static void InitBasic(PlatformSpecificValues values)
        {
            _platformValues = values;
            Instance.transform.SetParent(null);
            PlayerLoopModule.Add(Instance);
        }

        /// <summary>
        /// Copies the platform switches onto the WebRTC processor. UseWebRtc decides whether the
        /// processor runs at all.
        /// </summary>
        private static void InitWebRtc(WebRtcAudioDsp webRtc, PlatformSpecificValues values)
        {
            webRtc.AEC = values.UseAec;
            webRtc.AecHighPass = values.UseAecHighPass;
            webRtc.HighPass = values.UseHighPass;
            webRtc.NoiseSuppression = values.UseNoiseSuppression;
            webRtc.AGC = values.UseAgc;
            webRtc.VAD = values.UseVad;
            webRtc.enabled = values.UseWebRtc;
        }

        /// <summary>
        /// The recorder starts idle: it is not recording or transmitting, it does not record on
        /// join, and it sits in interest group 0xFF. EnsureRecorderSettings later moves it to group
        /// 0 when publishing is allowed.
        /// </summary>
        private static void InitRecorder(PlatformSpecificValues values)
        {
            _recorder = Instance._gameObjectVoicePure.GetComponent<Recorder>();
            _recorder.InterestGroup = 0xFF;
            _recorder.RecordingEnabled = false;
            _recorder.RecordWhenJoined = false;
            _recorder.ReliableMode = values.ReliableMode;
            _recorder.StopRecordingWhenPaused = false;
            _recorder.TransmitEnabled = false;
            _recorder.transform.SetParent(null);
            _recorder.gameObject.SetActive(true);
        }

        #endregion

        #region Voice Callbacks

        /// <summary>
        /// Registers the service for matchmaking and in-room callbacks, and subscribes to state
        /// changes, which drive EnsureTargetChannel, and to speaker linking.
        /// </summary>
        private static void InitVoiceConnection(VoiceConnection connection)
        {
            connection.enabled = true;
            connection.Client.AddCallbackTarget(Instance);
            connection.Client.StateChanged += StateChangedHandler;
            connection.SpeakerLinked += SpeakerLinkedHandler;
        }

        /// <summary>
        /// Model events run the recorder, muting, spatial, microphone and voice detection updates
        /// again whenever the related setting changes.
        /// </summary>
        private static void InitHandlers()
        {
            CommunicationModel.OnBroadcastBasicChanged += EnsureRecorderSettings;
            CommunicationModel.OnTransmitAudioChanged += EnsureRecorderSettings;
            CommunicationModel.OnMutingUpdated += MutingHandler;
            CommunicationModel.OnSpatialUpdated += SpatialUpdatedHandler;
            LocalModel.OnMicrophoneNameChanged += EnsureMicrophone;
            LocalModel.OnNoiseReductionChanged += UpdateVoiceDetection;
            UsersModel.OnSanctionsChanged += SanctionsChangedHandler;
        }

        /// <summary>
        /// Recorder-side voice detection is turned on only when the platform does not use WebRTC
        /// VAD. The threshold is recomputed and cached on each call.
        /// </summary>
        private static void UpdateVoiceDetection()
        {
            _voiceDetectionThreshold = GetVoiceDetectionThreshold();
            _recorder.VoiceDetection = !_platformValues.UseVad;
            _recorder.VoiceDetectionThreshold = _voiceDetectionThreshold;
        }

        /// <summary>
        /// For example, NoiseReduction 0 gives 0.1, 0.5 gives 0.2 and 1 gives 0.3. Mathf.Lerp
        /// clamps inputs outside 0 to 1 to the ends.
        /// </summary>
        private static float GetVoiceDetectionThreshold()
        {
            var normalizedNoiseReduction = LocalModel.NoiseReduction;
            var threshold = Mathf.Lerp(
                VoiceDetectionThresholdMin,
                VoiceDetectionThresholdMax,
                normalizedNoiseReduction);

            return threshold;
        }

        /// <summary>
        /// There are three branches. If audio should go out but recording is off, microphone
        /// permission is requested and EnsureRecorderEnabled runs when it is granted. If publishing
        /// is not allowed (no target, the model denies it, or voice sanctions apply), the recorder
        /// is shut down. Otherwise the recorder is configured in place.
        /// </summary>
        private static void EnsureRecorderSettings()
        {
            var canPublish = _targetChannel != null &&
                             CommunicationModel.CanPublish(_targetChannel);

            var noPublishSanctions =
                UsersModel.IsCurrentUnderSanctions(SanctionKinds.VideoAndVoice);

            var shouldPublish = canPublish && !noPublishSanctions;

            if (CommunicationModel.TransmitAudio && shouldPublish && !_recorder.RecordingEnabled)
                NativeWrapper.RequestMicrophone(EnsureRecorderEnabled, null);
            else if (!shouldPublish)
                EnsureRecorderDisabled();
            else
            {
                // Group 0 is Photon's default interest group, and EnsureRecorderDisabled puts back
                // the idle value 0xFF.
                _recorder.InterestGroup = 0;
                // When TransmitAudio is off in this branch, recording can keep running while
                // nothing is sent.
                _recorder.TransmitEnabled = CommunicationModel.TransmitAudio;
                EnsureMicrophone(LocalModel.MicrophoneName);
                UpdateVoiceDetection();
            }
        }

        /// <summary>
        /// Permission callback. The check stops repeated grants from running this twice, and the
        /// following EnsureRecorderSettings call now reaches the configure branch because
        /// RecordingEnabled is true.
        /// </summary>
        private static void EnsureRecorderEnabled()
        {
            if (!_recorder.RecordingEnabled)
            {
                _recorder.RecordingEnabled = true;
                EnsureRecorderSettings();
            }
        }

        /// <summary>
        /// Puts back the idle settings from InitRecorder, and does nothing if recording is already
        /// off.
        /// </summary>
        private static void EnsureRecorderDisabled()
        {
            if (_recorder.RecordingEnabled)
            {
                _recorder.InterestGroup = 0xFF;
                _recorder.RecordingEnabled = false;
                _recorder.TransmitEnabled = false;
            }
        }

        #endregion

        #region Microphones

        /// <summary>
        /// Selects a device only while recording and only when the name differs from the last one
        /// applied. A name that changes while recording is off is applied later through
        /// EnsureRecorderSettings.
        /// </summary>
        private static void EnsureMicrophone(string name)
        {
            if (_recorder.RecordingEnabled && name != _lastMicrophoneName)
            {
                SelectMicrophone(name);
                _lastMicrophoneName = name;
            }
        }

        /// <summary>
        /// Photon-native microphones are tried first when both platform switches allow them.
        /// Otherwise, or when no device matches, Unity's microphone list is searched.
        /// </summary>
        private static void SelectMicrophone(string name)
        {
            if (!TrySelectMicrophonePhoton(name))
                TrySelectMicrophone(name, Recorder.MicType.Unity, new AudioInEnumerator(Client));
        }

        private static bool TrySelectMicrophonePhoton(string name) =>
            _platformValues.UsePhotonMics &&
            _platformValues.UsePhotonMicAsDefault &&
            TrySelectMicrophone(name, Recorder.MicType.Photon, Platform.CreateAudioInEnumerator(Client));

        /// <summary>
        /// Matches by substring, so the first device whose name contains the given text wins. If
        /// the enumerator is unsupported or no device matches, the recorder keeps its current
        /// device and the method returns false.
        /// </summary>
        private static bool TrySelectMicrophone(string name, Recorder.MicType micType, IDeviceEnumerator enumerator)
        {
            if (enumerator.IsSupported)
            {
                foreach (var mic in enumerator)
                {
                    if (mic.Name.Contains(name))
                    {
                        _recorder.MicrophoneType = micType;
                        _recorder.MicrophoneDevice = mic;
                        // ReliableMode is set again before RestartRecording so that the restarted
                        // stream uses the platform value.
                        _recorder.ReliableMode = _platformValues.ReliableMode;
                        _recorder.RestartRecording();

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Only sanctions on the current user affect local publishing.
        /// </summary>
        private static void SanctionsChangedHandler(int userId, SanctionsInfo _)
        {
            if (userId == UsersModel.CurrentUserId)
                EnsureRecorderSettings();
        }

        #endregion

        #region Voice Indication

        /// <summary>
        /// Runs every update but does work only once per IndicationInterval milliseconds. For
        /// example, an IndicationInterval of 250 gives 0.25 s, and an IndicationVolume of 51 gives
        /// 51/255 = 0.2. With IndicationVad, the cached voice detection threshold is used instead
        /// of the volume. The local user counts as speaking while transmitting with a recorder peak
        /// at or above the threshold, and remote users count while their Speaker is playing.
        /// </summary>
        private static void ProcessActiveSpeakers()
        {
            if (_targetChannel != null &&
                Time.realtimeSinceStartup >= _timeToUpdateSpeakers)
            {
                var options = _targetChannel.VoiceOptions;
                var indicationInterval = options.IndicationInterval / 1000f;
                var normalizedIndicationVolume = options.IndicationVolume * 1f / byte.MaxValue;

                var normalizedIndicationThreshold = options.IndicationVad
                    ? _voiceDetectionThreshold
                    : normalizedIndicationVolume;

                var peak = _recorder.LevelMeter.CurrentPeakAmp;
                var isSpeaking = CommunicationModel.TransmitAudio && peak >= normalizedIndicationThreshold;

                // Only users with a linked Speaker can be reported, so all others are treated as
                // silent.
                foreach (var userId in _targetChannel.OtherUsers)
                {
                    if (SpeakerByUserId.TryGetValue(userId, out var speaker) && speaker.IsPlaying)
                        BufferIds.Add(userId);
                }

                CommunicationModel.UpdateActiveSpeaker(isSpeaking);
                CommunicationModel.UpdateActiveSpeakers(_targetChannel.Kind, _targetChannel.Mode, BufferIds);
                // Cleared after each report, because the same list is filled again on the next
                // interval.
                BufferIds.Clear();

                _timeToUpdateSpeakers = Time.realtimeSinceStartup + indicationInterval;
            }
        }

        #endregion

        #region Muting & Spatial

        /// <summary>
        /// Without a target channel, the audio source is left unchanged.
        /// </summary>
        private static void EnsureMuting(AudioSource audioSource, int userId)
        {
            if (_targetChannel != null)
            {
                var muting = CommunicationModel.GetMuting(_targetChannel.ChannelName, userId);
                EnsureMuting(audioSource, muting);
            }
        }

        /// <summary>
        /// Only distance-based muting from the muting info is applied to the audio source.
        /// </summary>
        private static void EnsureMuting(AudioSource audioSource, MutingInfo muting) =>
            audioSource.mute = muting.MutedByDistance;

        private static void EnsureSpatial(AudioSource audioSource, int userId)
        {
            if (_targetChannel != null)
            {
                var spatial = CommunicationModel.GetSpatial(_targetChannel.ChannelName, userId);
                EnsureSpatial(audioSource, spatial);
            }
        }

        private static void EnsureSpatial(AudioSource audioSource, SpatialInfo spatial)
        {
            audioSource.panStereo = spatial.Pan;
            audioSource.volume = spatial.Volume;
        }

        /// <summary>
        /// The removal handler is attached before the user check, so it is attached even when no
        /// player can be resolved. The current muting and spatial values are then applied, so that
        /// a newly linked speaker starts in the model's state.
        /// </summary>
        private static void SpeakerLinkedHandler(Speaker speaker)
        {
            speaker.OnRemoteVoiceRemoveAction += RemoteVoiceRemoveHandler;

            if (TryGetUserId(speaker, out var userId))
            {
                var audioSource = speaker.GetComponent<AudioSource>();
                AudioSourceByUserId[userId] = audioSource;
                SpeakerByUserId[userId] = speaker;
                EnsureMuting(audioSource, userId);
                EnsureSpatial(audioSource, userId);
            }
        }

        private static void RemoteVoiceRemoveHandler(Speaker speaker)
        {
            if (TryGetUserId(speaker, out var userId))
            {
                AudioSourceByUserId.Remove(userId);
                SpeakerByUserId.Remove(userId);
            }
        }

        /// <summary>
        /// Goes from the speaker's remote player ID to the room player and then to a numeric user
        /// ID. It fails with userId 0 when the client is not in a room, the player is not found, or
        /// the UserId is not an integer.
        /// </summary>
        private static bool TryGetUserId(Speaker speaker, out int userId)
        {
            var player = Client.CurrentRoom?.GetPlayer(speaker.RemoteVoice.PlayerId);
            userId = 0;

            return player != null && int.TryParse(player.UserId, out userId);
        }

        /// <summary>
        /// The lookup uses only the user ID, so the channel name does not narrow which audio source
        /// is changed.
        /// </summary>
        private static void MutingHandler(string channelName, int userId, MutingInfo muting)
        {
            if (AudioSourceByUserId.TryGetValue(userId, out var speaker))
                EnsureMuting(speaker, muting);
        }

        private static void SpatialUpdatedHandler(string channelName, int userId, SpatialInfo spatial)
        {
            if (AudioSourceByUserId.TryGetValue(userId, out var speaker))
                EnsureSpatial(speaker, spatial);
        }

        #endregion

        #region API

        /// <summary>
        /// Prepare methods store voice options that ProcessActiveSpeakers reads later. Join returns
        /// the channel name and activates the channel, and Leave deactivates it. Calls and zones
        /// below follow the same pattern.
        /// </summary>
        void IVoiceCommunication.PrepareVoiceBroadcast(
            int id,
            VoiceOptionsData voice,
            BroadcastOptionsData broadcast)
        {
            var channel = GetBroadcastChannel(id, CommunicationMode.Voice);
            channel.VoiceOptions = voice;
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
        /// Call channels are found by the creator's ID together with the creation ticks.
        /// </summary>
        void IVoiceCommunication.PrepareVoiceCall(
            int idCreator,
            long creationTicks,
            VoiceOptionsData voice)
        {
            var channel = GetCallChannel(idCreator, creationTicks, CommunicationMode.Voice);
            channel.VoiceOptions = voice;
        }

        void IVoiceCommunication.JoinVoiceCall(int idCreator, long creationTicks, out string channelName)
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

        void IVoiceCommunication.PrepareVoiceZone(int id, VoiceOptionsData voice)
        {
            var channel = GetZoneChannel(id, CommunicationMode.Voice);
            channel.VoiceOptions = voice;
        }

        void IVoiceCommunication.JoinVoiceZone(int id, out string channelName)
        {
            var channel = GetZoneChannel(id, CommunicationMode.Voice);
            channelName = channel.ChannelName;
            JoinChannel(channel);
        }

        void IVoiceCommunication.LeaveVoiceZone(int id)
        {
            var channel = GetZoneChannel(id, CommunicationMode.Voice);
            LeaveChannel(channel);
        }

        #endregion
    }
}
