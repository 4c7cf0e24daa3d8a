/*
 * Wraps a Photon Chat client in static state: one listener and one client, with the listener's
 * callbacks forwarded as this class's own events and the latest connection state cached. Init
 * creates the listener and client once and rewires the callbacks. It then connects right away if
 * the user already has a gamer tag and the cached state is Disconnected; otherwise Connect waits
 * until UserManager reports the user properties are filled. Connect uses custom authentication,
 * passing the gamer tag as the user id plus username and token parameters. The client only handles
 * traffic and fires callbacks while Service is called repeatedly.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon.Chat;
using UnityEngine;

public static class ChatManager
{
    private const string PHOTON_CHAT_APP_ID = "YOUR_PHOTON_CHAT_APP_ID";

    /// <summary>
    /// Created once by Init; Connect, Subscribe and PublishMessage use it without a null check, so
    /// Init must run first, and only Service tolerates null.
    /// </summary>
    private static ChatClient _chatClient;

    private static PhotonChatListener _chatListener;

    // default ChatState of Disconnected
    private static ChatState _currentState = ChatState.Disconnected;

    #region Events
    /// <summary>
    /// Backing delegates for the public events; each is null while it has no subscribers, so every
    /// raiser checks it first.
    /// </summary>
    private static event Action _connectedToChat;
    public static event Action ConnectedToChat
    {
        add { _connectedToChat += value; }
        remove { _connectedToChat -= value; }
    }

    private static event Action _disconnectedFromChat;
    public static event Action DisconnectedFromChat
    {
        add { _disconnectedFromChat += value; }
        remove { _disconnectedFromChat -= value; }
    }

    private static event Action<ChatMessage[]> _receivedPublicMessages;
    public static event Action<ChatMessage[]> ReceivedPublicMessages
    {
        add { _receivedPublicMessages += value; }
        remove { _receivedPublicMessages -= value; }
    }

    private static event Action<ChatMessage> _receivedPrivateMessage;
    public static event Action<ChatMessage> ReceivedPrivateMessage
    {
        add { _receivedPrivateMessage += value; }
        remove { _receivedPrivateMessage -= value; }
    }

    private static event Action<string[]> _subscribedToChannels;
    public static event Action<string[]> SubscribedToChannels
    {
        add { _subscribedToChannels += value; }
        remove { _subscribedToChannels -= value; }
    }

    #endregion

    public static void Init()
    {
        // The listener and client are reused across Init calls, so the client stays bound to the
        // same listener.
        if (_chatListener == null)
        {
            _chatListener = new PhotonChatListener();
        }

        if (_chatClient == null)
        {
            _chatClient = new ChatClient(_chatListener);
        }

        SubscribeToChatEvents();

        if (UserManager.CurrentUser.GamerTag != string.Empty)
        {
            // Only the Disconnected state starts a connection, so a client that is connecting or
            // connected is not reconnected.
            if (_currentState == ChatState.Disconnected)
            {
                Connect();
            }
            
        }
        else
        {
            // Removing before adding avoids a double Connect if Init runs again before the user
            // properties arrive.
            UserManager.UserPropertiesFilled -= Connect;
            UserManager.UserPropertiesFilled += Connect;
        }
    }

    private static void SubscribeToChatEvents()
    {
        // Detaching before attaching keeps each forwarder subscribed once.
        _chatListener.ConnectedToPhotonChat -= RaiseConnectedToChat;
        _chatListener.DisconnectedFromPhotonChat -= RaiseDisconnectedFromChat;
        _chatListener.ReceivedPublicMessages -= RaiseReceivedPublicMessages;
        _chatListener.ReceivedPrivateMessage -= RaiseReceivedPrivateMessage;
        _chatListener.ChatStateUpdated -= CacheChatState;
        _chatListener.SubscribedToChannels -= RaiseChannelsSubscribed;

        _chatListener.ConnectedToPhotonChat += RaiseConnectedToChat;
        _chatListener.DisconnectedFromPhotonChat += RaiseDisconnectedFromChat;
        _chatListener.ReceivedPublicMessages += RaiseReceivedPublicMessages;
        _chatListener.ReceivedPrivateMessage += RaiseReceivedPrivateMessage;
        _chatListener.ChatStateUpdated += CacheChatState;
        _chatListener.SubscribedToChannels += RaiseChannelsSubscribed;
    }

    /// <summary>
    /// channels and results are parallel arrays; for example, ["a","b"] with [true,false] raises
    /// the event with ["a"] and logs an error for "b". The event fires even when every channel
    /// failed, with an empty array.
    /// </summary>
    private static void RaiseChannelsSubscribed(string[] channels, bool[] results)
    {
        List<string> channelsSubscribedTo = new List<string>();

        for (int i=0; i<channels.Length; i++)
        {
            if (results[i])
            {
                channelsSubscribedTo.Add(channels[i]);
            }
            else
            {
                Debug.LogError("Failed to subscribe to " + channels[i]);
            }
        }

        if (_subscribedToChannels != null) _subscribedToChannels(channelsSubscribedTo.ToArray());
    }

    private static void CacheChatState(ChatState updatedState)
    {
        // Written only from the listener callback; Init reads it to decide whether to connect.
        _currentState = updatedState;
    }

    #region ChatClient Methods

    public static void Connect()
    {
        // Connect takes itself off the disconnect event, so a subscription made there fires it
        // only once.
        _disconnectedFromChat -= Connect;

        // set user data
        var authenticationValue = new AuthenticationValues(UserManager.CurrentUser.GamerTag);
        // With the custom type, the Photon server passes the username and Token parameters to the
        // app's custom authentication service.
        authenticationValue.AuthType = CustomAuthenticationType.Custom;
        authenticationValue.AddAuthParameter("username", UserManager.CurrentUser.UserId);
        authenticationValue.AddAuthParameter("Token", PhotonConnectionManager.Instance.PhotonCustomAuthenticationToken);

        // The game version string is passed as the chat app version, and Photon keeps clients on
        // different versions apart.
        _chatClient.Connect(
            PHOTON_CHAT_APP_ID, 
            BBLGameManager.Instance.PhotonNetworkGameVersion.ToString(), 
            authenticationValue);
    }

    public static void Subscribe(string[] channels)
    {
        _chatClient.Subscribe(channels);
    }

    public static void Subscribe(string[] channels, int messagesToRetrieve)
    {
        _chatClient.Subscribe(channels, messagesToRetrieve);
    }

    public static void Service()
    {
        if (_chatClient != null)
        {
            _chatClient.Service();
        }
    }

    public static void PublishMessage(ChatMessage message)
    {
        // The target channel is taken from the message itself.
        _chatClient.PublishMessage(message.Channel, message);
    }

    #endregion
    #region Event Raisers
    private static void RaiseConnectedToChat()
    {
        if (_connectedToChat != null) _connectedToChat();
    }

    private static void RaiseDisconnectedFromChat()
    {
        if (_disconnectedFromChat != null) _disconnectedFromChat();
    }

    private static void RaiseReceivedPublicMessages(ChatMessage[] messages)
    {
        if (_receivedPublicMessages != null) _receivedPublicMessages(messages);
    }

    private static void RaiseReceivedPrivateMessage(ChatMessage message)
    {
        if (_receivedPrivateMessage != null) _receivedPrivateMessage(message);
    }

    #endregion
}
