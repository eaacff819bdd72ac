/*
 * Static store and query point for per-user data. Server and session records live in two separate
 * StoredDataContainersMap instances addressed by user id plus data id. The GetOrInit accessors
 * create missing entries and stamp them with the user id. Handle passes an incoming record to the
 * matching map and dispatches it on one event bus only when the map reports an update. Typed
 * accessors for avatar, badge, communication, room area, sit and roles sit on top of this, while
 * sanctions and cached badge strings live in plain dictionaries. Call PrepareCurrent first,
 * because every Current accessor resolves through CurrentUserId, which is 0 until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrinoNo.CoreLib.Runtime.Patterns.EventBus;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Users.Configs;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Models.Users.Enumerations;
using SelviVio.Runtime.Core.Models.Users.Utils;
using SelviVio.Runtime.Core.Models.Users.VO;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Volatile;
using PrinoNo.AssFramework.Runtime.App.Modules.Config;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;

namespace SelviVio.Runtime.Core.Models.Users
{
    public static class UsersModel
    {
        /// <summary>
        /// Id of the local user; it stays at the int default 0 until PrepareCurrent sets it.
        /// </summary>
        public static int CurrentUserId
        {
            get;
            private set;
        }

        /// <summary>
        /// String form of CurrentUserId, cached by PrepareCurrent; it is null before that call.
        /// </summary>
        public static string CurrentUserIdAsString
        {
            get;
            private set;
        }

        /// <summary>
        /// Exposes the bus typed as IEventBusHandling; within this class, only the two Handle
        /// overloads dispatch on it.
        /// </summary>
        public static IEventBusHandling<UserStoredData> DataEvents => EventBus;

        /// <summary>
        /// The predicate compares with CurrentUserId each time it is evaluated, so a handler added
        /// before PrepareCurrent still follows the user set later. PredicateContainer supplies one
        /// shared predicate per T.
        /// </summary>
        public static void AddHandlerForCurrent<T>(Action<T> handler) where T : UserStoredData, new()
        {
            DataEvents.AddHandler(handler, PredicateContainer<T>.PredicateCurrent);
        }

        /// <summary>
        /// Removes by handler alone; the predicate used when adding is not passed.
        /// </summary>
        public static void RemoveHandlerForCurrent<T>(Action<T> handler) where T : UserStoredData, new()
        {
            DataEvents.RemoveHandler(handler);
        }
        
        /// <summary>
        /// CurrentUserId must be set first, because CurrentPlayerRoles and CurrentBadge resolve
        /// through it. In the reverse order, the mask and photo URL would be written into the
        /// previous id's records, which would be created if missing.
        /// </summary>
        public static void PrepareCurrent(int userId, long rolesMask, string photoUrl)
        {
            CurrentUserId = userId;
            CurrentUserIdAsString = userId.ToString();
            CurrentPlayerRoles.UserId = userId;
            CurrentPlayerRoles.Mask = rolesMask;
            CurrentBadge.PhotoUrl = photoUrl;
        }
        
        /// <summary>
        /// Returns the stored or newly created record and overwrites its UserId with userId on
        /// every call, so fresh containers carry their owner id.
        /// </summary>
        public static TData GetOrInitServer<TData>(int userId, int dataId) where TData : ServerUserData, new()
        {
            var data = DataContainersMapServer.GetOrInit<TData>(userId, dataId);
            data.UserId = userId;
            return data;
        }

        public static TData GetOrInitSession<TData>(int userId, int dataId) where TData : SessionUserData, new()
        {
            var data = DataContainersMapSession.GetOrInit<TData>(userId, dataId);
            data.UserId = userId;
            return data;
        }

        /// <summary>
        /// Unlike GetOrInitServer, this creates nothing and leaves UserId untouched, returning null
        /// when the entry is absent.
        /// </summary>
        public static UserStoredData GetOrNullServer(int userId, int dataId)
        {
            return DataContainersMapServer.GetOrNull(userId, dataId);
        }

        public static UserStoredData GetOrNullSession(int userId, int dataId)
        {
            return DataContainersMapSession.GetOrNull(userId, dataId);
        }

        /// <summary>
        /// Null records are ignored. When UpdateIfNeed on the server map reports false, nothing is
        /// dispatched, so bus handlers only see records the map accepted.
        /// </summary>
        public static void Handle(ServerUserData data)
        {
            if (data == null) 
                return;
            if (DataContainersMapServer.UpdateIfNeed(data.UserId, data) == false) 
                return;
            EventBus.Dispatching.Dispatch(data);
        }

        /// <summary>
        /// Same flow as the server overload, but against the session map.
        /// </summary>
        public static void Handle(SessionUserData data)
        {
            if (data == null) 
                return;
            if (DataContainersMapSession.UpdateIfNeed(data.UserId, data) == false) 
                return;
            EventBus.Dispatching.Dispatch(data);
        }

        public static bool HasServerData(int userId, int dataId) => DataContainersMapServer.HasData(userId, dataId);
        public static bool HasSessionData(int userId, int dataId) => DataContainersMapSession.HasData(userId, dataId);
        
        /// <summary>
        /// Clears only the two data maps. CurrentUserId, sanctions and the badge info and initials
        /// caches keep their contents, and the next GetOrInit call recreates empty records.
        /// </summary>
        public static void ResetData()
        {
            DataContainersMapServer.ResetData();
            DataContainersMapSession.ResetData();
        }

        #region Interaction

        /// <summary>
        /// Both events are seeded with empty handlers, so they are not null while no one has
        /// subscribed.
        /// </summary>
        public static event Action OnInteractionSelected = () => { };
        public static event Action<int> OnWantInteractWith = _ => { };

        public static void DispatchInteractionSelected()
        {
            OnInteractionSelected.SafeInvoke();
        }

        /// <summary>
        /// Checks run in order. A request to interact with oneself is dropped outside the Unity
        /// editor, then an Interaction sanction on either the target or the current user blocks it.
        /// OnWantInteractWith is raised only if every check passes.
        /// </summary>
        public static void HandleWantInteractWith(int userId)
        {
            if (userId == CurrentUserId && UnityEngine.Application.isEditor == false)
                return;
            if (IsUnderSanctions(userId, SanctionKinds.Interaction))
                return;
            if (IsUnderSanctions(CurrentUserId, SanctionKinds.Interaction))
                return;
            OnWantInteractWith.SafeInvoke(userId);
        }

        #endregion Interaction

        #region Data

        /// <summary>
        /// Caches of formatted strings: badge info keyed by badge object, and initials keyed by
        /// full name. An entry is written once and then reused, and ResetData does not clear these
        /// caches.
        /// </summary>
        private static readonly Dictionary<BadgeData, string> InfoByBadge = new Dictionary<BadgeData, string>();
        private static readonly Dictionary<string, string> InitialsByName = new Dictionary<string, string>();

        /// <summary>
        /// Fetched from ConfigModule on every access, not stored.
        /// </summary>
        private static BadgesConfig ConfigBadges => ConfigModule.GetConfig<BadgesConfig>();

        #region Avatar

        public static AvatarUserData CurrentAvatar => GetAvatar(CurrentUserId);

        public static bool ContainsAvatar(int userId) => HasSessionData(userId, DataIds.AvatarUser);

        /// <summary>
        /// Always returns a record, because a missing avatar is created empty in the session map;
        /// use ContainsAvatar to test whether one exists.
        /// </summary>
        public static AvatarUserData GetAvatar(int userId) => GetOrInitSession<AvatarUserData>(userId, DataIds.AvatarUser);

        #endregion Avatar

        #region Badge

        public static BadgeData CurrentBadge => GetBadge(CurrentUserId);

        public static string CurrentName => GetName(CurrentBadge);

        /// <summary>
        /// Read from the server map, unlike CurrentBadge, which is a session record.
        /// </summary>
        public static BadgeFullData CurrentBadgeFull => GetOrInitServer<BadgeFullData>(CurrentUserId, DataIds.BadgeFull);

        public static bool ContainsBadge(int userId) => HasSessionData(userId, DataIds.Badge);

        public static BadgeData GetBadge(int userId) => GetOrInitSession<BadgeData>(userId, DataIds.Badge);

        public static string GetBadgeInfo(int userId) => GetBadgeInfo(GetBadge(userId));

        public static string GetName(int userId) => GetName(GetBadge(userId));

        public static string GetNameInitials(int userId) => GetNameInitials(GetName(userId));

        /// <summary>
        /// Returns empty when no info indices are configured or the badge has no strings. Otherwise
        /// it joins the non-empty strings at the configured indices with commas. For example,
        /// StringArray [Ann, Acme, empty] with indices {1, 2} gives Acme. The first result for each
        /// badge is kept in InfoByBadge.
        /// </summary>
        private static string GetBadgeInfo(BadgeData data)
        {
            if (ConfigBadges.BadgeInfoIndices.Length == 0)
                return string.Empty;
            if (data.StringArray.Length == 0)
                return string.Empty;
            if (InfoByBadge.ContainsKey(data) == false)
            {
                var infoParts = ConfigBadges.BadgeInfoIndices
                    .Select(i => data.StringArray.GetOrDefault(i, string.Empty))
                    .Where(s => string.IsNullOrEmpty(s) == false);
                InfoByBadge[data] = string.Join(", ", infoParts);
            }
            return InfoByBadge[data];
        }

        /// <summary>
        /// The name is the entry at the configured NameItemIndex, with string.Empty as the fallback
        /// passed to GetOrDefault.
        /// </summary>
        private static string GetName(BadgeData data)
        {
            return data.StringArray.GetOrDefault(ConfigBadges.NameItemIndex, string.Empty);
        }

        /// <summary>
        /// Splits the trimmed name on single spaces and drops empty pieces, so "Ann  Lee" yields A
        /// and L. Default then gives "AL" and UseDots gives "A.L.". An empty name gives "" or "."
        /// respectively, and any other kind gives empty. Results are cached per name.
        /// </summary>
        private static string GetNameInitials(string name)
        {
            if (InitialsByName.ContainsKey(name) == false)
            {
                var initials = name
                    .Trim()
                    .Split(' ')
                    .Where(s => s.Length > 0)
                    .Select(s => s[0]);
                var value = ConfigBadges._initialsKind switch
                {
                    BadgesConfig.InitialsKind.Default => new string(initials.ToArray()),
                    BadgesConfig.InitialsKind.UseDots => string.Join(".", initials) + ".",
                    _ => string.Empty,
                };
                InitialsByName[name] = value;
            }
            return InitialsByName[name];
        }

        #endregion Badge

        #region Communication

        public static CommunicationData CurrentCommunication => GetCommunication(CurrentUserId);

        public static CommunicationData GetCommunication(int userId) => GetOrInitSession<CommunicationData>(userId, DataIds.Communication);

        #endregion Communication

        #region RoomArea

        public static RoomAreaData CurrentRoomArea => GetRoomAreaData(CurrentUserId);

        public static RoomAreaData GetRoomAreaData(int userId) => GetOrInitSession<RoomAreaData>(userId, DataIds.RoomArea);

        #endregion RoomArea

        #region Sit

        public static SitData CurrentSitData => GetSit(CurrentUserId);

        public static SitData GetSit(int userId) => GetOrInitSession<SitData>(userId, DataIds.Sit);

        #endregion Sit

        #region UniversalSession

        public static UniversalSessionUserData CurrentUniversalSession => GetUniversalSession(CurrentUserId);

        /// <summary>
        /// This record uses data id 0 directly rather than a DataIds constant.
        /// </summary>
        public static UniversalSessionUserData GetUniversalSession(int userId) => GetOrInitSession<UniversalSessionUserData>(userId, 0);

        #endregion UniversalSession

        #endregion Data
        
        #region Roles

        public static PlayerRolesData CurrentPlayerRoles => GetPlayerRoles(CurrentUserId);
        
        public static long CurrentRolesMask => GetRolesMask(CurrentUserId);
        
        public static bool HasCurrentAdminRole => HasAnyRole(CurrentUserId, PlayerRoleIds.AdminRoleIds);
        
        public static bool HasCurrentGlobalNetworkRole => HasGlobalNetworkRole(CurrentUserId);

        public static bool HasCurrentGlobalVoiceRole => HasGlobalVoiceRole(CurrentUserId);

        private static PlayerRolesConfig ConfigRoles => ConfigModule.GetConfig<PlayerRolesConfig>();

        /// <summary>
        /// Writes the new mask straight into the session record without going through Handle, so no
        /// bus event is raised.
        /// </summary>
        public static void AddRoleToCurrent(int roleId) => CurrentPlayerRoles.Mask = PlayerRolesUtil.AddRole(roleId, CurrentRolesMask);

        /// <summary>
        /// Returns the first id, in the order ids yields them, whose role the user holds, or null
        /// when none match. An id of 0 always matches, because PlayerRolesUtil treats it as held.
        /// </summary>
        public static int? GetRoleFrom(int userId, IEnumerable<int> ids)
        {
            var mask = GetRolesMask(userId);
            foreach (var id in ids)
            {
                if (PlayerRolesUtil.HasRole(id, mask))
                {
                    return id;
                }
            }
            return null;
        }
        
        public static long GetRolesMask(int userId) => GetPlayerRoles(userId).Mask;
        
        public static bool HasAnyRole(int userId, IEnumerable<int> ids) => PlayerRolesUtil.HasAnyRole(ids, GetRolesMask(userId));

        public static bool HasCurrentRole(int roleId) => HasRole(CurrentUserId, roleId);
        
        /// <summary>
        /// The role id lists come from PlayerRolesConfig, which is fetched on each call.
        /// </summary>
        public static bool HasGlobalNetworkRole(int userId) => HasAnyRole(userId, ConfigRoles._globalNetworkRoleIds);
        
        public static bool HasRole(int userId, int roleId) => PlayerRolesUtil.HasRole(roleId, GetRolesMask(userId));

        private static PlayerRolesData GetPlayerRoles(int userId) => GetOrInitSession<PlayerRolesData>(userId, DataIds.PlayerRoles);

        private static bool HasGlobalVoiceRole(int userId) => HasAnyRole(userId, ConfigRoles._globalVoiceRoleIds);

        #endregion Roles

        #region Sanctions

        /// <summary>
        /// Holds entries only for users whose sanction kinds have been changed; every other user
        /// reports SanctionsInfo.None.
        /// </summary>
        private static readonly Dictionary<int, SanctionsInfo> SanctionsById = new Dictionary<int, SanctionsInfo>();
        public static event Action<int, SanctionsInfo> OnSanctionsChanged = (_, _) => { };

        /// <summary>
        /// Stores and notifies only when the kinds differ from the current ones. An update that
        /// changes only NoteId, NotifyUser or ReasonsMask is discarded.
        /// </summary>
        public static void ChangeSanctions(int userId, SanctionsInfo info)
        {
            if (GetSanctionsInfo(userId).SanctionKinds != info.SanctionKinds)
            {
                SanctionsById[userId] = info;
                OnSanctionsChanged.SafeInvoke(userId, info);
            }
        }

        public static SanctionsInfo GetSanctionsInfo(int userId)
        {
            if (SanctionsById.TryGetValue(userId, out var info))
                return info;
            return SanctionsInfo.None;
        }

        public static bool IsCurrentUnderSanctions(SanctionKinds kinds) => IsUnderSanctions(CurrentUserId, kinds);

        /// <summary>
        /// HasFlag requires every flag in kinds, so a combined value is true only when the user has
        /// all of those kinds.
        /// </summary>
        public static bool IsUnderSanctions(int userId, SanctionKinds kinds) => GetSanctionsInfo(userId).SanctionKinds.HasFlag(kinds);

        #endregion Sanctions
        
        #region Utility
        
        /// <summary>
        /// Both compare against CurrentUserId at call time, so before PrepareCurrent they compare
        /// against 0.
        /// </summary>
        public static bool IsSenderCurrentUser(VolatileSerializedData data) => data.SenderUserId == CurrentUserId;

        public static bool IsSenderOtherUser(VolatileSerializedData data) => data.SenderUserId != CurrentUserId;

        #endregion Utility

        /// <summary>
        /// One static predicate instance per data type, shared by every AddHandlerForCurrent call
        /// for that type.
        /// </summary>
        private static class PredicateContainer<T> where T : UserStoredData
        {
            public static readonly Predicate<T> PredicateCurrent = d => d.UserId == CurrentUserId;
        }

        /// <summary>
        /// Server and session records are stored apart, so the same user id and data id can exist
        /// in both; BadgeFullData and BadgeData both use 1.
        /// </summary>
        private static readonly StoredDataContainersMap<ServerUserData> DataContainersMapServer
            = new StoredDataContainersMap<ServerUserData>();

        private static readonly StoredDataContainersMap<SessionUserData> DataContainersMapSession
            = new StoredDataContainersMap<SessionUserData>();

        private static readonly EventBus<UserStoredData> EventBus = new EventBus<UserStoredData>();
    }
}
