/*
 * Bridges Photon Chat's listener callbacks to Unity logging and to C# events that other code
 * subscribes to. The chat client calls the interface methods. The connection, state, subscription
 * and message callbacks each check their private backing event for subscribers and forward the
 * data. DebugReturn routes library diagnostics to the matching Unity log level, and OnUnsubscribed
 * only logs. Message payloads arrive as object and are cast to ChatMessage before being raised.
 */
using System;
using ExitGames.Client.Photon.Chat;
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// Handles all of the callbacks from Photon Chat
/// </summary>
public class PhotonChatListener : IChatClientListener {

    public void DebugReturn(DebugLevel level, string message) {

        // Any level outside these four cases is dropped without being logged.
        switch (level) {
            case DebugLevel.INFO:
            case DebugLevel.ALL:
                Debug.Log(message);
                break;

            case DebugLevel.WARNING:
                Debug.LogWarning(message);
                break;

            case DebugLevel.ERROR:
                Debug.LogError(message);
                break;
        }
        
    }

    /// <summary>
    /// Backing delegate for the public event below, whose add and remove accessors only combine or
    /// remove handlers here. It stays null until the first subscription, which is why every
    /// callback checks for null before invoking.
    /// </summary>
    private event Action<ChatMessage[]> _receivedPublicMessages = null;
    public event Action<ChatMessage[]> ReceivedPublicMessages{
        add {
            this._receivedPublicMessages += value;
        }
        remove {
            this._receivedPublicMessages -= value;
        }
    }
    
    private event Action<ChatMessage> _receivedPrivateMessage = null;
    public event Action<ChatMessage> ReceivedPrivateMessage{
        add {
            this._receivedPrivateMessage += value;
        }
        remove {
            this._receivedPrivateMessage -= value;
        }
    }
    
    private event Action _connectedToPhotonChat = null;
    public event Action ConnectedToPhotonChat{
        add {
            this._connectedToPhotonChat += value;
        }
        remove {
            this._connectedToPhotonChat -= value;
        }
    }
    
    private event Action _disconnectedFromPhotonChat = null;
    public event Action DisconnectedFromPhotonChat{
        add {
            this._disconnectedFromPhotonChat += value;
        }
        remove {
            this._disconnectedFromPhotonChat -= value;
        }
    }
    
    private event Action<ChatState> _chatStateUpdated = null;
    public event Action<ChatState> ChatStateUpdated{
        add {
            this._chatStateUpdated += value;
        }
        remove {
            this._chatStateUpdated -= value;
        }
    }
    
    private event Action<string[], bool[]> _subscribedToChannels = null;
    public event Action<string[], bool[]> SubscribedToChannels{
        add {
            this._subscribedToChannels += value;
        }
        remove {
            this._subscribedToChannels -= value;
        }
    }
    
    public void OnDisconnected() {
        if (this._disconnectedFromPhotonChat != null)
        {
            this._disconnectedFromPhotonChat.Invoke();
        }
    }

    public void OnConnected() {
        if (this._connectedToPhotonChat != null)
        {
            this._connectedToPhotonChat.Invoke();
        }
    }

    public void OnChatStateChange(ChatState state) {
        if (this._chatStateUpdated != null)
        {
            this._chatStateUpdated.Invoke(state);
        }
    }

    public void OnGetMessages(string channelName, string[] senders, object[] messages) {

        if (this._receivedPublicMessages != null)
        {
            // Array.ConvertAll keeps the array length. Any element that is not a ChatMessage
            // becomes null in the result instead of throwing. Subscribers receive neither the
            // channel name nor the senders array.
            this._receivedPublicMessages.Invoke(Array.ConvertAll(messages, (obj) => obj as ChatMessage));
        }

    }

    public void OnPrivateMessage(string sender, object message, string channelName) {

        if (this._receivedPrivateMessage != null)
        {
            // A payload that is not a ChatMessage reaches subscribers as null. The sender and
            // channel name are not passed on.
            this._receivedPrivateMessage.Invoke(message as ChatMessage);
        }
    }

    public void OnSubscribed(string[] channels, bool[] results) {
        if (this._subscribedToChannels != null)
        {
            // Both arrays are passed as received, so subscribers pair each channel with its result
            // by index.
            this._subscribedToChannels.Invoke(channels, results);
        }
    }

    public void OnUnsubscribed(string[] channels) {
        // Unsubscription raises no event; each channel name is only written to the Unity log.
        for (int i = 0; i < channels.Length; i++)
        {
            Debug.Log("Unsubscribed to " + channels[i]);
        }
    }

    /// <summary>
    /// Status updates are received and discarded, since no event exists for them.
    /// </summary>
    public void OnStatusUpdate(string user, int status, bool gotMessage, object message) {
    }
}
