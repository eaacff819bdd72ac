// Stand-in for Photon Realtime (Photon.Realtime), the game's server client: a loopback server where this client is
// alone. Connecting, joining (join-or-create always creates, since rooms close when empty), leaving and disconnecting
// change the state at once and answer through the registered callback targets on the engine's next frame
// (UnityEngine.EngineLoop.FrameUpdate); player properties set in a room come back the same way.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;

namespace Photon.Realtime
{
    /// <summary>
    /// Holds only part of Photon Realtime's client states: the name-server, authentication, lobby
    /// and game-server states are absent. As a result, leaving a room here passes straight from
    /// Leaving to ConnectingToMasterServer.
    /// </summary>
    public enum ClientState
    {
        PeerCreated,
        ConnectingToMasterServer,
        ConnectedToMasterServer,
        Joining,
        Joined,
        Leaving,
        Disconnecting,
        Disconnected,
    }

    /// <summary>
    /// The client here gives DisconnectByClientLogic on every disconnect. Photon Realtime's
    /// DisconnectCause also covers timeouts, refusals and server-side disconnects.
    /// </summary>
    public enum DisconnectCause { None, DisconnectByClientLogic }

    public interface IConnectionCallbacks
    {
        void OnConnected();
        void OnConnectedToMaster();
        void OnDisconnected(DisconnectCause cause);
        /// <summary>
        /// Nothing here ever calls OnRegionListReceived or the two custom authentication callbacks.
        /// Photon Realtime calls OnRegionListReceived once it gets the region list from the name
        /// server.
        /// </summary>
        void OnRegionListReceived(RegionHandler regionHandler);
        void OnCustomAuthenticationResponse(Dictionary<string, object> data);
        void OnCustomAuthenticationFailed(string debugMessage);
    }

    public interface IMatchmakingCallbacks
    {
        void OnFriendListUpdate(List<FriendInfo> friendList);
        void OnCreatedRoom();
        void OnCreateRoomFailed(short returnCode, string message);
        void OnJoinedRoom();
        void OnJoinRoomFailed(short returnCode, string message);
        void OnJoinRandomFailed(short returnCode, string message);
        void OnLeftRoom();
    }

    public interface IInRoomCallbacks
    {
        void OnPlayerEnteredRoom(Player newPlayer);
        void OnPlayerLeftRoom(Player otherPlayer);
        void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged);
        void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps);
        void OnMasterClientSwitched(Player newMasterClient);
    }

    public class RegionHandler
    {
    }

    public class FriendInfo
    {
    }

    public class AppSettings
    {
        public string AppIdChat;
        public string AppVersion;
        public ConnectionProtocol Protocol = ConnectionProtocol.Udp;
    }

    public class AuthenticationValues
    {
        public AuthenticationValues() { }
        public AuthenticationValues(string userId) { UserId = userId; }
        public string UserId { get; set; }
    }

    public class TypedLobby
    {
        public static readonly TypedLobby Default = new TypedLobby();
    }

    public class RoomOptions
    {
        public bool IsVisible { get; set; } = true;
        public bool PublishUserId { get; set; }
    }

    public class EnterRoomParams
    {
        public string RoomName;
        public RoomOptions RoomOptions;
    }

    public class Player
    {
        readonly LoadBalancingClient client;

        internal Player(LoadBalancingClient client) { this.client = client; }

        public int ActorNumber { get; internal set; } = -1;
        public string UserId { get; internal set; }
        public string NickName { get; set; } = string.Empty;
        public bool IsLocal => client.LocalPlayer == this;
        public Hashtable CustomProperties { get; } = new Hashtable();

        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            if (propertiesToSet == null || propertiesToSet.Count == 0) return false;
            var changes = new Hashtable();
            foreach (var pair in propertiesToSet) changes[pair.Key] = pair.Value;
            if (!client.InRoom)
            {
                CustomProperties.MergeChanges(changes);
                return true;
            }
            // In a room the change goes to the server, which sends it back to everyone in the room (here: this client).
            var room = client.CurrentRoom;
            client.Schedule(() =>
            {
                CustomProperties.MergeChanges(changes);
                if (client.InRoom && client.CurrentRoom == room)
                    client.Callback<IInRoomCallbacks>(c => c.OnPlayerPropertiesUpdate(this, changes));
            });
            return true;
        }
    }

    public class Room
    {
        internal Room(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public Dictionary<int, Player> Players { get; } = new Dictionary<int, Player>();

        public Player GetPlayer(int id)
        {
            Player player;
            return Players.TryGetValue(id, out player) ? player : null;
        }
    }

    public class LoadBalancingClient
    {
        static readonly List<LoadBalancingClient> busy = new List<LoadBalancingClient>();

        static LoadBalancingClient()
        {
            EngineLoop.FrameUpdate += ServiceAll;
        }

        readonly List<object> targets = new List<object>();
        readonly List<KeyValuePair<int, Action>> steps = new List<KeyValuePair<int, Action>>();
        ClientState state = ClientState.PeerCreated;
        internal Action LeftRoomCleanup;

        public LoadBalancingClient()
        {
            LocalPlayer = new Player(this);
        }

        public event Action<ClientState, ClientState> StateChanged;

        public ClientState State
        {
            get { return state; }
            private set
            {
                if (state == value) return;
                var previous = state;
                state = value;
                try { StateChanged?.Invoke(previous, value); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        public AuthenticationValues AuthValues { get; set; }

        public string UserId
        {
            get { return AuthValues?.UserId; }
            set
            {
                if (AuthValues == null) AuthValues = new AuthenticationValues();
                AuthValues.UserId = value;
            }
        }

        public Player LocalPlayer { get; }
        public Room CurrentRoom { get; private set; }
        public bool IsConnected => State != ClientState.PeerCreated && State != ClientState.Disconnected;
        public bool IsConnectedAndReady => State == ClientState.ConnectedToMasterServer || State == ClientState.Joined;
        public bool InRoom => State == ClientState.Joined && CurrentRoom != null;

        public void AddCallbackTarget(object target)
        {
            if (target != null && !targets.Contains(target)) targets.Add(target);
        }

        public void RemoveCallbackTarget(object target)
        {
            targets.Remove(target);
        }

        internal bool Connect(AppSettings settings)
        {
            if (settings == null)
            {
                Debug.LogError("Photon: connecting needs AppSettings.");
                return false;
            }
            if (IsConnected)
            {
                Debug.LogWarning("Photon: Connect() called while the client is " + State + ".");
                return false;
            }
            State = ClientState.ConnectingToMasterServer;
            Schedule(() =>
            {
                if (string.IsNullOrEmpty(UserId)) UserId = Guid.NewGuid().ToString();
                LocalPlayer.UserId = UserId;
                State = ClientState.ConnectedToMasterServer;
                Callback<IConnectionCallbacks>(c => c.OnConnected());
                Callback<IConnectionCallbacks>(c => c.OnConnectedToMaster());
            });
            return true;
        }

        public void Disconnect()
        {
            if (!IsConnected || State == ClientState.Disconnecting) return;
            steps.Clear();
            State = ClientState.Disconnecting;
            Schedule(() =>
            {
                bool wasInRoom = CurrentRoom != null;
                ClearRoom();
                State = ClientState.Disconnected;
                if (wasInRoom) Callback<IMatchmakingCallbacks>(c => c.OnLeftRoom());
                Callback<IConnectionCallbacks>(c => c.OnDisconnected(DisconnectCause.DisconnectByClientLogic));
            });
        }

        /// <summary>
        /// enterRoomParams.RoomOptions is never read here. Photon Realtime sends the options to the
        /// server when it creates the room.
        /// </summary>
        public bool OpJoinOrCreateRoom(EnterRoomParams enterRoomParams)
        {
            if (State != ClientState.ConnectedToMasterServer)
            {
                Debug.LogError("Photon: joining a room needs the client connected to the master server, but it is " + State + ".");
                return false;
            }
            string name = string.IsNullOrEmpty(enterRoomParams?.RoomName) ? Guid.NewGuid().ToString() : enterRoomParams.RoomName;
            State = ClientState.Joining;
            Schedule(() =>
            {
                CurrentRoom = new Room(name);
                LocalPlayer.ActorNumber = 1;
                CurrentRoom.Players[LocalPlayer.ActorNumber] = LocalPlayer;
                State = ClientState.Joined;
                Callback<IMatchmakingCallbacks>(c => c.OnCreatedRoom());
                Callback<IMatchmakingCallbacks>(c => c.OnJoinedRoom());
            });
            return true;
        }

        /// <summary>
        /// becomeInactive and sendAuthCookie are ignored here. In Photon Realtime, becomeInactive
        /// lets the player stay in the room as inactive and return later, if the room's player time
        /// to live allows it.
        /// </summary>
        public bool OpLeaveRoom(bool becomeInactive, bool sendAuthCookie = false)
        {
            if (!InRoom)
            {
                Debug.LogWarning("Photon: leaving a room needs the client in a room, but it is " + State + ".");
                return false;
            }
            State = ClientState.Leaving;
            Schedule(() =>
            {
                ClearRoom();
                State = ClientState.ConnectingToMasterServer;
                Callback<IMatchmakingCallbacks>(c => c.OnLeftRoom());
                Schedule(() =>
                {
                    State = ClientState.ConnectedToMasterServer;
                    Callback<IConnectionCallbacks>(c => c.OnConnectedToMaster());
                });
            });
            return true;
        }

        void ClearRoom()
        {
            if (CurrentRoom == null) return;
            CurrentRoom = null;
            LocalPlayer.ActorNumber = -1;
            try { LeftRoomCleanup?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal void Callback<T>(Action<T> call) where T : class
        {
            foreach (var target in targets.ToArray())
            {
                var callbacks = target as T;
                if (callbacks == null || !targets.Contains(target)) continue;
                try { call(callbacks); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        // Runs the step on the next frame's FrameUpdate (the current one when called between frames).
        internal void Schedule(Action step)
        {
            steps.Add(new KeyValuePair<int, Action>(Time.frameCount + (EngineLoop.inFrame ? 1 : 0), step));
            if (!busy.Contains(this)) busy.Add(this);
        }

        static void ServiceAll()
        {
            foreach (var client in busy.ToArray())
            {
                var due = client.steps.Where(s => s.Key <= Time.frameCount).ToList();
                foreach (var step in due)
                {
                    if (!client.steps.Remove(step)) continue;
                    step.Value();
                }
            }
            busy.RemoveAll(c => c.steps.Count == 0);
        }

        internal static void ResetAll()
        {
            busy.Clear();
        }
    }
}
