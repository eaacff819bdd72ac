// Stand-in for Photon Chat (Photon.Chat): ChatClient against an in-memory chat server shared by the clients of this
// process. Operations are sent and their answers delivered when the code calls ChatClient.Service(), as the real
// client does: subscribing answers OnSubscribed (then the asked-for channel history), a published message reaches
// every subscriber of the channel with the sender's user id, a private message reaches the sender and the target user.
// Messages travel as copies (through Protocol16), like over the wire.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Realtime;

namespace Photon.Chat
{
    public enum ChatState { Uninitialized, ConnectingToFrontEnd, ConnectedToFrontEnd, Disconnecting, Disconnected }

    public interface IChatClientListener
    {
        void DebugReturn(DebugLevel level, string message);
        void OnDisconnected();
        void OnConnected();
        void OnChatStateChange(ChatState state);
        void OnGetMessages(string channelName, string[] senders, object[] messages);
        void OnPrivateMessage(string sender, object message, string channelName);
        void OnSubscribed(string[] channels, bool[] results);
        void OnUnsubscribed(string[] channels);
        void OnStatusUpdate(string user, int status, bool gotMessage, object message);
        void OnUserSubscribed(string channel, string user);
        void OnUserUnsubscribed(string channel, string user);
    }

    public class ChannelCreationOptions
    {
        public bool PublishSubscribers { get; set; }
    }

    public class ChatPeer
    {
        internal ConnectionProtocol TransportProtocol;
    }

    public class ChatClient
    {
        const int MaxHistory = 100;

        sealed class StoredMessage
        {
            public int Id;
            public string Sender;
            public object Message;
        }

        // The chat server: connected clients and each channel's subscribers and history.
        static readonly List<ChatClient> connected = new List<ChatClient>();
        static readonly Dictionary<string, List<ChatClient>> subscribers = new Dictionary<string, List<ChatClient>>();
        static readonly Dictionary<string, List<StoredMessage>> history = new Dictionary<string, List<StoredMessage>>();
        static readonly Protocol16 wire = new Protocol16();

        readonly IChatClientListener listener;
        readonly List<Action> outgoing = new List<Action>();
        readonly List<Action> incoming = new List<Action>();
        readonly List<string> publicChannels = new List<string>();
        string userId;

        public ChatClient(IChatClientListener listener, ConnectionProtocol protocol = ConnectionProtocol.Udp)
        {
            this.listener = listener;
            chatPeer = new ChatPeer { TransportProtocol = protocol };
        }

        public ChatPeer chatPeer;
        public ChatState State { get; private set; } = ChatState.Uninitialized;
        public bool CanChat => State == ChatState.ConnectedToFrontEnd;
        /// <summary>
        /// Only stored here: queued operations run only inside Service. In Photon Chat, setting
        /// this to true lets a background thread send outgoing operations while Service still
        /// dispatches what arrives.
        /// </summary>
        public bool UseBackgroundWorkerForSending { get; set; }
        /// <summary>
        /// Only stored here, since this client keeps no per-channel message caches for it to limit.
        /// In Photon Chat, a value above zero caps how many messages each new channel keeps
        /// locally.
        /// </summary>
        public int MessageLimit { get; set; }

        public ConnectionProtocol TransportProtocol
        {
            get { return chatPeer.TransportProtocol; }
            set { chatPeer.TransportProtocol = value; }
        }

        public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
        {
            if (State != ChatState.Uninitialized && State != ChatState.Disconnected)
            {
                listener.DebugReturn(DebugLevel.WARNING, "Connect called while the chat client is " + State + ".");
                return false;
            }
            userId = string.IsNullOrEmpty(authValues?.UserId) ? Guid.NewGuid().ToString() : authValues.UserId;
            State = ChatState.ConnectingToFrontEnd;
            outgoing.Add(() =>
            {
                if (!connected.Contains(this)) connected.Add(this);
                incoming.Add(() =>
                {
                    SetState(ChatState.ConnectedToFrontEnd);
                    listener.OnConnected();
                });
            });
            return true;
        }

        public void Disconnect()
        {
            if (State == ChatState.Uninitialized || State == ChatState.Disconnected || State == ChatState.Disconnecting) return;
            State = ChatState.Disconnecting;
            outgoing.Clear();
            incoming.Clear();
            connected.Remove(this);
            foreach (var list in subscribers.Values) list.Remove(this);
            incoming.Add(() =>
            {
                publicChannels.Clear();
                SetState(ChatState.Disconnected);
                listener.OnDisconnected();
            });
        }

        public void Service()
        {
            var toSend = outgoing.ToArray();
            outgoing.Clear();
            foreach (var op in toSend) op();
            var toDeliver = incoming.ToArray();
            incoming.Clear();
            foreach (var delivery in toDeliver) delivery();
        }

        public bool CanChatInChannel(string channelName)
        {
            return CanChat && publicChannels.Contains(channelName);
        }

        /// <summary>
        /// creationOptions is ignored here, so OnUserSubscribed and OnUserUnsubscribed never
        /// arrive. In Photon Chat, PublishSubscribers makes the server report users joining and
        /// leaving the channel.
        /// </summary>
        public bool Subscribe(string channel, int lastMsgId = 0, int messagesFromHistory = -1, ChannelCreationOptions creationOptions = null)
        {
            if (!CanChat || string.IsNullOrEmpty(channel)) return false;
            outgoing.Add(() =>
            {
                if (!connected.Contains(this)) return;
                List<ChatClient> list;
                if (!subscribers.TryGetValue(channel, out list)) subscribers[channel] = list = new List<ChatClient>();
                if (!list.Contains(this)) list.Add(this);
                List<StoredMessage> stored;
                history.TryGetValue(channel, out stored);
                var sent = (stored ?? new List<StoredMessage>()).Where(m => m.Id > lastMsgId).ToList();
                if (messagesFromHistory >= 0 && sent.Count > messagesFromHistory) sent = sent.Skip(sent.Count - messagesFromHistory).ToList();
                var senders = sent.Select(m => m.Sender).ToArray();
                var messages = sent.Select(m => Copy(m.Message)).ToArray();
                incoming.Add(() =>
                {
                    if (!publicChannels.Contains(channel)) publicChannels.Add(channel);
                    listener.OnSubscribed(new[] { channel }, new[] { true });
                    if (messages.Length > 0) listener.OnGetMessages(channel, senders, messages);
                });
            });
            return true;
        }

        public bool Unsubscribe(string[] channels)
        {
            if (!CanChat || channels == null || channels.Length == 0) return false;
            var names = channels.ToArray();
            outgoing.Add(() =>
            {
                foreach (var channel in names)
                {
                    List<ChatClient> list;
                    if (subscribers.TryGetValue(channel, out list)) list.Remove(this);
                }
                incoming.Add(() =>
                {
                    foreach (var channel in names) publicChannels.Remove(channel);
                    listener.OnUnsubscribed(names);
                });
            });
            return true;
        }

        public bool PublishMessage(string channelName, object message)
        {
            if (!CanChat || string.IsNullOrEmpty(channelName)) return false;
            var sent = Copy(message);
            outgoing.Add(() =>
            {
                List<ChatClient> list;
                if (!subscribers.TryGetValue(channelName, out list) || !list.Contains(this))
                {
                    incoming.Add(() => listener.DebugReturn(DebugLevel.ERROR, "Publishing to " + channelName + " needs a subscription."));
                    return;
                }
                List<StoredMessage> stored;
                if (!history.TryGetValue(channelName, out stored)) history[channelName] = stored = new List<StoredMessage>();
                stored.Add(new StoredMessage { Id = stored.Count == 0 ? 1 : stored[stored.Count - 1].Id + 1, Sender = userId, Message = sent });
                if (stored.Count > MaxHistory) stored.RemoveAt(0);
                foreach (var receiver in list.ToArray())
                {
                    var copy = Copy(sent);
                    var sender = userId;
                    receiver.incoming.Add(() =>
                    {
                        if (receiver.publicChannels.Contains(channelName))
                            receiver.listener.OnGetMessages(channelName, new[] { sender }, new[] { copy });
                    });
                }
            });
            return true;
        }

        // The private channel is named "<this user>:<other user>" on both ends.
        public bool SendPrivateMessage(string target, object message)
        {
            if (!CanChat || string.IsNullOrEmpty(target)) return false;
            var sent = Copy(message);
            outgoing.Add(() =>
            {
                var sender = userId;
                var receivers = connected.Where(c => c == this || c.userId == target).ToArray();
                foreach (var receiver in receivers)
                {
                    var copy = Copy(sent);
                    string channelName = receiver.userId == sender ? sender + ":" + target : receiver.userId + ":" + sender;
                    receiver.incoming.Add(() => receiver.listener.OnPrivateMessage(sender, copy, channelName));
                }
            });
            return true;
        }

        void SetState(ChatState state)
        {
            State = state;
            listener.OnChatStateChange(state);
        }

        /// <summary>
        /// A value that Protocol16 here cannot write, such as a Hashtable, is handed on as the same
        /// object, so the sender and every receiver share it. In Photon, sending a type it cannot
        /// serialize fails.
        /// </summary>
        static object Copy(object message)
        {
            try { return wire.Deserialize(wire.Serialize(message)); }
            catch (ArgumentException) { return message; }
        }

        internal static void ResetServer()
        {
            connected.Clear();
            subscribers.Clear();
            history.Clear();
        }
    }
}
