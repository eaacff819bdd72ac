using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Chat;
using Photon.Realtime;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data;

// In the tests' root namespace, beside EngineTest, so that every test namespace names it as it is.
namespace Game.Tests
{
    /// <summary>
    /// Another user's chat client on the chat server (another session of the same user too): what it publishes to a
    /// channel or sends to a user, and what the server gives it, its own sends left out.
    /// </summary>
    public sealed class PeerClient : IChatClientListener, IDisposable
    {
        private readonly ChatClient _client;
        private readonly List<SerializedData> _received = new List<SerializedData>();
        private bool _sending;

        public PeerClient(int userId, params string[] channels)
        {
            _client = new ChatClient(this);
            _client.Connect("app", "v", new AuthenticationValues(userId.ToString()));
            _client.Service();
            foreach (string channel in channels) _client.Subscribe(channel);
            _client.Service();
        }

        /// <summary>
        /// What the server has given this client up to now.
        /// </summary>
        public List<SerializedData> Received
        {
            get
            {
                Pump();
                return _received;
            }
        }

        public void Pump() => _client.Service();

        public void Publish(string channel, SerializedData data)
        {
            _client.PublishMessage(channel, SerializedData.Serialize(data));
            _client.Service();
        }

        public void SendPrivate(int userId, SerializedData data)
        {
            Pump();
            _sending = true;
            _client.SendPrivateMessage(userId.ToString(), SerializedData.Serialize(data));
            _client.Service();
            _sending = false;
        }

        public void Dispose() => _client.Disconnect();

        void IChatClientListener.OnPrivateMessage(string sender, object message, string channelName)
        {
            if (!_sending) _received.Add(SerializedData.Deserialize(message));
        }

        void IChatClientListener.OnGetMessages(string channelName, string[] senders, object[] messages) { }
        void IChatClientListener.DebugReturn(DebugLevel level, string message) { }
        void IChatClientListener.OnDisconnected() { }
        void IChatClientListener.OnConnected() { }
        void IChatClientListener.OnChatStateChange(ChatState state) { }
        void IChatClientListener.OnSubscribed(string[] channels, bool[] results) { }
        void IChatClientListener.OnUnsubscribed(string[] channels) { }
        void IChatClientListener.OnStatusUpdate(string user, int status, bool gotMessage, object message) { }
        void IChatClientListener.OnUserSubscribed(string channel, string user) { }
        void IChatClientListener.OnUserUnsubscribed(string channel, string user) { }
    }
}
