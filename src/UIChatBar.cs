/*
 * Chat bar that shows the newest public messages in a collapsed bar and expands into a full chat
 * window. It initialises ChatManager in Awake and subscribes to the current channel on connection.
 * Incoming public messages are cached in two queues: a long history for the window and the last
 * few for the bar. Outgoing text is trimmed and filtered, then rate-limited by the timestamps of
 * recent sends. A disconnect closes the window, greys out the buttons and starts the connection
 * again.
 */
using System.Collections.Generic;
using System.Text;
using Crosstales.BadWord;
using UnityEngine;
using UnityEngine.UI;

public class UIChatBar : UIBaseComponentController
{
    /// <summary>
    /// Minimum gap between the older stored send time and a new send; see SpammedTooMuch for a
    /// worked case.
    /// </summary>
    private const float SECONDS_MUST_PASS_BEFORE_THIRD_MESSAGE = 9.0f;
    private const string SPAM_MESSAGE = "Please slow down (10 sec cooldown)";
    private const string CONNECTING_MESSAGE = "Connecting to chat...";
    private const int MESSAGES_TO_SHOW_ON_BAR = 2;
    private const int MESSAGES_TO_KEEP_IN_CACHE = 50;

    #region Inspector variables

    [SerializeField]
    private Text _chatBarText;

    [SerializeField]
    private Button _chatLeftButton;

    [SerializeField]
    private Button _chatBarButton;

    [SerializeField]
    private CanvasGroup _chatInputGroup;

    [SerializeField]
    private InputField _chatInput;

    [SerializeField]
    private UIChatGrid _chatGrid;

    [SerializeField]
    private GameObject _chatWindow;

    [SerializeField]
    private Button[] _closeButtons;

    [SerializeField]
    private Color _playerNameHighlightColor;

    #endregion

    #region Support variables

    /// <summary>
    /// Holds the last two send times; only the older is checked.
    /// </summary>
    private Queue<float> _timeStampsLastThreeMessages = new Queue<float>();
    private Queue<ChatMessage> _chatMessageHistory = new Queue<ChatMessage>();
    /// <summary>
    /// Holds at most MESSAGES_TO_SHOW_ON_BAR entries. The capacity argument only preallocates;
    /// CacheMessages enforces the limit.
    /// </summary>
    private Queue<ChatMessage> _lastMessages = new Queue<ChatMessage>(MESSAGES_TO_SHOW_ON_BAR);
    /// <summary>
    /// The one channel this bar subscribes to and publishes to.
    /// </summary>
    private string _currentChannel = "global";
    private bool _chatIsOpen = false;
    private List<string> _subscribedChannels;
    /// <summary>
    /// Set on the first disconnect so that later subscriptions also pass the cache size.
    /// </summary>
    private bool _havePreviouslyConnected = false;

    #endregion

    #region Init

    #region Unity lifecycle

    private void Awake()
    {
        SubscribeToChatEvents();
        AddButtonListeners();
    }

    /// <summary>
    /// ChatManager is serviced once per frame while this component is enabled.
    /// </summary>
    private void Update()
    {
        ChatManager.Service();
    }

    private void OnDestroy()
    {
        ChatManager.DisconnectedFromChat -= DisableChatDisplayAndReconnect;
        ChatManager.ConnectedToChat -= SubscribeToChannels;
        ChatManager.ReceivedPublicMessages -= DisplayPublicMessages;
        ChatManager.ReceivedPrivateMessage -= DisplayPrivateMessage;
        ChatManager.SubscribedToChannels -= HandleSubscribedToChannels;
    }

    #endregion

    private void SubscribeToChatEvents()
    {
        ChatManager.Init();

        ChatManager.DisconnectedFromChat += DisableChatDisplayAndReconnect;
        ChatManager.ConnectedToChat += SubscribeToChannels;
        ChatManager.ReceivedPublicMessages += DisplayPublicMessages;
        ChatManager.ReceivedPrivateMessage += DisplayPrivateMessage;
        ChatManager.SubscribedToChannels += HandleSubscribedToChannels;
    }

    /// <summary>
    /// After a reconnect the subscription also passes MESSAGES_TO_KEEP_IN_CACHE; the first
    /// connection subscribes with the channel alone.
    /// </summary>
    private void SubscribeToChannels()
    {
        if (_havePreviouslyConnected)
        {
            ChatManager.Subscribe(new string[] { _currentChannel }, MESSAGES_TO_KEEP_IN_CACHE);
        }
        else
        {
            ChatManager.Subscribe(new string[] { _currentChannel });
        }
    }

    /// <summary>
    /// Builds the status text from the subscribed channels. For example, ["global"] gives
    /// "Connected to global chat" and ["a", "b"] gives "Connected to a, b chat".
    /// </summary>
    private void HandleSubscribedToChannels(string[] channels)
    {
        StringBuilder channelsTextBuilder = new StringBuilder("Connected to ");
        for (int i = 0; i < channels.Length; i++)
        {
            channelsTextBuilder.Append(channels[i]);

            if (i != channels.Length - 1)
            {
                channelsTextBuilder.Append(", ");
            }
        }
        channelsTextBuilder.Append(" chat");

        
        _chatBarText.text = channelsTextBuilder.ToString();
        // Buttons disabled during a reconnect are enabled again only once a subscription succeeds.
        _chatBarButton.interactable = true;
        _chatLeftButton.interactable = true;
    }

    private void AddButtonListeners()
    {
        _chatBarButton.onClick.AddListener(ToggleChat);
        _chatLeftButton.onClick.AddListener(ToggleChat);
        _chatInput.onEndEdit.AddListener(TrySendMessage);

        foreach (Button b in _closeButtons)
        {
            b.onClick.AddListener(ToggleChat);
        }
    }

    #endregion

    /// <summary>
    /// Forcing _chatIsOpen to true and then toggling always ends in the closed state, whatever the
    /// window showed before.
    /// </summary>
    private void DisableChatDisplayAndReconnect()
    {
        _havePreviouslyConnected = true;
        _chatIsOpen = true;
        ToggleChat();

        _chatBarText.text = CONNECTING_MESSAGE;
        _chatBarButton.interactable = false;
        _chatLeftButton.interactable = false;

        ChatManager.Init();
    }

    #region Support functions

    /// <summary>
    /// The closed state shows the bar text and hides the input and window. Opening redraws the grid
    /// from the full history, and closing redraws the bar from the last messages.
    /// </summary>
    private void ToggleChat()
    {
        _chatIsOpen = !_chatIsOpen;

        _chatBarText.TrySetGameObjectActive(!_chatIsOpen, true);
        _chatBarButton.interactable = !_chatIsOpen;
        _chatInput.TrySetGameObjectActive(_chatIsOpen, true);
        _chatWindow.TrySetActive(_chatIsOpen, true);

        if (_chatIsOpen) {
            _chatGrid.ShowAndEnableInteractionAndRaycasts();
            _chatGrid.DisplayMessages(_chatMessageHistory.ToArray());

            EventTrackingManager.SendUIButtonEvent("OpenChat", true);
        } else {
            _chatGrid.HideAndDisableInteractionAndRaycasts();
            TryDisplayLastMessagesInChatBar();
        }
    }

    /// <summary>
    /// Runs on onEndEdit, which also fires when the field loses focus, so the wasCanceled check
    /// skips edits that were cancelled. The argument is ignored and the field's text is read
    /// directly.
    /// </summary>
    private void TrySendMessage(string notused = null)
    {
        if (!_chatInput.wasCanceled)
        {
            // Cleanup runs before the emptiness check, so input made only of whitespace is trimmed
            // to empty and not sent.
            CleanupInputText();

            if (CanSendMessage())
            {
                ChatManager.PublishMessage(new ChatMessage(
                                               _chatInput.text,
                                               UserManager.CurrentUser.GamerTag,
                                               LoadoutManager.Instance.EquippedAccountIcon.IconName,
                                               _currentChannel,
                                               UserManager.CurrentUser.UserId
                                               ));
                UpdateTimeStamps();
                _chatInput.text = string.Empty;

                EventTrackingManager.SendUIButtonEvent("SendChat", false);
            } else if (SpammedTooMuch())
            {
                NotifyOfSpam();
            }
        }
    }

    /// <summary>
    /// Trims the text, then passes it through the bad-word and domain replacers, writing each
    /// result back to the field so the user sees the filtered text.
    /// </summary>
    private void CleanupInputText()
    {
        _chatInput.text = _chatInput.text.Trim();
        _chatInput.text = BadWordManager.ReplaceAll(_chatInput.text);
        _chatInput.text = DomainManager.ReplaceAll(_chatInput.text);
    }

    private bool CanSendMessage()
    {
        return !string.IsNullOrEmpty(_chatInput.text) && !SpammedTooMuch();
    }

    /// <summary>
    /// Fewer than two stored sends never block. With sends at t=0 and t=3, a third send at t=5 is
    /// blocked because 5 - 0 &lt; 9. At t=10 it passes, and UpdateTimeStamps then drops 0 and keeps
    /// 3 and 10.
    /// </summary>
    private bool SpammedTooMuch()
    {
        return _timeStampsLastThreeMessages.Count > 1 && 
            Time.time - _timeStampsLastThreeMessages.Peek() < SECONDS_MUST_PASS_BEFORE_THIRD_MESSAGE;
    }

    private void UpdateTimeStamps()
    {
        if (_timeStampsLastThreeMessages.Count > 1)
        {
            _timeStampsLastThreeMessages.Dequeue();
        }

        _timeStampsLastThreeMessages.Enqueue(Time.time);
    }

    private void NotifyOfSpam()
    {
        // Writes the notice into the input field itself, so it replaces what the user typed.
        _chatInput.text = SPAM_MESSAGE;
    }

    #region Due to event Handling

    private void DisplayPublicMessages(ChatMessage[] messages)
    {
        // Messages are cached whether or not the window is open, so opening the window later still
        // shows them.
        CacheMessages(messages);

        if (_chatIsOpen)
        {
            _chatGrid.DisplayMessages(_chatMessageHistory.ToArray());
        } else
        {
            TryDisplayLastMessagesInChatBar();
        }
    }

    private void CacheMessages(ChatMessage[] messages)
    {
        for (int i = 0; i < messages.Length; i++)
        {
            _chatMessageHistory.Enqueue(messages[i]);
            // The check follows each enqueue and uses >=, so after every step the history holds at
            // most MESSAGES_TO_KEEP_IN_CACHE - 1 messages, which is 49 with the current constant.
            if (_chatMessageHistory.Count >= MESSAGES_TO_KEEP_IN_CACHE)
            {
                _chatMessageHistory.Dequeue();
            }

            _lastMessages.Enqueue(messages[i]);
            if (_lastMessages.Count > MESSAGES_TO_SHOW_ON_BAR)
            {
                _lastMessages.Dequeue();
            }
        }
    }

    private void TryDisplayLastMessagesInChatBar()
    {
        // Leaves the bar untouched while the input field has focus, and before any message has
        // arrived, when it may still be showing a connection status.
        if (!_chatInput.isFocused && _lastMessages.Count > 0)
        {
            string displayText = string.Empty;

            string newLine = string.Empty;
            foreach (ChatMessage lastMessage in _lastMessages)
            {
                // Sender names are coloured with the inspector colour and messages are joined by
                // newlines. With two cached messages, the bar shows two lines with the oldest
                // first.
                displayText += newLine + lastMessage.Sender.Colorize(_playerNameHighlightColor) + ": " + lastMessage.Message;
                newLine = "\n";
            }

            _chatBarText.text = displayText;
        }
    }

    private void DisplayPrivateMessage(ChatMessage message)
    {
    }

    #endregion

    #endregion
}
