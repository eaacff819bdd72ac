// Stand-in for Photon PUN (Photon.Pun): PhotonNetwork over one loopback Photon.Realtime client (this client alone),
// networked instantiation through the prefab pool (objects are cleaned up when the room is left), PhotonView and
// the serialization stream. PhotonNetwork.Reset is stand-in only: it starts every Photon stand-in clean.
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public enum ViewSynchronization { Off, UnreliableOnChange }

    public interface IPunObservable
    {
        void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
    }

    public interface IPunPrefabPool
    {
        GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);
        void Destroy(GameObject gameObject);
    }

    public struct PhotonMessageInfo
    {
    }

    public class PhotonStream
    {
        readonly List<object> data = new List<object>();
        int readIndex;

        public PhotonStream(bool write, object[] incomingData)
        {
            IsWriting = write;
            if (incomingData != null) data.AddRange(incomingData);
        }

        public bool IsWriting { get; }

        public void SendNext(object obj)
        {
            if (!IsWriting) { Debug.LogError("PhotonStream: SendNext on a reading stream."); return; }
            data.Add(obj);
        }

        public object ReceiveNext()
        {
            if (IsWriting) { Debug.LogError("PhotonStream: ReceiveNext on a writing stream."); return null; }
            // Reading past the written items gives null here. PUN's ReceiveNext indexes its data
            // directly and throws instead.
            return readIndex < data.Count ? data[readIndex++] : null;
        }

        public object[] ToArray() { return data.ToArray(); }
    }

    public class PhotonView : MonoBehaviour
    {
        public ViewSynchronization Synchronization = ViewSynchronization.UnreliableOnChange;
        public List<Component> ObservedComponents = new List<Component>();
        internal int ownerActorNr;

        public bool IsMine => ownerActorNr == 0 || ownerActorNr == PhotonNetwork.LocalPlayer.ActorNumber;
        // The interest group its updates go to; held only, as this client alone receives them.
        public byte Group { get; set; }

        public Player Owner
        {
            get
            {
                // A scene view belongs to the master client, which is this client alone.
                if (ownerActorNr == 0) return PhotonNetwork.InRoom ? PhotonNetwork.LocalPlayer : null;
                if (ownerActorNr == PhotonNetwork.LocalPlayer.ActorNumber) return PhotonNetwork.LocalPlayer;
                return PhotonNetwork.CurrentRoom?.GetPlayer(ownerActorNr);
            }
        }
    }

    public class ServerSettings
    {
        public AppSettings AppSettings = new AppSettings();
    }

    public static class PhotonNetwork
    {
        static LoadBalancingClient client = NewClient();
        static readonly List<GameObject> instantiated = new List<GameObject>();
        static readonly HashSet<byte> interestGroups = new HashSet<byte>();

        public static ServerSettings PhotonServerSettings { get; private set; } = new ServerSettings();
        public static IPunPrefabPool PrefabPool { get; set; }

        public static AuthenticationValues AuthValues
        {
            get { return client.AuthValues; }
            set { client.AuthValues = value; }
        }

        public static Player LocalPlayer => client.LocalPlayer;
        public static Room CurrentRoom => client.CurrentRoom;
        public static ClientState NetworkClientState => client.State;
        public static bool IsConnected => client.IsConnected;
        public static bool IsConnectedAndReady => client.IsConnectedAndReady;
        public static bool InRoom => client.InRoom;
        /// <summary>
        /// These counts cover only this client. PUN reports the master server's player statistics
        /// for the whole application.
        /// </summary>
        public static int CountOfPlayers => client.IsConnectedAndReady ? 1 : 0;
        public static int CountOfPlayersInRooms => client.InRoom ? 1 : 0;
        public static int CountOfPlayersOnMaster => client.IsConnectedAndReady && !client.InRoom ? 1 : 0;

        public static void AddCallbackTarget(object target) { client.AddCallbackTarget(target); }
        public static void RemoveCallbackTarget(object target) { client.RemoveCallbackTarget(target); }

        public static bool ConnectUsingSettings() { return client.Connect(PhotonServerSettings.AppSettings); }
        public static void Disconnect() { client.Disconnect(); }

        public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
        {
            return client.OpJoinOrCreateRoom(new EnterRoomParams { RoomName = roomName, RoomOptions = roomOptions });
        }

        public static bool LeaveRoom(bool becomeInactive = true) { return client.OpLeaveRoom(becomeInactive); }

        public static bool SetPlayerCustomProperties(Hashtable customProperties)
        {
            return LocalPlayer.SetCustomProperties(customProperties);
        }

        // A null array changes nothing; an empty disable array leaves every group.
        public static void SetInterestGroups(byte[] disableGroups, byte[] enableGroups)
        {
            if (disableGroups != null)
            {
                if (disableGroups.Length == 0) interestGroups.Clear();
                foreach (byte group in disableGroups) interestGroups.Remove(group);
            }
            if (enableGroups != null)
                foreach (byte group in enableGroups) interestGroups.Add(group);
        }

        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation)
        {
            if (!InRoom)
            {
                Debug.LogError("PhotonNetwork.Instantiate of " + prefabName + " needs the client in a room, but it is " + client.State + ".");
                return null;
            }
            // A missing pool is an error here. In PUN, PrefabPool falls back to a DefaultPool that
            // loads prefabs from Resources.
            if (PrefabPool == null)
            {
                Debug.LogError("PhotonNetwork.Instantiate of " + prefabName + ": no PrefabPool is set.");
                return null;
            }
            var go = PrefabPool.Instantiate(prefabName, position, rotation);
            if (go == null) return null;
            foreach (var view in go.GetComponentsInChildren<PhotonView>(true)) view.ownerActorNr = LocalPlayer.ActorNumber;
            instantiated.Add(go);
            if (!go.activeSelf) go.SetActive(true);
            return go;
        }

        /// <summary>
        /// localOnly is ignored here. In PUN, false also removes the objects for everyone in the
        /// room and requires the master client.
        /// </summary>
        public static void DestroyAll(bool localOnly)
        {
            var all = instantiated.ToArray();
            instantiated.Clear();
            foreach (var go in all)
            {
                if (go == null) continue;
                if (PrefabPool != null) PrefabPool.Destroy(go);
                else Object.Destroy(go);
            }
        }

        public static void Reset()
        {
            LoadBalancingClient.ResetAll();
            Photon.Chat.ChatClient.ResetServer();
            client = NewClient();
            instantiated.Clear();
            interestGroups.Clear();
            PrefabPool = null;
            PhotonServerSettings = new ServerSettings();
        }

        static LoadBalancingClient NewClient()
        {
            return new LoadBalancingClient { LeftRoomCleanup = () => DestroyAll(true) };
        }
    }
}
