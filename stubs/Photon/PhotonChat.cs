// Stand-in for Photon Chat (ExitGames.Client.Photon.Chat: ChatClient, IChatClientListener, ChatState) and its chat
// server, which ran in the Photon Cloud: here an in-process server; a published message reaches every ChatClient of this
// process subscribed to the channel, through OnGetMessages on that client's next Service().
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon.Chat {
    /// <summary>
    /// Photon Chat's ChatState has further values, such as Authenticating and ConnectingToFrontEnd.
    /// This client goes straight from ConnectingToNameServer to ConnectedToFrontEnd or
    /// Disconnected.
    /// </summary>
    public enum ChatState {
        Uninitialized,
        ConnectingToNameServer,
        ConnectedToFrontEnd,
        Disconnecting,
        Disconnected
    }

    public interface IChatClientListener {
        void DebugReturn(DebugLevel level, string message);
        void OnDisconnected();
        void OnConnected();
        void OnChatStateChange(ChatState state);
        void OnGetMessages(string channelName, string[] senders, object[] messages);
        void OnSubscribed(string[] channels, bool[] results);
    }

    public class ChatClient {
        private readonly IChatClientListener _listener;
        private readonly List<Action> _events = new List<Action>();

        public ChatClient(IChatClientListener listener) {
            _listener = listener;
            State = ChatState.Uninitialized;
        }

        public ChatState State { get; private set; }

        public string UserId { get; private set; }

        /// <summary>Starts connecting; the outcome (custom authentication checked) comes on a later Service().</summary>
        public bool Connect(string appId, string appVersion, AuthenticationValues authValues) {
            UserId = authValues != null ? authValues.UserId : null;
            State = ChatState.ConnectingToNameServer;
            _events.Add(() => {
                string error = PhotonServer.Authenticate(authValues);
                if (error != null) {
                    _listener.DebugReturn(DebugLevel.ERROR, error);
                    SetDisconnected();
                    return;
                }
                State = ChatState.ConnectedToFrontEnd;
                _listener.OnChatStateChange(State);
                _listener.OnConnected();
            });
            return true;
        }

        private void SetDisconnected() {
            State = ChatState.Disconnected;
            _listener.OnChatStateChange(State);
            _listener.OnDisconnected();
        }

        /// <summary>Delivers what arrived since the last call to the listener.</summary>
        public void Service() {
            int count = _events.Count;
            for (int i = 0; i < count && _events.Count > 0; i++) {
                Action next = _events[0];
                _events.RemoveAt(0);
                next();
            }
        }

        public bool Subscribe(string[] channels) {
            return Subscribe(channels, 0);
        }

        /// <summary>Joins the channels; messagesFromHistory of their last messages follow (-1: all of them).</summary>
        public bool Subscribe(string[] channels, int messagesFromHistory) {
            if (State != ChatState.ConnectedToFrontEnd) {
                _listener.DebugReturn(DebugLevel.ERROR, "Subscribe called while not connected to front end server.");
                return false;
            }
            // Every channel is reported as joined; in Photon Chat each result is the server's
            // answer for that channel.
            var results = new bool[channels.Length];
            for (int i = 0; i < channels.Length; i++) results[i] = true;
            _events.Add(() => _listener.OnSubscribed(channels, results));

            foreach (string channel in channels) {
                List<KeyValuePair<string, object>> history = ChatServer.Subscribe(this, channel);
                int skip = messagesFromHistory < 0 ? 0 : Math.Max(0, history.Count - messagesFromHistory);
                if (history.Count - skip == 0) continue;
                var senders = new List<string>();
                var messages = new List<object>();
                for (int i = skip; i < history.Count; i++) {
                    senders.Add(history[i].Key);
                    messages.Add(history[i].Value);
                }
                string name = channel;
                _events.Add(() => _listener.OnGetMessages(name, senders.ToArray(), messages.ToArray()));
            }
            return true;
        }

        public bool PublishMessage(string channelName, object message) {
            if (State != ChatState.ConnectedToFrontEnd) {
                _listener.DebugReturn(DebugLevel.ERROR, "PublishMessage called while not connected to front end server.");
                return false;
            }
            ChatServer.Publish(UserId, channelName, message);
            return true;
        }

        internal void Receive(string channelName, string sender, object message) {
            _events.Add(() => _listener.OnGetMessages(channelName, new[] { sender }, new[] { message }));
        }
    }

    /// <summary>The channels of this process: their subscribers and the messages published in them.</summary>
    internal static class ChatServer {
        private static readonly Dictionary<string, List<ChatClient>> _subscribers = new Dictionary<string, List<ChatClient>>();
        private static readonly Dictionary<string, List<KeyValuePair<string, object>>> _history = new Dictionary<string, List<KeyValuePair<string, object>>>();

        internal static List<KeyValuePair<string, object>> Subscribe(ChatClient client, string channel) {
            if (!_subscribers.ContainsKey(channel)) _subscribers[channel] = new List<ChatClient>();
            // Only Reset removes a subscriber, so a client that has disconnected still gets
            // channel messages queued. Photon Chat's server drops a client's subscriptions when it
            // disconnects.
            if (!_subscribers[channel].Contains(client)) _subscribers[channel].Add(client);
            List<KeyValuePair<string, object>> history;
            return _history.TryGetValue(channel, out history) ? history : new List<KeyValuePair<string, object>>();
        }

        internal static void Publish(string sender, string channel, object message) {
            if (!_history.ContainsKey(channel)) _history[channel] = new List<KeyValuePair<string, object>>();
            _history[channel].Add(new KeyValuePair<string, object>(sender, message));
            List<ChatClient> subscribers;
            if (_subscribers.TryGetValue(channel, out subscribers))
                foreach (ChatClient client in subscribers) client.Receive(channel, sender, message);
        }

        internal static void Reset() {
            _subscribers.Clear();
            _history.Clear();
        }
    }
}
