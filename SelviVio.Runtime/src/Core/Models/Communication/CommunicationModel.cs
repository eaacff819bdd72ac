/*
 * Central static state for voice, video and broadcast communication. It creates and indexes
 * channels per data type, tracks which kind and mode pairs have active channels, and derives the
 * current call or zone state from them. It also keeps per-channel muting and spatial data, remote
 * users and active speakers per kind and mode, and broadcast, pause and transmit flags. Most
 * mutators compare with the stored value first and raise their event only on a real change. After
 * a channel's active state changes, callers run UpdateChannelsState so the active lists and
 * CallZoneState are recomputed.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Communication.Data;
using SelviVio.Runtime.Core.Models.Communication.Enumerations;
using SelviVio.Runtime.Core.Models.Communication.VO;
using SelviVio.Runtime.Core.Models.Shared;
using SelviVio.Runtime.Core.Models.Users;
using PrinoNo.AgoraLib.Runtime.Model.VO;
using PrinoNo.CoreLib.Runtime.Data;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Core.Models.Communication
{
    public static partial class CommunicationModel
    {
        #region Fields - Container

        /// <summary>
        /// Last known flag per kind and mode for having at least one active channel;
        /// UpdateChannelsState compares against it to decide whether CallZoneState must be
        /// recomputed.
        /// </summary>
        private static readonly Dictionary<CommunicationKind, CommunicationMode, bool> HasActiveDictionary = new();
        /// <summary>
        /// Reused scratch list holding the previous merged speaker list while
        /// UpdateOtherActiveSpeakers rebuilds it, so the diff needs no new list each time.
        /// </summary>
        private static readonly List<int> BufferToCompare = new();
        /// <summary>
        /// Muting and spatial entries are keyed by channel name and user id, which lets ResetUsers
        /// drop every entry of one channel in a single call.
        /// </summary>
        private static readonly Dictionary<string, int, MutingInfo> DictionaryMuting = new();
        private static readonly Dictionary<string, int, SpatialInfo> DictionarySpatial = new();
        private static readonly Dictionary<CommunicationKind, CommunicationMode, List<int>> DictionaryOtherActiveSpeakers = new();
        private static readonly Dictionary<CommunicationKind, CommunicationMode, List<int>> DictionaryOtherUsers = new();
        /// <summary>
        /// Merged remote speakers across all kind and mode lists, rebuilt by
        /// UpdateOtherActiveSpeakers and read by IsActiveSpeaker.
        /// </summary>
        private static readonly List<int> OtherActiveSpeakers = new();

        private static readonly Dictionary<CommunicationKind, UserVideoKind, List<UserVideo>> UserVideosByKind = new();
        private static readonly Dictionary<int, List<UserVideo>> UserVideosByUserId = new();

        #endregion

        #region Properties - Broadcast

        public static bool BroadcastBasic { get; private set; } = false;
        public static bool BroadcastScreen { get; private set; } = false;
        public static ScreenShareVariant BroadcastScreenVariant { get; private set; } = default;

        #endregion

        #region Properties - Route

        public static CallZoneState CallZoneState { get; private set; } = new(CallZoneMode.None);
        public static CommunicationPauseMode PauseMode { get; private set; } = CommunicationPauseMode.None;

        #endregion

        #region Properties - Tools

        public static bool TransmitAudio { get; private set; } = true;
        public static bool TransmitVideo { get; private set; } = false;

        #endregion

        #region Static API - Broadcast

        public static void ChangeBroadcastBasic(bool enabled)
        {
            if (BroadcastBasic != enabled)
            {
                BroadcastBasic = enabled;
                OnBroadcastBasicChanged.SafeInvoke();
            }
        }

        /// <summary>
        /// The variant is stored only when the enabled flag flips; a call with the same flag and
        /// another variant changes nothing, and disabling through StopBroadcastScreen resets the
        /// variant to default.
        /// </summary>
        public static void ChangeBroadcastScreen(bool enabled, ScreenShareVariant variant = default)
        {
            if (BroadcastScreen != enabled)
            {
                BroadcastScreen = enabled;
                BroadcastScreenVariant = variant;
                OnBroadcastScreenChanged.SafeInvoke();
            }
        }

        public static void DispatchStartBroadcastControl() => OnStartBroadcastControl.SafeInvoke();
        public static void DispatchStopBroadcastControl() => OnStopBroadcastControl.SafeInvoke();
        public static void DispatchWantBroadcastScreen() => OnWantBroadcastScreen.SafeInvoke();

        public static void StartBroadcast() => ChangeBroadcastBasic(true);
        /// <summary>
        /// Screen sharing is stopped first, so OnBroadcastScreenChanged fires before
        /// OnBroadcastBasicChanged.
        /// </summary>
        public static void StopBroadcast()
        {
            StopBroadcastScreen();
            ChangeBroadcastBasic(false);
        }

        public static void StopBroadcastScreen() => ChangeBroadcastScreen(false);

        #endregion

        #region Static API - Route

        /// <summary>
        /// Pauses call and zone communication for 3000 ms and then clears the pause. As async void
        /// it cannot be awaited or cancelled, and the closing ExitPauseMode sets None even if
        /// another pause mode was entered during the wait.
        /// </summary>
        public static async void RefreshCallAndZone()
        {
            const int DelayMsRefresh = 3000;
            EnterPauseMode(CommunicationPauseMode.CallAndZone);
            // ignoreTimeScale is false, so the wait follows Unity's time scale and lasts longer in
            // real time when time is slowed.
            await UniTask.Delay(DelayMsRefresh, false, PlayerLoopTiming.Update, CancellationToken.None);
            ExitPauseMode();
        }

        public static void EnterPauseMode(CommunicationPauseMode mode)
        {
            PauseMode = mode;
            OnEnterPauseMode.SafeInvoke();
        }
        public static void ExitPauseMode()
        {
            PauseMode = CommunicationPauseMode.None;
            OnExitPauseMode.SafeInvoke();
        }

        /// <summary>
        /// Broadcast channels may publish only while the basic broadcast is on; every other kind is
        /// allowed.
        /// </summary>
        public static bool CanPublish<T>(T channel) where T : BaseChannelData, new()
        {
            if (channel.Kind == CommunicationKind.Broadcast)
            {
                return BroadcastBasic;
            }
            return true;
        }

        /// <summary>
        /// Returns the readonly list field itself, which later updates refill, so a caller holding
        /// it sees those updates without calling again.
        /// </summary>
        public static IReadOnlyList<T> GetActiveChannels<T>() where T : BaseChannelData, new()
        {
            return ChannelsContainer<T>.ActiveByPriority;
        }

        public static IReadOnlyList<T> GetActiveChannels<T>(CommunicationKind kind, CommunicationMode mode) where T : BaseChannelData, new()
        {
            return CollectionsUtil.GetOrAddNew(kind, mode, ChannelsContainer<T>.ActiveByKindMode);
        }

        public static T GetBroadcastChannel<T>(int id, CommunicationMode mode) where T : BaseChannelData, new()
        {
            return GetChannel(id, ChannelsContainer<T>.ByBroadcast, CommunicationKind.Broadcast, mode);
        }

        /// <summary>
        /// Keying by creator id and creation ticks gives two calls from the same creator separate
        /// entries and separate names; a missing channel is created and registered on demand.
        /// </summary>
        public static T GetCallChannel<T>(int idCreator, long creationTicks, CommunicationMode mode) where T : BaseChannelData, new()
        {
            var channelById = ChannelsContainer<T>.ByCall;
            if (channelById.TryGetValue(idCreator, creationTicks, out T channel) == false)
            {
                channel = CreateChannel<T>(CommunicationKind.Call, mode, idCreator, creationTicks);
                channelById.Set(idCreator, creationTicks, channel);
            }
            return channel;
        }

        public static T GetZoneChannel<T>(int id, CommunicationMode mode) where T : BaseChannelData, new()
        {
            return GetChannel(id, ChannelsContainer<T>.ByZone, CommunicationKind.Zone, mode);
        }

        /// <summary>
        /// The priority list is rebuilt from every channel of T, but only this kind and mode split
        /// is refreshed. The event fires only when this pair flips between having and lacking an
        /// active channel.
        /// </summary>
        public static void UpdateChannelsState<T>(CommunicationKind kind, CommunicationMode mode) where T : BaseChannelData, new()
        {
            UpdateActiveChannels<T>(kind, mode);

            var oldState = HasActiveChannel(kind, mode);
            var hasActiveChannel = GetActiveChannels<T>(kind, mode).Count > 0;

            if (oldState != hasActiveChannel)
            {
                HasActiveDictionary.Set(kind, mode, hasActiveChannel);
                // CallZoneState is only recomputed here, so it stays unchanged while a pair merely
                // swaps one active channel for another.
                CallZoneState = DetermineCallZoneState();
                OnChannelsState.SafeInvoke();
            }
        }

        public static bool TryGetChannel<T>(string channelName, out T channel) where T : BaseChannelData, new()
        {
            return ChannelsContainer<T>.ByName.TryGetValue(channelName, out channel);
        }

        #endregion

        #region Static API - Tools

        public static void ChangeTransmitAudio(bool enabled)
        {
            if (TransmitAudio != enabled)
            {
                TransmitAudio = enabled;
                OnTransmitAudioChanged.SafeInvoke();
            }
        }

        public static void ChangeTransmitVideo(bool enabled)
        {
            if (TransmitVideo != enabled)
            {
                TransmitVideo = enabled;
                OnTransmitVideoChanged.SafeInvoke();
            }
        }

        /// <summary>
        /// The user is recorded on the channel and in the shared kind and mode list;
        /// OnOtherUserAdded fires only when EnsureAdded on the shared list returns true.
        /// </summary>
        public static void EnsureOtherUserAdded(BaseChannelData channel, int userId)
        {
            var otherUsersInKindMode = GetOtherUsersBy(channel.Kind, channel.Mode);
            channel.OtherUsers.EnsureAdded(userId);
            if (otherUsersInKindMode.EnsureAdded(userId))
            {
                OnOtherUserAdded.SafeInvoke(channel.Kind, userId);
            }
        }

        /// <summary>
        /// The user leaves the shared kind and mode list even if another channel of that pair still
        /// lists them, and the event follows List.Remove returning true.
        /// </summary>
        public static void EnsureOtherUserRemoved(BaseChannelData channel, int userId)
        {
            channel.OtherUsers.Remove(userId);
            if (GetOtherUsersBy(channel.Kind, channel.Mode).Remove(userId))
            {
                OnOtherUserRemoved.SafeInvoke(channel.Kind, userId);
            }
        }

        public static MutingInfo GetMuting(string channelName, int userId)
        {
            return CollectionsUtil.GetOrDefault(channelName, userId, DictionaryMuting);
        }

        public static IReadOnlyList<int> GetOtherUsers(CommunicationKind kind, CommunicationMode mode)
        {
            return GetOtherUsersBy(kind, mode);
        }

        /// <summary>
        /// A missing entry reads as SpatialInfo.Default, so UpdateSpatial with Default for an
        /// unknown pair neither stores nor raises anything.
        /// </summary>
        public static SpatialInfo GetSpatial(string channelName, int userId)
        {
            return DictionarySpatial.TryGetValue(channelName, userId, out SpatialInfo spatial)
                ? spatial : SpatialInfo.Default;
        }

        /// <summary>
        /// The local user is answered from the flag set by UpdateActiveSpeaker, never from the
        /// remote lists; any other id is looked up in the merged remote list.
        /// </summary>
        public static bool IsActiveSpeaker(int userId)
        {
            return UsersModel.CurrentUserId != userId
                ? OtherActiveSpeakers.Contains(userId) : _isLocalActiveSpeaker;
        }

        public static void UpdateActiveSpeaker(bool isLocalActiveSpeaker)
        {
            if (isLocalActiveSpeaker != _isLocalActiveSpeaker)
            {
                _isLocalActiveSpeaker = isLocalActiveSpeaker;
                DispatchActiveSpeakerState(UsersModel.CurrentUserId);
            }
        }
        /// <summary>
        /// Replaces the remote speakers of one kind and mode, then rebuilds the merged list so only
        /// users whose speaking state changed get events.
        /// </summary>
        public static void UpdateActiveSpeakers(CommunicationKind kind, CommunicationMode mode, IEnumerable<int> idsRemote)
        {
            GetOtherActiveSpeakersBy(kind, mode).ReplaceWith(idsRemote);
            UpdateOtherActiveSpeakers();
        }

        public static void UpdateMuting(string channelName, int userId, MutingInfo muting)
        {
            // Compared before storing, so repeating the same muting info raises no event.
            if (GetMuting(channelName, userId) != muting)
            {
                DictionaryMuting.Set(channelName, userId, muting);
                OnMutingUpdated.SafeInvoke(channelName, userId, muting);
            }
        }

        public static void UpdateSpatial(string channelName, int userId, SpatialInfo spatial)
        {
            if (GetSpatial(channelName, userId) != spatial)
            {
                DictionarySpatial.Set(channelName, userId, spatial);
                OnSpatialUpdated.SafeInvoke(channelName, userId, spatial);
            }
        }

        /// <summary>
        /// Clears what is known about a channel's remote users, then rebuilds the merged speaker
        /// list so users who were speaking get a state event. OnOtherUserRemoved is not raised
        /// here. The kind and mode lists are shared, so other channels of the same pair lose their
        /// entries too.
        /// </summary>
        public static void ResetUsers(BaseChannelData channel)
        {
            channel.OtherUsers.Clear();
            DictionaryMuting.Clear(channel.ChannelName);
            DictionarySpatial.Clear(channel.ChannelName);
            GetOtherActiveSpeakersBy(channel.Kind, channel.Mode).Clear();
            GetOtherUsersBy(channel.Kind, channel.Mode).Clear();
            UpdateOtherActiveSpeakers();
        }

        #endregion

        #region Static API - Events

        /// <summary>
        /// Each event starts with an empty handler, and outside code cannot remove that handler, so
        /// the delegate never becomes null.
        /// </summary>
        public static event Action OnBroadcastBasicChanged = () => {};
        public static event Action OnBroadcastScreenChanged = () => {};
        public static event Action OnStartBroadcastControl = () => {};
        public static event Action OnStopBroadcastControl = () => {};
        public static event Action OnWantBroadcastScreen = () => {};

        public static event Action OnChannelsState = () => {};

        public static event Action OnEnterPauseMode = () => {};
        public static event Action OnExitPauseMode = () => {};

        public static event Action OnTransmitAudioChanged = () => {};
        public static event Action OnTransmitVideoChanged = () => {};

        public static event Action<int> OnActiveSpeakerState = _ => {};
        public static event Action<string, int, MutingInfo> OnMutingUpdated = (_, _, _) => {};
        public static event Action<CommunicationKind, int> OnOtherUserAdded = (_, _) => {};
        public static event Action<CommunicationKind, int> OnOtherUserRemoved = (_, _) => {};
        public static event Action<string, int, SpatialInfo> OnSpatialUpdated = (_, _, _) => {};
        public static event Action OnUserVideosChanged = () => {};

        #endregion

        #region Helpers - Channel

        private static T GetChannel<T>
        (
            int id,
            IDictionary<int, T> channelById,
            CommunicationKind kind,
            CommunicationMode mode
        )
            where T : BaseChannelData, new()
        {
            // Channels are created on first lookup; a later call with the same id and a different
            // mode returns the existing channel unchanged.
            if (channelById.TryGetValue(id, out var channel) == false)
            {
                channel = CreateChannel<T>(kind, mode, id);
                channelById[id] = channel;
            }
            return channel;
        }
        private static T CreateChannel<T>
        (
            CommunicationKind kind,
            CommunicationMode mode,
            int id,
            long optional = 0
        )
            where T : BaseChannelData, new()
        {
            var priority = GetPriority(kind, mode);
            var channelName = GetChannelName(kind, id, optional);
            // Kind, mode and priority are set before Init receives the name, and only then is the
            // channel registered by name, replacing any T already stored under that name.
            var result = new T()
            {
                Kind = kind,
                Mode = mode,
                Priority = priority,
            };
            result.Init(channelName);
            ChannelsContainer<T>.ByName[channelName] = result;
            return result;
        }

        /// <summary>
        /// Name parts are joined with underscores, for example a zone with id 7 gives
        /// "selviVio_&lt;version&gt;_&lt;event&gt;_&lt;kind byte&gt;_7_0"; changing the format keeps
        /// peers on other builds out of the channel.
        /// </summary>
        private static string GetChannelName(CommunicationKind kind, int id, long optional)
        {
            // optional is 0 for broadcast and zone channels and the creation ticks for calls,
            // which keeps each call's name distinct.
            return string.Join
            (
                "_",
                "selviVio",
                Values.AppVersion,
                SharedModel.EventId,
                (byte)kind,
                id,
                optional
            );
        }

        private static int GetPriority(CommunicationKind kind, CommunicationMode mode)
        {
            // Lower values sort first: Broadcast gives 0, Zone 10, any other kind 20, plus 1 for
            // non-video modes. For example, a zone voice channel gets 10 + 1 = 11, after zone
            // video at 10 but before any call channel.
            var result = (kind == CommunicationKind.Broadcast ? 0
                : kind == CommunicationKind.Zone ? 10 : 20)
                + (mode == CommunicationMode.Video ? 0 : 1);
            return result;
        }

        #endregion

        #region Helpers - CommunicationModel

        private static void UpdateActiveChannels<T>(CommunicationKind kind, CommunicationMode mode) where T : BaseChannelData, new()
        {
            UpdateActiveByPriorityChannels<T>();
            UpdateActiveByKindModeChannels<T>(kind, mode);
        }

        private static void UpdateActiveByPriorityChannels<T>() where T : BaseChannelData, new()
        {
            // Rebuilds from every registered channel of T, keeping the active ones in ascending
            // priority; OrderBy is stable, so equal priorities keep their relative order from
            // ByName.Values.
            var activeByPriority = ChannelsContainer<T>.ByName.Values
                .Where(ChannelsContainer<T>.FuncIsActive).OrderBy(ChannelsContainer<T>.FuncPriority);
            ChannelsContainer<T>.ActiveByPriority.ReplaceWith(activeByPriority);
        }

        private static void UpdateActiveByKindModeChannels<T>(CommunicationKind kind, CommunicationMode mode) where T : BaseChannelData, new()
        {
            var funcByKindMode = ChannelsContainer<T>.GetFunc(kind, mode);
            var activeKindModes = ChannelsContainer<T>.ActiveByKindMode;
            var activeByKindMode = CollectionsUtil.GetOrAddNew(kind, mode, activeKindModes);
            // Filters the freshly rebuilt priority list, so the split keeps priority order and
            // must run after UpdateActiveByPriorityChannels.
            var activeBySame = ChannelsContainer<T>.ActiveByPriority.Where(funcByKindMode);
            activeByKindMode.ReplaceWith(activeBySame);
        }

        private static CallZoneState DetermineCallZoneState()
        {
            return new CallZoneState(DetermineCallZoneMode());
        }
        /// <summary>
        /// The checks are ordered by precedence: any active zone outranks any call, and video
        /// outranks voice within each. So a video call alongside a voice zone reports VoiceZone.
        /// </summary>
        private static CallZoneMode DetermineCallZoneMode()
        {
            if (HasActiveChannel(CommunicationKind.Zone, CommunicationMode.Video))
            {
                return CallZoneMode.VideoZone;
            }

            if (HasActiveChannel(CommunicationKind.Zone, CommunicationMode.Voice))
            {
                return CallZoneMode.VoiceZone;
            }

            if (HasActiveChannel(CommunicationKind.Call, CommunicationMode.Video))
            {
                return CallZoneMode.VideoCall;
            }

            if (HasActiveChannel(CommunicationKind.Call, CommunicationMode.Voice))
            {
                return CallZoneMode.VoiceCall;
            }

            return CallZoneMode.None;
        }

        private static bool HasActiveChannel(CommunicationKind kind, CommunicationMode mode)
        {
            return CollectionsUtil.GetOrAddNew(kind, mode, HasActiveDictionary);
        }

        #endregion

        #region Helpers - Extension

        private static List<int> GetOtherActiveSpeakersBy(CommunicationKind kind, CommunicationMode mode) => CollectionsUtil.GetOrAddNew(kind, mode, DictionaryOtherActiveSpeakers);
        private static List<int> GetOtherUsersBy(CommunicationKind kind, CommunicationMode mode) => CollectionsUtil.GetOrAddNew(kind, mode, DictionaryOtherUsers);

        /// <summary>
        /// Snapshots the old merged list, rebuilds it, then dispatches for ids only in the new
        /// list, which started speaking, and ids only in the old one, which stopped. Example: old
        /// [3, 5] and new [5, 8] give an event for 8, then for 3, none for 5.
        /// </summary>
        private static void UpdateOtherActiveSpeakers()
        {
            BufferToCompare.ReplaceWith(OtherActiveSpeakers);
            OtherActiveSpeakers.Clear();
            AddToOtherActiveSpeakers();
            DispatchActiveSpeakerStates(OtherActiveSpeakers, BufferToCompare);
            DispatchActiveSpeakerStates(BufferToCompare, OtherActiveSpeakers);
        }

        private static void AddToOtherActiveSpeakers()
        {
            // Walks the enums by numeric value, so every kind from Broadcast to Zone and every
            // mode from Video to Voice is included; this depends on the declared order of those
            // enum values.
            for (var kind = CommunicationKind.Broadcast; kind <= CommunicationKind.Zone; kind++)
            {
                for (var mode = CommunicationMode.Video; mode <= CommunicationMode.Voice; mode++)
                {
                    AddToOtherActiveSpeakers(kind, mode);
                }
            }
        }
        private static void AddToOtherActiveSpeakers(CommunicationKind kind, CommunicationMode mode)
        {
            var otherActiveSpeakersInKindMode = GetOtherActiveSpeakersBy(kind, mode);
            OtherActiveSpeakers.AddRange(otherActiveSpeakersInKindMode);
        }

        private static void DispatchActiveSpeakerStates(List<int> ids, ICollection<int> idsToCompare)
        {
            foreach (var userId in ids)
            {
                if (idsToCompare.Contains(userId) == false)
                {
                    DispatchActiveSpeakerState(userId);
                }
            }
        }

        private static void DispatchActiveSpeakerState(int userId) => OnActiveSpeakerState.SafeInvoke(userId);

        private static List<UserVideo> GetUserVideosBy(CommunicationKind kind, UserVideoKind videoKind) => CollectionsUtil.GetOrAddNew(kind, videoKind, UserVideosByKind);
        private static List<UserVideo> GetUserVideosBy(int userId) => CollectionsUtil.GetOrAddNew(userId, UserVideosByUserId);

        #endregion

        #region States

        /// <summary>
        /// Speaking flag for the local user, kept apart from the remote lists and changed only
        /// through UpdateActiveSpeaker, which dispatches for the current user id.
        /// </summary>
        private static bool _isLocalActiveSpeaker = false;

        #endregion
    }
}
