/*
 * Connects the app's data layer to Photon Chat through one static ChatClient. It works out which
 * channels must be subscribed from three sources: running activities, the current and observed
 * rooms, and the public visible channels. Incoming chat messages are deserialized, dispatched on
 * an event bus, and added to per-channel visible message lists. Subscriptions wait in a queue and
 * go out one per tick, at most every 0.1 s while the client can chat; unsubscriptions are sent at
 * once, and public sends to channels that cannot take them yet are buffered until the subscribe
 * confirmation arrives. Connect must run first; HandleConnected clears the tracked channel lists
 * and rebuilds the plan, while the MonoBehaviour instance only pumps the client, loads configured
 * channels in Awake and disconnects in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Communication.Interfaces;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Services.PhotonChat.Model.Configs;
using SelviVio.Runtime.Core.Services.PhotonChat.Model.Data;
using SelviVio.Runtime.Core.Services.PhotonChat.Model.Data.Messages;
using SelviVio.Runtime.Core.Services.PhotonChat.Model.Utils;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.Activity;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.Shared;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Volatile;
using SelviVio.Runtime.Libs.SerializationLib.Model.Interfaces;
using Photon.Chat;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using PrinoNo.AssFramework.Runtime.App.Modules.Config;
using PrinoNo.AssFramework.Runtime.Core.Services;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using Object = System.Object;

namespace SelviVio.Runtime.Core.Services.PhotonChat
{
    public class PhotonChatService : BaseMonoService<PhotonChatService>, IDataCommunication, IChatClientListener
    {
        #region STATIC FIELDS

        /// <summary>
        /// Entries registered by HandleActivityPrepareRunning; all three activity channel sets are
        /// recomputed from this list, and the same activity id may appear more than once because
        /// Add does not check.
        /// </summary>
        private static readonly List<ActivityDataIds> ActivityDataIdsCollection = new List<ActivityDataIds>();
        /// <summary>
        /// Non-hidden channel names whose subscription the server confirmed;
        /// SubscribeUnsubscribeVisible diffs this list against the channels currently needed.
        /// </summary>
        private static readonly List<string> AllPublicVisibleChannels = new List<string>();
        /// <summary>
        /// One-element list, so the current room goes through the id-list overload of
        /// SubscribeUnsubscribe; HandleRoomChanged overwrites slot 0.
        /// </summary>
        private static readonly List<int> CurrentRoomIdAsList = new List<int> { 0 };
        /// <summary>
        /// Receives every deserialized incoming message, plus each user-stored item carried inside
        /// a volatile message; DataEvents exposes it for handler registration.
        /// </summary>
        private static readonly PrinoNo.CoreLib.Runtime.Patterns.EventBus.EventBus<SerializedData> EventBus = new PrinoNo.CoreLib.Runtime.Patterns.EventBus.EventBus<SerializedData>();
        private static readonly ChannelCreationOptions Options = new ChannelCreationOptions { PublishSubscribers = false };
        /// <summary>
        /// Public sends queued per channel name while the client cannot chat in that channel;
        /// SendPlannedMessages flushes and empties the list when the subscription is confirmed.
        /// </summary>
        private static readonly Dictionary<string, List<Object>> PlannedToSendByChannelName = new Dictionary<string, List<Object>>();
        /// <summary>
        /// FIFO of channel names waiting to be subscribed; AddToSubscribePlan keeps it free of
        /// duplicates, and SubscribePlannedIfNeed takes one entry per tick.
        /// </summary>
        private static readonly List<string> PlannedToSubscribe = new List<string>();
        /// <summary>
        /// This list and the other hidden-kind lists below hold only server-confirmed
        /// subscriptions, filled by AddToHiddenCollections and emptied by unsubscribe or
        /// ClearChannels; they are the "current" side of every diff.
        /// </summary>
        private static readonly List<string> ServerActivityChannels = new List<string>();
        private static readonly List<string> SessionActivityChannels = new List<string>();
        /// <summary>
        /// Every visible channel, public or private, keyed by its chat channel name; incoming
        /// visible messages are routed through this map.
        /// </summary>
        private static readonly Dictionary<string, VisibleChannel> VisibleChannelByName = new Dictionary<string, VisibleChannel>();
        /// <summary>
        /// Only public channels enter this map, so HasVisibleChannel and the MetaVisibleChannel
        /// removal can never find a private channel.
        /// </summary>
        private static readonly Dictionary<string, VisibleChannel> VisibleChannelByShownNameId = new Dictionary<string, VisibleChannel>();
        /// <summary>
        /// Message history per visible channel, created lazily by GetOrInitMessages and capped in
        /// HandleAsVisible.
        /// </summary>
        private static readonly Dictionary<VisibleChannel, List<VisibleMessageData>> VisibleMessagesByChannel = new Dictionary<VisibleChannel, List<VisibleMessageData>>();
        private static readonly List<string> VolatileActivityChannels = new List<string>();
        private static readonly List<string> VolatileNearbyRoomsChannels = new List<string>();
        private static readonly List<string> VolatileRoomChannels = new List<string>();
        /// <summary>
        /// Room ids whose nearby-rooms channels are needed; the caller's list reference is stored,
        /// so changes the caller makes to it show up in the next diff.
        /// </summary>
        private static List<int> _currentRoomsToObserve = new List<int>();
        /// <summary>
        /// Starting at -float.MaxValue makes the first 0.1 s throttle check in ProcessSubscribing
        /// pass immediately.
        /// </summary>
        private static float _lastSubscribingTime = -float.MaxValue;
        /// <summary>
        /// Scratch buffer filled by AddUserStoredTo and cleared after each dispatch pass.
        /// </summary>
        private static readonly List<UserStoredData> UserStoredInVolatile = new List<UserStoredData>();

        #endregion


        #region ACTIVITY PUBLIC API

        /// <summary>
        /// If not connected, the entry only waits here; HandleConnected applies it through
        /// SubscribeUnsubscribeActivityRelated.
        /// </summary>
        public static void HandleActivityPrepareRunning(int activityId, List<int> serverDataIds, List<int> sessionDataIds)
        {
            ActivityDataIdsCollection.Add(new ActivityDataIds(activityId, serverDataIds, sessionDataIds));

            SubscribeUnsubscribeActivityRelatedIfConnected();
        }

        /// <summary>
        /// Removes every entry for the id; channels that no remaining entry still produces end up
        /// in the unsubscribe half of the diff.
        /// </summary>
        public static void HandleActivityFinish(int activityId)
        {
            ActivityDataIdsCollection.RemoveAll(a => a.ActivityId == activityId);

            SubscribeUnsubscribeActivityRelatedIfConnected();
        }

        #endregion


        #region SUBSCRIBE/UNSUBSCRIBE ACTIVITY

        /// <summary>
        /// Scratch lists shared by both SubscribeUnsubscribe overloads, so that diffing does not
        /// allocate new lists.
        /// </summary>
        private static readonly List<string> BufferNeed = new List<string>();
        private static readonly List<string> BufferSubscribe = new List<string>();
        private static readonly List<string> BufferUnsubscribe = new List<string>();

        private static void SubscribeUnsubscribeActivityRelatedIfConnected()
        {
            if (IsConnected)
            {
                SubscribeUnsubscribeActivityRelated();
            }
        }

        /// <summary>
        /// All three channel kinds are diffed from the same ActivityDataIdsCollection snapshot.
        /// </summary>
        private static void SubscribeUnsubscribeActivityRelated()
        {
            SubscribeUnsubscribeVolatileActivityRelated();
            SubscribeUnsubscribeServerActivityRelated();
            SubscribeUnsubscribeSessionActivityRelated();
        }

        /// <summary>
        /// One volatile channel per distinct activity; two entries for activity 5 produce a single
        /// name.
        /// </summary>
        private static void SubscribeUnsubscribeVolatileActivityRelated()
        {
            var need = ActivityDataIdsCollection.Select(a => ChannelsUtil.GetVolatileActivityChannelName(a.ActivityId)).Distinct().ToList();
            SubscribeUnsubscribe(VolatileActivityChannels, need);
        }

        /// <summary>
        /// One channel per (activity, server data id) pair; activity 3 with ids [1, 2] needs two
        /// names, and Distinct merges pairs shared by duplicate entries.
        /// </summary>
        private static void SubscribeUnsubscribeServerActivityRelated()
        {
            var need = ActivityDataIdsCollection
                .SelectMany(a => a.ServerDataIds.Select(d => ChannelsUtil.GetServerActivityChannelName(a.ActivityId, d)))
                .Distinct().ToList();
            SubscribeUnsubscribe(ServerActivityChannels, need);
        }

        private static void SubscribeUnsubscribeSessionActivityRelated()
        {
            var need = ActivityDataIdsCollection
                .SelectMany(a => a.SessionDataIds.Select(d => ChannelsUtil.GetSessionActivityChannelName(a.ActivityId, d)))
                .Distinct().ToList();
            SubscribeUnsubscribe(SessionActivityChannels, need);
        }

        /// <summary>
        /// Maps the ids to names into BufferNeed, then runs the list diff; for rooms [4, 7] the
        /// needed names are those the converter returns for 4 and 7.
        /// </summary>
        private static void SubscribeUnsubscribe(List<string> current, IEnumerable<int> idsNeed, Func<int, string> funcIdToName)
        {
            CollectionsUtil.ReplaceWith(BufferNeed, idsNeed.Select(funcIdToName));
            SubscribeUnsubscribe(current, BufferNeed);
        }

        /// <summary>
        /// Set difference in both directions: with current [A, B] and need [B, C], C is queued for
        /// subscription and A is unsubscribed now. A queued channel is not in current until
        /// OnSubscribed confirms it, so a repeat diff plans it again, which AddToSubscribePlan
        /// ignores.
        /// </summary>
        private static void SubscribeUnsubscribe(List<string> current, List<string> need)
        {
            CollectionsUtil.ReplaceWithExcept(BufferSubscribe, need, current);
            CollectionsUtil.ReplaceWithExcept(BufferUnsubscribe, current, need);

            foreach (var toSubscribe in BufferSubscribe)
            {
                AddToSubscribePlan(toSubscribe);
            }

            if (BufferUnsubscribe.Count > 0)
            {
                // Passes an array snapshot because BufferUnsubscribe is reused by the next diff.
                UnsubscribeChannels(BufferUnsubscribe.ToArray());
            }
        }

        #endregion


        #region VISIBLE CHANNEL PUBLIC API

        /// <summary>
        /// Events start with empty handlers, so the direct Invoke calls never meet a null delegate.
        /// </summary>
        public static event Action OnChannelSelected = () => { };
        public static event Action OnSpecialChannelStateChanged = () => { };
        public static event Action OnVisibleChannelsChanged = () => { };

        /// <summary>
        /// Changes only in UpdateSpecialChannelState, and only when a special channel is added or
        /// removed.
        /// </summary>
        public static bool IsSpecialChannelPresent { get; private set; }

        /// <summary>
        /// Order of addition; besides the UI, SubscribeUnsubscribeVisible reads this list to decide
        /// which public channels to subscribe.
        /// </summary>
        public static List<VisibleChannel> VisibleChannels { get; } = new List<VisibleChannel>();

        public static VisibleChannel SelectedChannel { get; private set; }

        public static void AddVisibleChannel(MetaVisibleChannel channel)
        {
            AddVisibleChannel(ChannelsUtil.GetVisibleChannel(channel));
        }

        /// <summary>
        /// Nothing is subscribed here: each listed user receives a hidden private
        /// InviteToChannelData, and the receiver's HandleAsInviteToChannelIfNeed creates the
        /// channel and plans its subscription. An owner under chat sanctions sends no invites.
        /// </summary>
        public static void CreateVisibleUsersChannel(string visibleName, int ownerUserId, IEnumerable<int> usersIds)
        {
            if (!UsersModel.IsUnderSanctions(ownerUserId, Models.Users.Enumerations.SanctionKinds.Chat))
            {
                var channelName = ChannelsUtil.GetUsersChannelName(ownerUserId, visibleName);
                var data = new InviteToChannelData { SenderUserId = ownerUserId, ChannelName = channelName, ShownNameId = visibleName };

                foreach (var toUserId in usersIds)
                {
                    SendHiddenPrivate(toUserId, data);
                }
            }
        }

        public static VisibleChannel GetSpecialChannelOrNull()
        {
            return VisibleChannels.Find(ChannelsUtil.IsSpecial);
        }

        /// <summary>
        /// Looks up by shown name id in the public-only map, so it answers false for private
        /// channels.
        /// </summary>
        public static bool HasVisibleChannel(MetaVisibleChannel channel)
        {
            return VisibleChannelByShownNameId.ContainsKey(channel._shownNameId);
        }

        public static void RemoveVisibleChannel(MetaVisibleChannel channel)
        {
            if (VisibleChannelByShownNameId.TryGetValue(channel._shownNameId, out var presented))
            {
                RemoveVisibleChannel(presented);
            }
        }

        /// <summary>
        /// A public, non-permanent channel is needed only while selected, so the next
        /// SubscribeUnsubscribeVisible subscribes the new selection and unsubscribes the previous
        /// one.
        /// </summary>
        public static void SelectChannel(VisibleChannel channel)
        {
            SelectedChannel = channel;
            OnChannelSelected.Invoke();
        }

        private static void AddToSubscribePlan(string channelName)
        {
            if (!PlannedToSubscribe.Contains(channelName))
            {
                PlannedToSubscribe.Add(channelName);
            }
        }

        /// <summary>
        /// Adding a second channel with the same ChannelName appends another list entry, while the
        /// map keeps only the latest one.
        /// </summary>
        private static void AddVisibleChannel(VisibleChannel channel)
        {
            VisibleChannels.Add(channel);
            VisibleChannelByName[channel.ChannelName] = channel;

            if (channel.IsPublic)
            {
                VisibleChannelByShownNameId[channel.ShownNameId] = channel;
            }

            DispatchVisibleChannelsChanged();
            UpdateSpecialChannelState(channel);
        }

        private static void DispatchSpecialChannelStateChanged()
        {
            ActionsUtil.SafeInvoke(OnSpecialChannelStateChanged);
        }

        private static void DispatchVisibleChannelsChanged()
        {
            ActionsUtil.SafeInvoke(OnVisibleChannelsChanged);
        }

        /// <summary>
        /// Private chats use the other party's user id string as channel name, so one conversation
        /// maps to one channel.
        /// </summary>
        private static VisibleChannel GetOrAddVisibleChannel(string withUserId)
        {
            var channel = GetVisibleChannelOrNull(withUserId);
            if (channel == null)
            {
                channel = ChannelsUtil.GetVisibleChannel(withUserId);
                AddVisibleChannel(channel);
            }
            return channel;
        }

        /// <summary>
        /// List.Remove drops only the first matching entry; the channel's message history stays in
        /// VisibleMessagesByChannel.
        /// </summary>
        private static void RemoveVisibleChannel(VisibleChannel channel)
        {
            VisibleChannels.Remove(channel);
            VisibleChannelByName.Remove(channel.ChannelName);

            if (channel.IsPublic)
            {
                VisibleChannelByShownNameId.Remove(channel.ShownNameId);
            }

            DispatchVisibleChannelsChanged();
            UpdateSpecialChannelState(channel);
        }

        /// <summary>
        /// Only a special channel can change the flag, and the event fires only when presence
        /// actually flips.
        /// </summary>
        private static void UpdateSpecialChannelState(VisibleChannel addedOrRemoved)
        {
            if (addedOrRemoved.IsSpecialChannel)
            {
                var isPresent = VisibleChannels.Exists(ChannelsUtil.IsSpecial);

                if (isPresent != IsSpecialChannelPresent)
                {
                    IsSpecialChannelPresent = isPresent;
                    DispatchSpecialChannelStateChanged();
                }
            }
        }

        #endregion


        #region DATA_COMMUNICATION PUBLIC API

        public static PrinoNo.CoreLib.Runtime.Patterns.EventBus.IEventBusHandling<SerializedData> DataEvents => EventBus;

        public static bool NeedToConnect => !IsConnected;

        #endregion


        #region PRIVATE FIELDS

        private static ChatClient _chatClient;
        private static int _currentRoomId;

        #endregion


        #region PRIVATE PROPERTIES

        /// <summary>
        /// True only when a client exists and reports it can chat; null gives false.
        /// </summary>
        private static bool CanChat => _chatClient is { CanChat: true };
        /// <summary>
        /// Counts connecting states as connected, so channel diffs may run before CanChat; the
        /// actual Subscribe calls still wait for CanChat in ProcessSubscribing.
        /// </summary>
        private static bool IsConnected
        {
            get
            {
                return _chatClient?.chatPeer != null && _chatClient.State != ChatState.Uninitialized && _chatClient.State != ChatState.Disconnected;
            }
        }

        #endregion


        #region STATIC PUBLIC METHODS

        /// <summary>
        /// Builds a new client on every call, with the service instance as listener and the current
        /// user id for authentication; web builds send without a background worker. MessageLimit 1
        /// caps the messages the client caches per channel, since messages are stored here through
        /// HandleMessage.
        /// </summary>
        public static void Connect()
        {
            var settings = PhotonNetwork.PhotonServerSettings.AppSettings;
            var appKey = settings.AppIdChat;
            var appVersion = settings.AppVersion;
            var authValues = new AuthenticationValues(UsersModel.CurrentUserIdAsString);

            var useBackgroundWorkerAllow = !ApplicationUtil.IsWebBuild;
            _chatClient = new ChatClient(Instance, ExitGames.Client.Photon.ConnectionProtocol.Udp)
            {
                UseBackgroundWorkerForSending = useBackgroundWorkerAllow,
                MessageLimit = 1,
                TransportProtocol = settings.Protocol,
            };

            _chatClient.Connect(appKey, appVersion, authValues);
        }

        /// <summary>
        /// Nulling the client makes IsConnected and CanChat false; later public sends are queued
        /// and private sends are dropped.
        /// </summary>
        public static void Disconnect()
        {
            _chatClient?.Disconnect();
            _chatClient = null;
        }

        public static void DispatchWantTeleport(LocationVisibleData data)
        {
            OnWantTeleport.Invoke(data);
        }

        public static void DispatchNotificationsDirty()
        {
            OnNotificationsDirty.Invoke();
        }

        /// <summary>
        /// Returns the live list, so caller edits change the stored history.
        /// </summary>
        public static List<VisibleMessageData> GetMessages(VisibleChannel channel)
        {
            return GetOrInitMessages(channel);
        }

        public static int GetNumMessages(VisibleChannel channel)
        {
            return GetOrInitMessages(channel).Count;
        }

        /// <summary>
        /// Cached delegates, so that summing over all channels does not allocate a lambda on each
        /// call.
        /// </summary>
        private static readonly Func<VisibleChannel, int> FuncNumNotifications =
            (c) => MessagesUtil.GetNumNotifications(GetOrInitMessages(c));
        public static int GetNumNotifications()
        {
            return VisibleChannels.Sum(FuncNumNotifications);
        }


        private static readonly Predicate<VisibleChannel> PredicateHasNotification =
            (c) => MessagesUtil.HasNotification(GetOrInitMessages(c));
        public static bool HasNotification()
        {
            return VisibleChannels.Exists(PredicateHasNotification);
        }
        public static bool HasNotification(VisibleChannel channel)
        {
            return PredicateHasNotification.Invoke(channel);
        }

        /// <summary>
        /// Shown if the sender has no chat sanction, or if it is the current user's own message
        /// while that user has a prevention sanction. Another user with a chat sanction is always
        /// hidden.
        /// </summary>
        public static bool IsNotUnderSanctions(VisibleMessageData data)
        {
            var senderIsUnderSanctions = UsersModel.IsUnderSanctions(data.SenderUserId, Models.Users.Enumerations.SanctionKinds.Chat);
            var isPreventionSanction = UsersModel.IsUnderSanctions(data.SenderUserId, Models.Users.Enumerations.SanctionKinds.Prevention);

            return !senderIsUnderSanctions || (UsersModel.IsSenderCurrentUser(data) && isPreventionSanction);
        }

        /// <summary>
        /// Private sends skip the planned queue; with no client the message is dropped.
        /// </summary>
        public static void SendHiddenPrivate<T>(int targetUserId, T data) where T : VolatilePrivateData
        {
            var obj = MessagesUtil.PrepareMessage(data);
            SendPrivateMessage(targetUserId.ToString(), obj);
        }

        /// <summary>
        /// Non-activity data falls back to activity id 0 when the level picks a channel name.
        /// </summary>
        public static void SendHiddenPublic<T>(T data) where T : VolatileSerializedData
        {
            var obj = MessagesUtil.PrepareMessage(data);
            var activityId = (data as VolatileActivityData)?.ActivityId ?? 0;
            SendPublicMessage(GetChannelNameFor(data.Level, activityId), obj);
        }

        public static void SendServerActivity<T>(T data) where T : ServerActivityData
        {
            SendPublicMessage(ChannelsUtil.GetServerActivityChannelName(data.ActivityId, data.DataId), SerializedData.Serialize(data));
        }

        public static void SendServerShared<T>(T data) where T : ServerSharedData
        {
            SendPublicMessage(ChannelsUtil.GetServerSharedChannelName(data.DataId), SerializedData.Serialize(data));
        }

        public static void SendSessionActivity<T>(T data) where T : SessionActivityData
        {
            SendPublicMessage(ChannelsUtil.GetSessionActivityChannelName(data.ActivityId, data.DataId), SerializedData.Serialize(data));
        }

        public static void SendSessionShared<T>(T data) where T : SessionSharedData
        {
            SendPublicMessage(ChannelsUtil.GetSessionSharedChannelName(data.DataId), SerializedData.Serialize(data));
        }

        /// <summary>
        /// NoVolatileDistribution sends nothing; other levels resolve their channel through
        /// GetChannelNameFor.
        /// </summary>
        public static void SendUserStoredAsVolatile<T>(T data, Libs.SerializationLib.Model.Enumerations.VolatileLevel level, int activityId = 0) where T : UserStoredData
        {
            if (level != Libs.SerializationLib.Model.Enumerations.VolatileLevel.NoVolatileDistribution)
            {
                var channelName = GetChannelNameFor(level, activityId);
                SendPublicMessage(channelName, SerializedData.Serialize(data));
            }
        }

        public static void SendVisible<T>(VisibleChannel channel, T data) where T : VisibleMessageData
        {
            var obj = MessagesUtil.PrepareMessage(data);
            SendPublicOrPrivateMessage(channel, obj);
        }

        /// <summary>
        /// Reuses an existing private channel or creates one, selects it, and then raises
        /// OnWantPrivate.
        /// </summary>
        public static void StartPrivateChat(int withUserId)
        {
            SelectChannel(GetOrAddVisibleChannel(withUserId.ToString()));
            OnWantPrivate.Invoke(withUserId);
        }

        #endregion


        #region STATIC PRIVATE METHODS

        private static void DispatchAllMessagesRemoved(VisibleChannel channel)
        {
            ActionsUtil.SafeInvoke(OnMessagesRemoved, channel);
        }

        private static void DispatchMessageAdded(VisibleChannel channel, VisibleMessageData messageData)
        {
            ActionsUtil.SafeInvoke(OnVisibleMessageAdded, channel, messageData);
        }

        /// <summary>
        /// Room and NearbyRooms levels use the room id current at send time; NoVolatileDistribution
        /// and unlisted levels yield an empty name.
        /// </summary>
        private static string GetChannelNameFor(Libs.SerializationLib.Model.Enumerations.VolatileLevel volatileLevel, int activityId = 0)
        {
            var result = volatileLevel switch
            {
                Libs.SerializationLib.Model.Enumerations.VolatileLevel.NoVolatileDistribution => string.Empty,
                Libs.SerializationLib.Model.Enumerations.VolatileLevel.Room => ChannelsUtil.GetVolatileRoomChannelName(_currentRoomId),
                Libs.SerializationLib.Model.Enumerations.VolatileLevel.NearbyRooms => ChannelsUtil.GetVolatileNearbyRoomsChannelName(_currentRoomId),
                Libs.SerializationLib.Model.Enumerations.VolatileLevel.Shared => ChannelsUtil.GetVolatileSharedChannelName(),
                Libs.SerializationLib.Model.Enumerations.VolatileLevel.Activity => ChannelsUtil.GetVolatileActivityChannelName(activityId),
                _ => string.Empty
            };

            return result;
        }

        /// <summary>
        /// Called once a subscription is confirmed; queued messages go out in their original order
        /// and the list is emptied.
        /// </summary>
        private static void SendPlannedMessages(string channelName)
        {
            var plannedList = CollectionsUtil.GetOrAddNew(channelName, PlannedToSendByChannelName);
            plannedList.ForEach(o => SendPublicMessageImmediate(channelName, o));
            plannedList.Clear();
        }

        private static void SendPrivateMessage(string targetUserId, Object obj)
        {
            _chatClient?.SendPrivateMessage(targetUserId, obj);
        }

        /// <summary>
        /// Sends directly only when the client can chat in that channel; otherwise the message
        /// waits for HandleSubscribed on that channel.
        /// </summary>
        private static void SendPublicMessage(string channelName, Object obj)
        {
            if (_chatClient != null && _chatClient.CanChatInChannel(channelName))
            {
                SendPublicMessageImmediate(channelName, obj);
            }
            else
            {
                var plannedList = CollectionsUtil.GetOrAddNew(channelName, PlannedToSendByChannelName);
                plannedList.Add(obj);
            }
        }

        private static void SendPublicMessageImmediate(string channelName, Object obj)
        {
            _chatClient?.PublishMessage(channelName, obj);
        }

        /// <summary>
        /// Private channels store the target user id as ChannelName, so that id becomes the
        /// private-message recipient.
        /// </summary>
        private static void SendPublicOrPrivateMessage(VisibleChannel channel, Object obj)
        {
            if (channel.IsPublic)
            {
                SendPublicMessage(channel.ChannelName, obj);
            }
            else
            {
                SendPrivateMessage(channel.ChannelName, obj);
            }
        }

        #endregion


        #region SUBSCRIBE/UNSUBSCRIBE ROOMS VOLATILE

        /// <summary>
        /// The room id is stored even while disconnected, so HandleConnected's diff uses the latest
        /// room.
        /// </summary>
        public static void HandleRoomChanged(int roomId, List<int> roomsToObserve)
        {
            _currentRoomId = roomId;
            CurrentRoomIdAsList[0] = _currentRoomId;
            _currentRoomsToObserve = roomsToObserve;

            if (IsConnected)
            {
                SubscribeUnsubscribeRoomsVolatile();
            }
        }

        /// <summary>
        /// Room channel diff uses only the current room id; nearby diff uses the observed room ids.
        /// </summary>
        private static void SubscribeUnsubscribeRoomsVolatile()
        {
            SubscribeUnsubscribe(VolatileRoomChannels, CurrentRoomIdAsList, ChannelsUtil.GetVolatileRoomChannelName);
            SubscribeUnsubscribe(VolatileNearbyRoomsChannels, _currentRoomsToObserve, ChannelsUtil.GetVolatileNearbyRoomsChannelName);
        }

        #endregion


        #region INTERFACES

        #region IChatClientListener
        /// <inheritdoc />
        void IChatClientListener.DebugReturn(ExitGames.Client.Photon.DebugLevel level, string message)
        {
            
        }

        /// <inheritdoc />
        void IChatClientListener.OnDisconnected()
        {
            HandleDisconnected();
        }

        /// <inheritdoc />
        void IChatClientListener.OnConnected()
        {
            HandleConnected();
        }

        /// <inheritdoc />
        void IChatClientListener.OnChatStateChange(ChatState state)
        {
            
        }

        /// <inheritdoc />
        void IChatClientListener.OnGetMessages(string channelName, string[] senders, object[] messages)
        {
            // Each message in a batch is handled separately, as a public message on channelName.
            for (var i = 0; i < senders.Length; i++)
            {
                HandleMessage(channelName, messages[i], false);
            }
        }

        /// <inheritdoc />
        void IChatClientListener.OnPrivateMessage(string sender, object message, string photonChannelName)
        {
            // The part after the first colon is the visible channel key: "12:34" gives "34", and a
            // name without a colon falls back to the current user's id.
            var splits = photonChannelName.Split(':');
            HandleMessage(splits.Length > 1 ? splits[1] : UsersModel.CurrentUserIdAsString, message, true);
        }

        /// <inheritdoc />
        void IChatClientListener.OnSubscribed(string[] channels, bool[] results)
        {
            // Failed subscriptions are ignored here, so the channel stays out of the tracked
            // lists, and a later diff over that kind of channel plans it again.
            for (var i = 0; i < channels.Length; i++)
            {
                var channelName = channels[i];

                if (results[i])
                {
                    HandleSubscribed(channelName);
                }
            }
        }

        /// <inheritdoc />
        void IChatClientListener.OnUnsubscribed(string[] channels)
        {
            // Server-side confirmation; UnsubscribeChannels has already done the same cleanup, and
            // removing an absent name is harmless.
            foreach (var channelName in channels)
            {
                HandleUnsubscribed(channelName);
            }
        }

        /// <inheritdoc />
        void IChatClientListener.OnStatusUpdate(string user, int status, bool gotMessage, object message)
        {
            
        }

        /// <inheritdoc />
        void IChatClientListener.OnUserSubscribed(string channel, string user)
        {
            
        }

        /// <inheritdoc />
        void IChatClientListener.OnUserUnsubscribed(string channel, string user)
        {
            
        }

        #endregion

        #region IDataCommunication

        /// <inheritdoc />
        bool IDataCommunication.IsConnectedToSend => CanChat;

        /// <inheritdoc />
        void IDataCommunication.AddHandler<T>(Action<T> handler, Predicate<T> predicate)
        {
            // Registration goes to the same bus that HandleMessage dispatches to.
            DataEvents.AddHandler(handler, predicate);
        }

        /// <inheritdoc />
        void IDataCommunication.RemoveHandler<T>(Action<T> handler)
        {
            DataEvents.RemoveHandler(handler);
        }

        /// <inheritdoc />
        void IDataCommunication.Send<T>(int toUserId, T data)
        {
            SendHiddenPrivate(toUserId, data);
        }

        /// <inheritdoc />
        void IDataCommunication.Send<T>(T data)
        {
            SendHiddenPublic(data);
        }

        #endregion

        #region EVENTS

        public static event Action<VisibleChannel> OnMessagesRemoved = (_) => { };
        public static event Action OnNotificationsDirty = () => { };
        public static event Action<VisibleChannel, VisibleMessageData> OnVisibleMessageAdded = (VisibleChannel _, VisibleMessageData _) => { };
        public static event Action<int> OnWantPrivate = (int _) => { };
        public static event Action<LocationVisibleData> OnWantTeleport = (LocationVisibleData _) => { };

        #endregion

        /// <summary>
        /// Looks the config up on each access; Awake reads it once.
        /// </summary>
        private static ChatConfig Config => ConfigModule.GetConfig<ChatConfig>();

        /// <summary>
        /// Service pumps the Photon client, which sends queued operations and raises the listener
        /// callbacks; subscription processing then runs on the same frame.
        /// </summary>
        protected void Update()
        {
            _chatClient?.Service();
            ProcessSubscribing();
        }

        /// <summary>
        /// Configured channels are added before any connection; permanent public ones are
        /// subscribed once CanChat becomes true.
        /// </summary>
        private void Awake()
        {
            Config._metaVisibleChannels.ForEach(AddVisibleChannel);
        }

        private void OnDestroy()
        {
            Disconnect();
        }


        #endregion


        #region ON_MESSAGE HANDLING

        /// <summary>
        /// Shared channels are planned first; ClearChannels then wipes the previous session's
        /// confirmed lists, so the room and activity diffs treat every needed channel as new and
        /// unsubscribe nothing. PlannedToSubscribe and visible channels are kept.
        /// </summary>
        private static void HandleConnected()
        {
            AddToSubscribePlan(ChannelsUtil.GetVolatileSharedChannelName());
            SubscribeSharedChannels(DataIds.ServerSharedIds, ChannelsUtil.GetServerSharedChannelName);
            SubscribeSharedChannels(DataIds.SessionSharedIds, ChannelsUtil.GetSessionSharedChannelName);

            ClearChannels();
            SubscribeUnsubscribeRoomsVolatile();
            SubscribeUnsubscribeActivityRelated();
        }

        private static void HandleDisconnected()
        {
        }

        /// <summary>
        /// One shared channel per data id, converted to its name and queued without a diff.
        /// </summary>
        private static void SubscribeSharedChannels(Int32[] dataIds, Converter<int, string> converter)
        {
            foreach (var dataId in dataIds)
            {
                AddToSubscribePlan(converter.Invoke(dataId));
            }
        }

        /// <summary>
        /// Only tracked subscriptions are cleared; planned subscriptions, planned sends and visible
        /// channels survive.
        /// </summary>
        private static void ClearChannels()
        {
            AllPublicVisibleChannels.Clear();
            ServerActivityChannels.Clear();
            SessionActivityChannels.Clear();
            VolatileActivityChannels.Clear();
            VolatileRoomChannels.Clear();
            VolatileNearbyRoomsChannels.Clear();
        }

        private static List<VisibleMessageData> GetOrInitMessages(VisibleChannel channel)
        {
            return CollectionsUtil.GetOrAddNew(channel, VisibleMessagesByChannel);
        }

        /// <summary>
        /// The invite is still dispatched on the bus afterwards by HandleMessage.
        /// </summary>
        private static void HandleAsInviteToChannelIfNeed(SerializedData data)
        {
            if (data is InviteToChannelData invite)
            {
                AddVisibleChannelIfNeed(invite);
                AddToSubscribePlan(invite.ChannelName);
            }
        }

        private static void AddVisibleChannelIfNeed(InviteToChannelData invite)
        {
            if (GetVisibleChannelOrNull(invite.ChannelName) == null)
            {
                AddVisibleChannel(ChannelsUtil.GetVisibleChannel(invite));
            }
        }

        /// <summary>
        /// Messages for unknown channels are dropped. The list is capped: adding the 31st message
        /// removes the oldest 10, leaving 21.
        /// </summary>
        private static void HandleAsVisible(VisibleMessageData message, string channelName)
        {
            if (VisibleChannelByName.TryGetValue(channelName, out var channel))
            {
                var messages = GetOrInitMessages(channel);
                messages.Add(message);

                if (messages.Count > 30)
                {
                    messages.RemoveRange(0, 10);
                }

                DispatchMessageAdded(channel, message);
                DispatchNotificationsDirty();
            }
        }

        /// <summary>
        /// A private message creates its channel on first arrival, so HandleAsVisible then finds it
        /// by name.
        /// </summary>
        private static void HandleAsVisibleIfNeed(SerializedData data, string channelName, bool isPrivate)
        {
            if (data is VisibleMessageData visibleMessage && IsNotUnderSanctions(visibleMessage))
            {
                if (isPrivate)
                {
                    GetOrAddVisibleChannel(channelName);
                }

                HandleAsVisible(visibleMessage, channelName);
            }
        }

        /// <summary>
        /// User-stored items are dispatched before the enclosing message, then the buffer is
        /// emptied for the next message.
        /// </summary>
        private static void HandleAsWithUserStoredIfNeed(SerializedData data)
        {
            if (data is IVolatileWithUserStored withUserStored)
            {
                withUserStored.AddUserStoredTo(UserStoredInVolatile);

                foreach (var userStored in UserStoredInVolatile)
                {
                    EventBus.Dispatching.Dispatch(userStored);
                }

                UserStoredInVolatile.Clear();
            }
        }

        /// <summary>
        /// Undeserializable messages are ignored. Order matters: user-stored items, then invite
        /// handling, then visible handling, and the bus dispatch of the message itself comes last.
        /// </summary>
        private static void HandleMessage(string channelName, object message, bool isPrivate)
        {
            var data = SerializedData.Deserialize(message);

            if (data != null)
            {
                HandleAsWithUserStoredIfNeed(data);
                HandleAsInviteToChannelIfNeed(data);
                HandleAsVisibleIfNeed(data, channelName, isPrivate);

                EventBus.Dispatching.Dispatch(data);
            }
        }

        #endregion


        #region ON_SUBSCRIBED HANDLING

        /// <summary>
        /// Adds only names of the predicate's kind and never twice, so each hidden channel goes
        /// into exactly the lists whose predicate accepts it.
        /// </summary>
        private static void AddToCollectionIfNeed(string channelName, ICollection<string> collection, Predicate<string> predicate)
        {
            if (predicate.Invoke(channelName) && !collection.Contains(channelName))
            {
                collection.Add(channelName);
            }
        }

        private static void AddToHiddenCollections(string channelName)
        {
            AddToCollectionIfNeed(channelName, ServerActivityChannels, ChannelsUtil.PredicateServerActivity);
            AddToCollectionIfNeed(channelName, SessionActivityChannels, ChannelsUtil.PredicateSessionActivity);
            AddToCollectionIfNeed(channelName, VolatileActivityChannels, ChannelsUtil.PredicateVolatileActivity);
            AddToCollectionIfNeed(channelName, VolatileNearbyRoomsChannels, ChannelsUtil.PredicateVolatileNearbyRooms);
            AddToCollectionIfNeed(channelName, VolatileRoomChannels, ChannelsUtil.PredicateVolatileRoom);
        }

        /// <summary>
        /// A confirmed subscription to a visible channel empties its stored messages and notifies
        /// listeners, so the list starts over from this subscription.
        /// </summary>
        private static void CleanVisibleMessagesFor(string channelName)
        {
            var channel = GetVisibleChannelOrNull(channelName);

            if (channel != null)
            {
                GetMessages(channel).Clear();
                DispatchAllMessagesRemoved(channel);
                DispatchNotificationsDirty();
            }
        }

        private static VisibleChannel GetVisibleChannelOrNull(string channelName)
        {
            return CollectionsUtil.GetOrNull(channelName, (IReadOnlyDictionary<string, VisibleChannel>)VisibleChannelByName);
        }

        /// <summary>
        /// Hidden channels are sorted into their kind lists, visible ones into the public list; in
        /// both cases queued sends are flushed afterwards, now that the client can publish there.
        /// </summary>
        private static void HandleSubscribed(string channelName)
        {
            if (ChannelsUtil.IsHidden(channelName))
            {
                AddToHiddenCollections(channelName);
            }
            else
            {
                CollectionsUtil.EnsureAdded(AllPublicVisibleChannels, channelName);
                CleanVisibleMessagesFor(channelName);
            }

            SendPlannedMessages(channelName);
        }

        #endregion


        #region ON_UNSUBSCRIBED HANDLING

        /// <summary>
        /// Visible channels stay in VisibleChannels; only their subscription tracking is dropped.
        /// </summary>
        private static void HandleUnsubscribed(string channelName)
        {
            if (ChannelsUtil.IsHidden(channelName))
            {
                RemoveFromHiddenCollections(channelName);
            }
            else
            {
                AllPublicVisibleChannels.Remove(channelName);
            }
        }

        private static void RemoveFromHiddenCollections(string channelName)
        {
            ServerActivityChannels.Remove(channelName);
            SessionActivityChannels.Remove(channelName);
            VolatileActivityChannels.Remove(channelName);
            VolatileNearbyRoomsChannels.Remove(channelName);
            VolatileRoomChannels.Remove(channelName);
        }

        #endregion


        #region SUBSCRIBE/UNSUBSCRIBE VISIBLE

        /// <summary>
        /// Throttled to one pass per 0.1 s of game time, so at most about ten subscribe calls go
        /// out per second, and only while CanChat is true.
        /// </summary>
        private static void ProcessSubscribing()
        {
            if (CanChat && Time.time >= _lastSubscribingTime + 0.1f)
            {
                SubscribeUnsubscribeVisible();
                SubscribePlannedIfNeed();
                _lastSubscribingTime = Time.time;
            }
        }

        private static void SubscribePlannedIfNeed()
        {
            if (PlannedToSubscribe.Count > 0)
            {
                var channelToSubscribe = PlannedToSubscribe[0];
                // History requested: 0 for hidden volatile channels, 1 for other hidden channels,
                // 20 for visible channels.
                var messageCount = ChannelsUtil.IsHidden(channelToSubscribe) ? ChannelsUtil.IsVolatile(channelToSubscribe) ? 0 : 1 : 20;

                _chatClient?.Subscribe(channelToSubscribe, 0, messageCount, Options);
                // Dequeued whether or not the subscription later succeeds.
                PlannedToSubscribe.RemoveAt(0);
            }
        }

        private static readonly List<string> NeedPublicVisibleChannels = new List<string>();
        /// <summary>
        /// A public channel is needed if it is permanent or currently selected; private channels
        /// never enter this diff.
        /// </summary>
        private static void SubscribeUnsubscribeVisible()
        {
            NeedPublicVisibleChannels.Clear();
            
            foreach (var visibleChannel in VisibleChannels)
            {
                if (visibleChannel.IsPublic && (visibleChannel.IsPermanent || visibleChannel == SelectedChannel))
                {
                    NeedPublicVisibleChannels.Add(visibleChannel.ChannelName);
                }
            }

            SubscribeUnsubscribe(AllPublicVisibleChannels, NeedPublicVisibleChannels);
        }


        /// <summary>
        /// Tracking is updated without waiting for OnUnsubscribed, and pending plans are cancelled
        /// so a queued subscribe cannot re-add the channel.
        /// </summary>
        private static void UnsubscribeChannels(params string[] channels)
        {
            _chatClient?.Unsubscribe(channels);

            foreach (var channelName in channels)
            {
                PlannedToSubscribe.Remove(channelName);
                HandleUnsubscribed(channelName);
            }
        }

        #endregion
    }
}
