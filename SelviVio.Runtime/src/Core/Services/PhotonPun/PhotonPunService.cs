/*
 * Static front end to Photon PUN for connecting, joining rooms by numeric id, tracking the user
 * ids in the current room and instantiating network prefabs. The scene instance registers for
 * Photon callbacks while it is enabled. Those callbacks drain the static queues of pending connect
 * and join actions, rebuild the room's player list, and turn player custom properties into
 * SerializedData dispatched on a shared event bus. A join request is handled by client state:
 * leave the current room first, join at once, retry after a pending join, or wait for the
 * master-server connection.
 */
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Patterns.EventBus;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data;
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using PrinoNo.CoreLib.Runtime.Data;
using Photon.Pun;
using Photon.Realtime;
using PrinoNo.AssFramework.Runtime.Core.Services;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Services.PhotonPun.Model.Utils;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Core.Services.PhotonPun
{
    public class PhotonPunService : BaseMonoService<PhotonPunService>, IConnectionCallbacks, IMatchmakingCallbacks,
        IInRoomCallbacks
    {
        public enum PrefabIdKind
        {
            NetworkCharacter,
            MyLocalCharacter,
            OtherLocalCharacter
        }

        /// <summary>
        /// Raised after a join with the room id and the user ids already present; the list argument
        /// is the service's own player list.
        /// </summary>
        public static event Action<int, List<int>> OnRoomJoined = delegate { };
        /// <summary>
        /// Raised only for players who enter after the join; players present at join time are
        /// reported through OnRoomJoined instead.
        /// </summary>
        public static event Action<int> OnPlayerAdded = delegate { };
        public static event Action OnNumPlayersInGame = delegate { };

        private static int _roomId;
        private static readonly EventBus<SerializedData> EventBus = new();
        /// <summary>
        /// Actions waiting for the next master-server connection; they run and are cleared in
        /// OnConnectedToMaster and are dropped on disconnect.
        /// </summary>
        private static readonly List<Action> OnConnectedToMaster = new();
        /// <summary>
        /// Success and fail callbacks of pending room joins, settled by the join callbacks and
        /// dropped on disconnect.
        /// </summary>
        private static readonly List<SuccessFailActions> OnJoinRoom = new();
        private static readonly List<int> RoomPlayerIds = new();
        /// <summary>
        /// The last requested interest groups, kept so OnJoinedRoom can apply them to a room joined
        /// later.
        /// </summary>
        private static byte[] _interestGroups;

        public static IEventBusHandling<SerializedData> DataEvents => EventBus;
        public static bool NeedToConnect => !PhotonNetwork.IsConnected;
        public static int NumPlayersInGame { get; private set; }

        [SerializeField] private List<PrefabIdPair> _prefabIdPairs;


        private static bool IsInRoom => PhotonNetwork.InRoom;


        private void OnEnable()
        {
            PhotonNetwork.AddCallbackTarget(this);
        }

        private void OnDisable()
        {
            PhotonNetwork.RemoveCallbackTarget(this);
        }


        public static void Init()
        {
            // Installs the custom pool unless one is already in place, so repeated calls keep the
            // same instance.
            if (PhotonNetwork.PrefabPool == null || PhotonNetwork.PrefabPool is not PrefabPool)
            {
                PhotonNetwork.PrefabPool = new PrefabPool();
            }
        }

        public static void Connect()
        {
            PhotonNetwork.LocalPlayer.SetCustomProperties(PropertiesUtil.InitPropertiesFromUsersModel());
            // Other clients read this id back with int.Parse from Player.UserId, so it has to be a
            // decimal number; PublishUserId in JoinRoomImpl makes it visible to them.
            PhotonNetwork.AuthValues = new AuthenticationValues { UserId = UsersModel.CurrentUserIdAsString };
            PhotonNetwork.ConnectUsingSettings();
        }

        public static void Disconnect()
        {
            PhotonNetwork.Disconnect();
        }

        public static void LeaveRoomIfCan()
        {
            if (PhotonNetwork.InRoom) LeaveRoom();
        }


        public static void Instantiate(PrefabIdKind prefabIdKind, Pose pose)
        {
            // The enum name is the prefab id, for example NetworkCharacter, which PrefabPool maps
            // back to a prefab through GetPrefab.
            PhotonNetwork.Instantiate(prefabIdKind.ToString(), pose.position, pose.rotation);
        }

        public static void CleanAllInstantiated()
        {
            PhotonNetwork.DestroyAll(true);
        }

        public static void HandleAreaChanged(List<int> nearbyAreas)
        {
            // Area numbers are cast to bytes, so only 0 to 255 keep their value; 300 would become
            // 44.
            SetInterestGroups(nearbyAreas.ConvertAll(i => (byte)i).ToArray());
        }

        public static void HandleRoomChanged(int roomId, List<int> nearbyAreas)
        {
            // After a successful join the nearby areas become the interest groups; a failed join
            // disconnects.
            JoinRoom(roomId, () => HandleAreaChanged(nearbyAreas), Disconnect);
        }

        public static void UpdateServerUserStored(Libs.SerializationLib.Model.Data.Stored.User.ServerUserData data)
        {
            UpdateUserStored(data, PropertiesUtil.GetServerPropertyName);
        }

        public static void UpdateSessionUserStored(Libs.SerializationLib.Model.Data.Stored.User.SessionUserData data)
        {
            UpdateUserStored(data, PropertiesUtil.GetSessionPropertyName);
        }


        private static void JoinRoom(int roomId, Action onSuccess, Action onFail)
        {
            // Already in a room: leave first, and join from the leave's success path.
            if (PhotonNetwork.InRoom)
            {
                LeaveRoom(delegate { JoinRoomImpl(roomId, onSuccess, onFail); }, onFail);
                return;
            }

            if (PhotonNetwork.IsConnectedAndReady)
            {
                JoinRoomImpl(roomId, onSuccess, onFail);
                return;
            }

            // A join is still in progress: any pending join callbacks are replaced by one that
            // re-runs JoinRoom once that join succeeds, so the newer room is requested afterwards,
            // and a failure goes to onFail.
            if (PhotonNetwork.NetworkClientState == ClientState.Joining)
            {
                OnJoinRoom.Clear();
                OnJoinRoom.Add(new SuccessFailActions(() => JoinRoom(roomId, onSuccess, onFail), onFail));
            }
            else
            {
                // Not ready yet, for example still connecting: the join runs when the
                // master-server connection is reported, and clearing keeps only the latest
                // request.
                OnConnectedToMaster.Clear();
                OnConnectedToMaster.Add(() => JoinRoomImpl(roomId, onSuccess, onFail));
            }
        }


        private static void LeaveRoom(Action onSuccess = null, Action onFail = null)
        {
            // onSuccess is queued so it runs on the next OnConnectedToMaster, which follows
            // leaving a room.
            OnConnectedToMaster.Add(onSuccess);
            PhotonNetwork.LeaveRoom(true).HandleResult(OnConnectedToMaster, onSuccess, onFail);
        }

        private static void UpdateUserStored(Libs.SerializationLib.Model.Data.Stored.User.UserStoredData data,
            Converter<int, string> converter)
        {
            // Only the current user's own data is published; data of other users is ignored.
            if (data.UserId != UsersModel.CurrentUserId) return;
            Hashtable properties = new()
            {
                { converter(data.DataId), SerializedData.Serialize(data) }
            };
            // In a room, the changed properties come back through OnPlayerPropertiesUpdate, where
            // HandleUserProperties dispatches them on the event bus.
            PhotonNetwork.SetPlayerCustomProperties(properties);
        }


        private static void DispatchRoomJoined()
        {
            OnRoomJoined.SafeInvoke(_roomId, RoomPlayerIds);
        }

        private static void DispatchPlayerAdded(int userId)
        {
            OnPlayerAdded.SafeInvoke(userId);
        }

        private static void DispatchNumPlayersInGame(int num)
        {
            // Stored before the event so handlers can read the new NumPlayersInGame.
            NumPlayersInGame = num;
            OnNumPlayersInGame.SafeInvoke();
        }


        void IMatchmakingCallbacks.OnJoinRandomFailed(short returnCode, string message)
        {
        }

        void IMatchmakingCallbacks.OnLeftRoom()
        {
            // The player list is emptied on leaving, so ids from the old room do not carry over.
            ClearPlayers();
        }

        void IMatchmakingCallbacks.OnFriendListUpdate(List<FriendInfo> friendList)
        {
        }

        void IMatchmakingCallbacks.OnCreatedRoom()
        {
        }

        void IMatchmakingCallbacks.OnCreateRoomFailed(short returnCode, string message)
        {
            OnJoinRoom.SafeInvokeFailAndClear();
        }

        void IMatchmakingCallbacks.OnJoinRoomFailed(short returnCode, string message)
        {
            OnJoinRoom.SafeInvokeFailAndClear();
        }


        void IConnectionCallbacks.OnDisconnected(DisconnectCause cause)
        {
            // Pending connect and join actions are dropped without being invoked, so none of them
            // fire after a disconnect, including their fail callbacks.
            OnConnectedToMaster.Clear();
            OnJoinRoom.Clear();
        }

        void IConnectionCallbacks.OnRegionListReceived(RegionHandler regionHandler)
        {
        }

        void IConnectionCallbacks.OnCustomAuthenticationResponse(Dictionary<string, object> data)
        {
        }

        void IConnectionCallbacks.OnCustomAuthenticationFailed(string debugMessage)
        {
        }

        void IMatchmakingCallbacks.OnJoinedRoom()
        {
            // Room names are numeric ids as built by RoomUtil, so this parse gives back the id
            // requested in JoinRoomImpl.
            _roomId = RoomUtil.GetRoomId(PhotonNetwork.CurrentRoom.Name);
            // Reapplies groups chosen before or during the join, because SetInterestGroups only
            // contacts Photon while in a room.
            SetInterestGroups(_interestGroups);
            // Players already present are added without per-player events; DispatchRoomJoined then
            // reports them all at once.
            AddCurrentRoomPlayers();
            DispatchRoomJoined();
            // Success callbacks run last, so they see the room id, groups and player list already
            // set.
            OnJoinRoom.SafeInvokeSuccessAndClear();
        }

        void IInRoomCallbacks.OnPlayerEnteredRoom(Player newPlayer)
        {
            HandleUserProperties(newPlayer.CustomProperties);
            // The contains check skips a user id that is already in the list.
            AddPlayerIfNotYet(newPlayer.CustomProperties, int.Parse(newPlayer.UserId));
        }

        void IInRoomCallbacks.OnPlayerLeftRoom(Player otherPlayer)
        {
            RemovePlayerIfExist(int.Parse(otherPlayer.UserId));
        }

        void IConnectionCallbacks.OnConnected()
        {
        }

        void IConnectionCallbacks.OnConnectedToMaster()
        {
            // Queued joins and leave callbacks run here; the count published afterwards is PUN's
            // total of players online.
            OnConnectedToMaster.SafeInvokeAndClear();
            DispatchNumPlayersInGame(PhotonNetwork.CountOfPlayers);
        }

        void IInRoomCallbacks.OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
        {
        }

        void IInRoomCallbacks.OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps)
        {
            HandleUserProperties(changedProps);
        }

        void IInRoomCallbacks.OnMasterClientSwitched(Player newMasterClient)
        {
        }
        

        private static void AddCurrentRoomPlayers()
        {
            ClearPlayers();
            foreach (Player player in PhotonNetwork.CurrentRoom.Players.Values)
                AddPlayer(player.CustomProperties, int.Parse(player.UserId), false);
        }

        private static void AddPlayerIfNotYet(Hashtable properties, int userId)
        {
            if (!RoomPlayerIds.Contains(userId))
                AddPlayer(properties, userId);
        }

        private static void AddPlayer(Hashtable properties, int userId, bool toDispatch = true)
        {
            HandleUserProperties(properties);
            RoomPlayerIds.Add(userId);
            if (toDispatch) DispatchPlayerAdded(userId);
        }

        private static void RemovePlayerIfExist(int userId)
        {
            if (RoomPlayerIds.Contains(userId))
                RemovePlayer(userId);
        }

        private static void RemovePlayer(int userId)
        {
            RoomPlayerIds.Remove(userId);
        }

        private static void ClearPlayers()
        {
            RoomPlayerIds.Clear();
        }


        private static void JoinRoomImpl(int roomId, Action onSuccess, Action onFail)
        {
            OnJoinRoom.Add(new SuccessFailActions(onSuccess, onFail));
            string roomName = RoomUtil.GetRoomName(roomId);
            RoomOptions roomOptions = new() { PublishUserId = true };
            // OnJoinRoom[^1] is the entry added just above.
            PhotonNetwork.JoinOrCreateRoom(roomName, roomOptions, TypedLobby.Default)
                .HandleResult(OnJoinRoom, OnJoinRoom[^1], onFail);
        }

        private static void SetInterestGroups(params byte[] groups)
        {
            _interestGroups = groups;
            // An empty remove list makes Photon drop every current group before adding these, so
            // the new set replaces the old one instead of merging with it.
            if (IsInRoom) PhotonNetwork.SetInterestGroups(Array.Empty<byte>(), groups);
        }


        private static void HandleUserProperties(Hashtable hashtable)
        {
            HandleProperties(DataIds.ServerUserIds, hashtable, PropertiesUtil.GetServerPropertyName);
            HandleProperties(DataIds.SessionUserIds, hashtable, PropertiesUtil.GetSessionPropertyName);
        }

        private static void HandleProperties(int[] dataIds, Hashtable hashtable, Converter<int, string> converter)
        {
            foreach (int dataId in dataIds)
            {
                string propertyName = converter(dataId);
                // Keys missing from the table are skipped, so a partial update dispatches only the
                // data it carries.
                if (!hashtable.TryGetValue(propertyName, out object obj)) continue;
                SerializedData serializedData = SerializedData.Deserialize(obj);
                // Values that do not deserialize are skipped.
                if (serializedData != null) EventBus.Dispatching.Dispatch(serializedData);
            }
        }


        private class PrefabPool : IPunPrefabPool
        {
            GameObject IPunPrefabPool.Instantiate(string prefabId, Vector3 position, Quaternion rotation)
            {
                // Called by Photon on each client that creates the object; the prefab comes from
                // the service instance's serialized pairs.
                return Instantiate(GetPrefab(prefabId), position, rotation);
            }

            void IPunPrefabPool.Destroy(GameObject gameObject)
            {
                Destroy(gameObject);
            }
        }

        [Serializable]
        private class PrefabIdPair
        {
            public GameObject _prefab;
            public PrefabIdKind _prefabIdKind;
        }
        public static GameObject GetPrefab(PrefabIdKind prefabIdKind)
        {
            return GetPrefab(prefabIdKind.ToString());
        }

        private static GameObject GetPrefab(string prefabId)
        {
            // Needs the service instance and a pair whose enum name matches prefabId; the first
            // matching pair is used.
            return Instance._prefabIdPairs.Find(p => p._prefabIdKind.ToString() == prefabId)._prefab;
        }
    }
}
