using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI chat message.
/// </summary>
public class UIChatMessage : UIBaseComponentController {
	
	[SerializeField] private Text _messageText;			// The text of the chat message
	[SerializeField] private Text _senderText;			// The text of the player who sent the chat message
	[SerializeField] private Button _playerIcon;		// The button corresponding to the player's profile
	[SerializeField] private Button _playerName;		// The button corresponding to the player name text
	[SerializeField] private Image _underline;			// The underline to be changed in color
	
	[SerializeField] private Color _highlightColor;		// How to highlight a name if you sent a message
	
	private Dictionary<string, Sprite> _iconsByName;	// Dictionary containing all the available icons
	private string _playfabId;							// The playerId of the sender

	/// <summary>
	/// Unity's awake
	/// </summary>
	private void Awake () {
		// Rows stay hidden until Populate fills them.
		HideAndDisableInteractionAndRaycasts(false);
		// Listeners are added once here. Populate only swaps _playfabId, so reused rows never
		// stack duplicate handlers.
		_playerIcon.onClick.AddListener(OpenPlayerProfile);
		_playerName.onClick.AddListener(OpenPlayerProfile);
	}

	/// <summary>
	/// Initialize the specified iconsByName
	/// </summary>
	/// <param name="iconsByName">Icons by name.</param>
	public void Init(Dictionary<string, Sprite> iconsByName) {
		_iconsByName = iconsByName;
	}
	
	/// <summary>
	/// Populate the specified message.
	/// </summary>
	/// <param name="message">Message.</param>
	public void Populate(ChatMessage message) {
		ShowAndEnableInteractionAndRaycasts(false);
		_playfabId = message.PlayfabId;
		// An exact gamer tag match highlights the user's own messages. Every other sender is reset
		// to white, which matters when rows are reused.
		if(message.Sender == UserManager.CurrentUser.GamerTag) {
			_senderText.color = _highlightColor;
			_underline.color = _highlightColor;
		}
		else {
			_senderText.color = Color.white;
			_underline.color = Color.white;
		}
		_senderText.text = message.Sender + ":";
		_messageText.text = message.Message;
		// Init must run before Populate. A missing icon keeps the previous sprite and only logs a
		// warning.
		if(_iconsByName.ContainsKey(message.PlayerIcon)) {
				_playerIcon.image.sprite = _iconsByName[message.PlayerIcon];
		}
		else {
			Debug.LogWarning("Could not find sprite for " + message.PlayerIcon);
		}
	}

	/// <summary>
	/// Opens the player's profile of the player who sent this chat message
	/// </summary>
	private void OpenPlayerProfile() {
		// Strips the colon added in Populate to recover the sender name.
		UIMainMenuSideBar.Open(_playfabId, _senderText.text.Replace(":", string.Empty));
		EventTrackingManager.SendUIButtonEvent("ViewProfile", false);
	}
}
