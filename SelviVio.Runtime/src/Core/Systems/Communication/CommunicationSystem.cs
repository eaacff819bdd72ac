/*
 * Coordinates the app's networking. It routes incoming Photon Chat and Photon PUN data into the
 * shared, activity and user models, pulls records from Firebase, and sends outgoing data with a
 * bumped version to chat, to PUN and to Firebase. Connect requests two shared records with retries
 * and queues them for periodic refresh. It then sets Photon's app version and protocol and
 * launches looping coroutines that reconnect services, ping the user's state and replay the queued
 * requests. All state is static, and the coroutines and delayed retries run on the singleton
 * Instance. Navigation events update the current user's room and area, and room changes move chat
 * and PUN channels after a delay.
 */
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Activities;
using SelviVio.Runtime.Core.Models.Communication;
using SelviVio.Runtime.Core.Models.Communication.Enumerations;
using SelviVio.Runtime.Core.Models.Communication.Interfaces;
using SelviVio.Runtime.Core.Models.Shared;
using SelviVio.Runtime.Core.Models.Shared.Data;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Modules.Navigation;
using SelviVio.Runtime.Core.Services.Agora;
using SelviVio.Runtime.Core.Services.Firebase;
using SelviVio.Runtime.Core.Services.PhotonChat;
using SelviVio.Runtime.Core.Services.PhotonPun;
using SelviVio.Runtime.Core.Services.PhotonVoice;
using SelviVio.Runtime.Core.Systems.Communication.Model.Data;
using SelviVio.Runtime.Core.Systems.Communication.Model.Enumerations;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.Activity;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.Shared;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Volatile;
using SelviVio.Runtime.Libs.SerializationLib.Model.Enumerations;
using System;
using System.Collections;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;
using PrinoNo.AssFramework.Runtime.Core.Systems;
using PrinoNo.CoreLib.Runtime.Patterns;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.FirebaseLib.Runtime.Model;
using PrinoNo.FirebaseLib.Runtime.Model.Enumerations;

namespace SelviVio.Runtime.Core.Systems.Communication
{
    public class CommunicationSystem : BaseMonoSystem<CommunicationSystem>
    {
        /// <summary>
        /// Raised only when IsConnecting actually flips, through EnsureConnectingState. The empty
        /// default delegate keeps it from being null.
        /// </summary>
        public static event Action OnConnectingStateChanged = () => { };

        /// <summary>
        /// True while the keep-connection routine last found PUN, Chat or Voice needing a
        /// connection.
        /// </summary>
        public static bool IsConnecting { get; private set; }
        /// <summary>
        /// Read on each access, so it always returns the current PhotonChatService.Instance.
        /// </summary>
        public static IDataCommunication Data => PhotonChatService.Instance;
        /// <summary>
        /// Starts as Agora. EnsureVoiceCommunication may replace it with Photon Voice, or with
        /// null, depending on event settings.
        /// </summary>
        public static IVoiceCommunication Voice { get; private set; } = AgoraService.Instance;
        public static IVideoCommunication Video { get; private set; } = AgoraService.Instance;

        /// <summary>
        /// Seconds between server-time requests until Firebase reports that it has received one.
        /// </summary>
        private const float RequestServerTimeInterval = 2.5f;
        /// <summary>
        /// Periodic requests replayed by RequestPermanentlyRoutine. Entries are only appended,
        /// never removed in this class, so each Connect call adds two more.
        /// </summary>
        private static readonly List<RequestPermanentlyData> PermanentlyRequests = new();
        /// <summary>
        /// Handles of the looping coroutines, kept so StopPermanentRoutines can stop them together.
        /// </summary>
        private static readonly List<Coroutine> Routines = new();
        /// <summary>
        /// The pending delayed room switch, or null when none is queued.
        /// </summary>
        private static Coroutine _coroutineSwitchRoom;
        /// <summary>
        /// Milliseconds that voice stays paused after the voice backend is swapped.
        /// </summary>
        private const int DelayMsChangeCommunication = 3000;
        
        /// <summary>
        /// Only registers handlers and picks the voice backend. No connection is opened until
        /// Connect runs the routines.
        /// </summary>
        public static void Init()
        {
            InitNavigationHandlers();
            InitNetworkHandlers();
            InitChatHandlers();
            InitModelsHandlers();
            //Init voice communication, but not start connection immediately
            EnsureVoiceCommunication();
        }

        public static void Connect()
        {
            // Fetches universal shared data (id 0) and event settings (id 1) right away, retrying
            // until they succeed, then queues both for periodic refresh as well.
            RequestSharedUntilSuccess<UniversalServerSharedData>(0);
            RequestSharedUntilSuccess<EventSettingsData>(1);
            RequestSharedPermanently<UniversalServerSharedData>(0, RequestInterval.Every19Th);
            RequestSharedPermanently<EventSettingsData>(1, RequestInterval.Every19Th);
            UpdatePhotonSettings();
            // Permanent routines must start before the once routine. RequestServerTimeRoutine
            // loops only while AreRoutinesStarted is true, so if it started first it would exit at
            // once.
            StartPermanentRoutines();
            StartOnceRoutines();
        }

        /// <summary>
        /// Disconnects Voice, Chat and PUN, removing PUN-instantiated objects before the PUN
        /// disconnect. It then cancels any pending room switch and stops the loops. If connecting
        /// was true, clearing it raises OnConnectingStateChanged and also runs HandleRoomChanged,
        /// which re-sends the room area and queues a switch.
        /// </summary>
        public static void DisconnectAll()
        {
            PhotonVoiceService.Disconnect();
            PhotonChatService.Disconnect();
            PhotonPunService.CleanAllInstantiated();
            PhotonPunService.Disconnect();
            StopSwitchRoomIfNeed();
            StopPermanentRoutines();
            EnsureConnectingState(false);
        }

        /// <summary>
        /// Stop must run first. It clears the flag and the list, and StartPermanentRoutines then
        /// sets the flag back to true for the new loops.
        /// </summary>
        public static void RestartPermanentRoutines()
        {
            StopPermanentRoutines();
            StartPermanentRoutines();
        }
        
        /// <summary>
        /// Sends the shared ExitGameData singleton as a hidden public chat message.
        /// </summary>
        public static void SendExitGame() => 
            PhotonChatService.SendHiddenPublic(ExitGameData.Instance);
        
        #region Request Activity

        /// <summary>
        /// Retries after tryingInterval seconds on any failure except FirebaseFail.Unavailable,
        /// which ends the chain. Each retry is a new request with its own fail callback, scheduled
        /// on Instance.
        /// </summary>
        public static void RequestActivityUntilSuccess<T>(int activityId, int dataId, float tryingInterval = 5f)
            where T : ServerActivityData, new()
        {
            RequestActivity<T>(activityId, dataId, fail =>
            {
                if (fail == FirebaseFail.Unavailable) return;
            
                CoroutinesUtil.CallAfter(tryingInterval, Instance, () => { RequestActivityUntilSuccess<T>(activityId, dataId, tryingInterval); });
            });
        }

        public static void RequestActivity<T>(int activityId, int dataId, Action<FirebaseFail> onFail = null)
            where T : ServerActivityData, new()
        {
            // Successful results go to ActivitiesModel.Handle.
            FirebaseService.GetActivity<T>(activityId, dataId, ActivitiesModel.Handle, onFail);
        }

        #endregion

        #region Request Shared

        /// <summary>
        /// Wraps a RequestShared call, with the data id captured in the closure, so
        /// RequestPermanentlyRoutine can replay it on its tick schedule.
        /// </summary>
        public static void RequestSharedPermanently<T>(int dataId, RequestInterval interval) where T : ServerSharedData, new()
        {
            PermanentlyRequests.Add(new RequestPermanentlyData
            {
                Interval = interval,
                RequestAction = () => { RequestShared<T>(dataId); }
            });
        }

        /// <summary>
        /// Uses the same retry rule as RequestActivityUntilSuccess, and results go to
        /// SharedModel.Handle.
        /// </summary>
        public static void RequestSharedUntilSuccess<T>(int dataId, float tryingInterval = 5f)
            where T : ServerSharedData, new()
        {
            RequestShared<T>(dataId, fail =>
            {
                if (fail == FirebaseFail.Unavailable) return;
            
                CoroutinesUtil.CallAfter(tryingInterval, Instance, () => { RequestSharedUntilSuccess<T>(dataId, tryingInterval); });
            });
        }

        #endregion

        #region Request User

        /// <summary>
        /// Uses the same retry rule with a 3-second default, and results go to UsersModel.Handle.
        /// </summary>
        public static void RequestUserUntilSuccess<T>(int userId, int dataId, float tryingInterval = 3f)
            where T : ServerUserData, new()
        {
            RequestUser<T>(userId, dataId, fail =>
            {
                if (fail == FirebaseFail.Unavailable) return;
            
                CoroutinesUtil.CallAfter(tryingInterval, Instance, () => { RequestUserUntilSuccess<T>(userId, dataId, tryingInterval); });
            });
        }

        public static void RequestUser<T>(int userId, int dataId, Action<FirebaseFail> onFail = null)
            where T : ServerUserData, new()
        {
            FirebaseService.GetUser<T>(userId, dataId, UsersModel.Handle, onFail);
        }

        #endregion

        #region Shared

        private static void RequestShared<T>(int dataId, Action<FirebaseFail> onFail = null)
            where T : ServerSharedData, new()
        {
            FirebaseService.GetShared<T>(dataId, SharedModel.Handle, onFail);
        }

        /// <summary>
        /// The new version is one above the locally known server copy, so a known version 4 makes
        /// the outgoing version 5. The data is broadcast over chat first, then written to Firebase.
        /// The callbacks report only on the Firebase write.
        /// </summary>
        public static void SendServerShared<T>(T data, Action onSuccess = null,  Action<FirebaseFail> onFail = null)
            where T : ServerSharedData, new()
        {
            data.Version = SharedModel.GetOrInitServer<T>(data.DataId).Version + 1;

            PhotonChatService.SendServerShared(data);
            FirebaseService.SetShared(data, onSuccess, onFail);
        }
        
        /// <summary>
        /// Versioned the same way but only broadcast over chat, with nothing written to Firebase.
        /// </summary>
        public static void SendSessionShared<T>(T data)
            where T : SessionSharedData, new()
        {
            data.Version = SharedModel.GetOrInitSession<T>(data.DataId).Version + 1;
            
            PhotonChatService.SendSessionShared(data);
        }


        #endregion

        #region Activity

        /// <summary>
        /// Follows the same versioning and chat-then-Firebase path as SendServerShared, keyed by
        /// activity id and data id.
        /// </summary>
        public static void SendServerActivity<T>(T data, Action onSuccess = null, Action<FirebaseFail> onFail = null)
            where T : ServerActivityData, new()
        {
            data.Version = ActivitiesModel.GetOrInitServer<T>(data.ActivityId, data.DataId).Version + 1;

            PhotonChatService.SendServerActivity(data);
            FirebaseService.SetActivity(data, onSuccess, onFail);
        }
        
        public static void SendSessionActivity<T>(T data)
            where T : SessionActivityData, new()
        {
            data.Version = ActivitiesModel.GetOrInitSession<T>(data.ActivityId, data.DataId).Version + 1;
            
            PhotonChatService.SendSessionActivity(data);
        }

        #endregion

        #region User
        
        /// <summary>
        /// Sends at the Activity volatile level, scoped to the given activity id.
        /// </summary>
        public static void SendServerUser<T>(T data, int activityId, Action onSuccess = null, Action<FirebaseFail> onFail = null)
            where T : ServerUserData, new()
        {
            SendServerUser(data, VolatileLevel.Activity, onSuccess, onFail, activityId);
        }
        
        /// <summary>
        /// Overwrites UserId with the current user's id before versioning, so the sent data always
        /// belongs to that user. It updates PUN's stored copy, broadcasts the data over chat as
        /// volatile data at the given level, then writes it to Firebase.
        /// </summary>
        public static void SendServerUser<T>(T data, VolatileLevel level = VolatileLevel.NearbyRooms, Action onSuccess = null, Action<FirebaseFail> onFail = null, int activityId = 0)
            where T : ServerUserData, new()
        {
            data.UserId = UsersModel.CurrentUserId;
            data.Version = UsersModel.GetOrInitServer<T>(data.UserId, data.DataId).Version + 1;

            PhotonPunService.UpdateServerUserStored(data);
            PhotonChatService.SendUserStoredAsVolatile(data, level, activityId);
            FirebaseService.SetUser(data, onSuccess, onFail);
        }

        public static void SendSessionUser<T>(T data, int activityId)
            where T : SessionUserData, new()
        {
            SendSessionUser(data, VolatileLevel.Activity, activityId);
        }
        
        /// <summary>
        /// Same path as SendServerUser, but without the Firebase write.
        /// </summary>
        public static void SendSessionUser<T>(T data,
            VolatileLevel level = VolatileLevel.NearbyRooms, int activityId = 0)
            where T : SessionUserData, new()
        {
            data.UserId = UsersModel.CurrentUserId;
            data.Version = UsersModel.GetOrInitSession<T>(data.UserId, data.DataId).Version + 1;

            PhotonPunService.UpdateSessionUserStored(data);
            PhotonChatService.SendUserStoredAsVolatile(data, level, activityId);
        }
        
        #endregion
        
        #region Handlers

        /// <summary>
        /// Acts only on a real change. When connecting ends, it runs HandleRoomChanged, which
        /// re-sends the room area and queues a fresh channel switch.
        /// </summary>
        private static void EnsureConnectingState(bool isConnecting)
        {
            if (IsConnecting == isConnecting) return;
            IsConnecting = isConnecting;
            OnConnectingStateChanged.SafeInvoke();

            if (!IsConnecting)
            {
                HandleRoomChanged();
            }
        }

        /// <summary>
        /// Area changes reach PUN at once, unlike room changes, which go through the delayed switch
        /// coroutine.
        /// </summary>
        private static void HandleAreaChanged()
        {
            UpgradeCurrentUser(NavigationModule.RoomId, NavigationModule.AreaIndex);
            PhotonPunService.HandleAreaChanged(NavigationModule.NearbyAreas);
        }

        /// <summary>
        /// The user's room area is sent at once, while the chat and PUN room change waits for
        /// SwitchRoomCoroutine.
        /// </summary>
        private static void HandleRoomChanged()
        {
            UpgradeCurrentUser(NavigationModule.RoomId, NavigationModule.AreaIndex);
            StartSwitchRoomAndChannels(NavigationModule.RoomId, NavigationModule.RoomsToObserve, NavigationModule.NearbyAreas);
        }

        /// <summary>
        /// Re-checks the voice vendor each time event settings data reaches the shared model.
        /// </summary>
        private static void EventSettingsHandler(EventSettingsData a)
        {
            EnsureVoiceCommunication();
        }
        
        #endregion

        #region Send Data

        /// <summary>
        /// Changes the shared CurrentRoomArea object in place, then broadcasts it to nearby rooms
        /// as session user data.
        /// </summary>
        private static void UpgradeCurrentUser(int roomId, int areaIndex)
        {
            UsersModel.CurrentRoomArea.RoomId = roomId;
            UsersModel.CurrentRoomArea.AreaIndex = areaIndex;
            
            SendSessionUser(UsersModel.CurrentRoomArea, VolatileLevel.NearbyRooms);
        }

        #endregion

        #region Switch Room

        /// <summary>
        /// Cancelling the pending switch first means only the latest room is applied. For example,
        /// two room changes within DelayHandleRoom produce one switch, to the second room.
        /// </summary>
        private static void StartSwitchRoomAndChannels(int roomId, List<int> roomsToObserve, List<int> nearbyAreas)
        {
            StopSwitchRoomIfNeed();
            _coroutineSwitchRoom = Instance.StartCoroutine(SwitchRoomCoroutine(roomId, roomsToObserve, nearbyAreas));
        }

        private static void StopSwitchRoomIfNeed()
        {
            CoroutinesUtil.StopIfNotNull(ref _coroutineSwitchRoom, Instance);
        }

        /// <summary>
        /// Waits DelayHandleRoom seconds, then moves chat to the room and its observed rooms, and
        /// PUN to the room and its nearby areas. Clearing the field marks that no switch is
        /// pending.
        /// </summary>
        private static IEnumerator SwitchRoomCoroutine(int roomId, List<int> roomsToObserve, List<int> nearbyAreas)
        {
            yield return CoroutinesUtil.GetWaitForSeconds(EventSettings.DelayHandleRoom);
            
            PhotonChatService.HandleRoomChanged(roomId, roomsToObserve);
            PhotonPunService.HandleRoomChanged(roomId, nearbyAreas);
            
            _coroutineSwitchRoom = null;
        }

        #endregion

        #region Init

        private static void InitNavigationHandlers()
        {
            NavigationModule.OnAreaChanged += HandleAreaChanged;
            NavigationModule.OnRoomChanged += HandleRoomChanged;
        }

        private static void InitNetworkHandlers()
        {
            // PUN delivers only user data here, while chat below carries shared, activity and user
            // data.
            PhotonPunService.DataEvents.AddAbstractHandler<ServerUserData>(UsersModel.Handle);
            PhotonPunService.DataEvents.AddAbstractHandler<SessionUserData>(UsersModel.Handle);
        }

        private static void InitChatHandlers()
        {
            // Routes incoming chat data by category: shared to SharedModel, activity to
            // ActivitiesModel and user to UsersModel, each for both server and session variants.
            PhotonChatService.DataEvents.AddAbstractHandler<ServerSharedData>(SharedModel.Handle);
            PhotonChatService.DataEvents.AddAbstractHandler<SessionSharedData>(SharedModel.Handle);
            PhotonChatService.DataEvents.AddAbstractHandler<ServerActivityData>(ActivitiesModel.Handle);
            PhotonChatService.DataEvents.AddAbstractHandler<SessionActivityData>(ActivitiesModel.Handle);
            PhotonChatService.DataEvents.AddAbstractHandler<ServerUserData>(UsersModel.Handle);
            PhotonChatService.DataEvents.AddAbstractHandler<SessionUserData>(UsersModel.Handle);
        }
        
        private static void InitModelsHandlers()
        {
            SharedModel.DataEvents.AddHandler<EventSettingsData>(EventSettingsHandler);
        }

        #endregion

        #region Services 
        
        /// <summary>
        /// The Photon AppVersion joins a fixed prefix, the app version and the event id. Photon
        /// only matches clients with equal AppVersion, so different builds or events stay apart.
        /// Web builds use secure WebSockets because browsers cannot use raw UDP.
        /// </summary>
        private static void UpdatePhotonSettings()
        {
            var photonSettings = Photon.Pun.PhotonNetwork.PhotonServerSettings.AppSettings;
            var version = "selviVio_" + Values.AppVersion + "_" + SharedModel.EventIdAsString;
            
            photonSettings.AppVersion = version;
            photonSettings.Protocol = ApplicationUtil.IsWebBuild ?
                ExitGames.Client.Photon.ConnectionProtocol.WebSocketSecure :
                ExitGames.Client.Photon.ConnectionProtocol.Udp;
        }

        /// <summary>
        /// This coroutine is not tracked in Routines. It ends once server time arrives or the
        /// routines flag is cleared.
        /// </summary>
        private static void StartOnceRoutines()
        {
            Instance.StartCoroutine(RequestServerTimeRoutine());
        }
        
        #endregion

        #region Routines
        
        /// <summary>
        /// The loop condition shared by every routine. Clearing it ends each loop at its next
        /// check.
        /// </summary>
        private static bool AreRoutinesStarted { get; set; }

        /// <summary>
        /// Intervals and delays are read through this on every wait, so updated event settings take
        /// effect on the next iteration.
        /// </summary>
        private static EventSettingsData EventSettings => SharedModel.EventSettings;

        private static void StartPermanentRoutines()
        {
            AreRoutinesStarted = true;
            
            Routines.Add(Instance.StartCoroutine(KeepConnectionRoutine()));
            Routines.Add(Instance.StartCoroutine(UserPingRoutine()));
            Routines.Add(Instance.StartCoroutine(RequestPermanentlyRoutine()));
        }

        private static void StopPermanentRoutines()
        {
            foreach (var routine in Routines) Instance.StopCoroutine(routine);
            Routines.Clear();
            AreRoutinesStarted = false;
        }
        
        /// <summary>
        /// At most one service connects per tick, in the order PUN, Chat, Voice. If Chat and Voice
        /// both need it, Chat connects now and Voice on a later tick. isConnecting is computed
        /// before any Connect call, so it reflects the state found at the start of the tick.
        /// </summary>
        private static IEnumerator KeepConnectionRoutine()
        {
            while (AreRoutinesStarted)
            {
                var isConnecting = PhotonPunService.NeedToConnect || PhotonChatService.NeedToConnect || PhotonVoiceService.NeedToConnect;
                
                if (PhotonPunService.NeedToConnect)
                {
                    PhotonPunService.Connect();
                }
                else if (PhotonChatService.NeedToConnect)
                {
                    PhotonChatService.Connect();
                }
                else if (PhotonVoiceService.NeedToConnect)
                {
                    PhotonVoiceService.Connect();
                }
                
                EnsureConnectingState(isConnecting);
                
                yield return CoroutinesUtil.GetWaitForSeconds(EventSettings.KeepConnectionInterval);
            }
        }
        
        /// <summary>
        /// Refreshes the shared UserPingData singleton with the current user's state, then
        /// broadcasts it as a hidden public chat message every UserPingInterval seconds.
        /// </summary>
        private static IEnumerator UserPingRoutine()
        {
            while (AreRoutinesStarted)
            {
                UserPingData.Instance.Avatar = UsersModel.CurrentAvatar;
                UserPingData.Instance.Badge = UsersModel.CurrentBadge;
                UserPingData.Instance.PlayerRoles = UsersModel.CurrentPlayerRoles;
                UserPingData.Instance.RoomArea = UsersModel.CurrentRoomArea;
                UserPingData.Instance.Sit = UsersModel.CurrentSitData;
                UserPingData.Instance.UniversalSession = UsersModel.CurrentUniversalSession;
                UserPingData.Instance.VoiceChat = UsersModel.CurrentCommunication;

                PhotonChatService.SendHiddenPublic(UserPingData.Instance);

                yield return CoroutinesUtil.GetWaitForSeconds(EventSettings.UserPingInterval);
            }
        }
        
        private static IEnumerator RequestServerTimeRoutine()
        {
            while (!FirebaseService.WasServerTimeReceived && AreRoutinesStarted)
            {
                FirebaseService.RequestServerTime();
                yield return CoroutinesUtil.GetWaitForSeconds(RequestServerTimeInterval);
            }
        }

        /// <summary>
        /// Counts ticks from 1, each after waiting RequestServerInterval seconds, and runs a
        /// request when the tick number divides evenly by its Interval's numeric value. A value of
        /// 3 would fire on ticks 3, 6 and 9. The first tick comes only after one full wait.
        /// </summary>
        private static IEnumerator RequestPermanentlyRoutine()
        {
            for (var i = 1; i < int.MaxValue && AreRoutinesStarted; i++)
            {
                yield return CoroutinesUtil.GetWaitForSeconds(EventSettings.RequestServerInterval);

                foreach (var permanentlyData in PermanentlyRequests)
                {
                    if (i % (int)permanentlyData.Interval == 0)
                    {
                        permanentlyData.RequestAction();
                    }
                }
            }
        }

        #endregion
        
        #region Communication Helpers

        /// <summary>
        /// Swaps only when the vendor in event settings maps to a different backend than the
        /// current Voice.
        /// </summary>
        private static void EnsureVoiceCommunication()
        {
            var communication = GetVoiceCommunication();
            if (communication != Voice) ChangeCommunication(communication);
        }
        
        /// <summary>
        /// As async void, the caller does not wait for it. Voice is paused, the backend reference
        /// swapped, and the pause lifted after DelayMsChangeCommunication milliseconds.
        /// </summary>
        private static async void ChangeCommunication(IVoiceCommunication voice)
        {
            CommunicationModel.EnterPauseMode(CommunicationPauseMode.Voice);
            
            Voice = voice;
            
            await UniTask.Delay(DelayMsChangeCommunication);
            
            CommunicationModel.ExitPauseMode();
        }
        
        /// <summary>
        /// Any vendor value other than Agora or PhotonVoice maps to null, which
        /// EnsureVoiceCommunication then assigns to Voice if it differs.
        /// </summary>
        private static IVoiceCommunication GetVoiceCommunication()
        {
            var vendor = (VoiceCommunicationVendor) EventSettings.VoiceCommunication;

            return vendor switch
            {
                VoiceCommunicationVendor.Agora => AgoraService.Instance,
                VoiceCommunicationVendor.PhotonVoice => PhotonVoiceService.Instance,
                _ => null,
            };
        }
        
        #endregion
    }
}
