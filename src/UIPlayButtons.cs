/*
 * Wires three play buttons in Awake. Join opens the server browser, create opens the create-game
 * popup, and quick play asks matchmaking to auto-join; each also sends a UI button event with its
 * label. All three button references must be assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPlayButtons : UIBaseComponentController
{
	[SerializeField]
	private Button _joinButton;
	[SerializeField]
	private Button _createButton;
	[SerializeField]
	private Button _quickPlayButton;
	
	private void Awake()
	{
		_joinButton.onClick.AddListener(OpenServerBrowser);
		_createButton.onClick.AddListener(OpenCreateGamePopup);
		_quickPlayButton.onClick.AddListener(JoinQuickMatch);
	}
	
	private void OpenServerBrowser()
	{
		UIServerBrowserPopup.CreatePopup();
		
		EventTrackingManager.SendUIButtonEvent("Join", true);
	}
	
	private void OpenCreateGamePopup()
	{
		UICreateGamePopup.CreatePopup();
		EventTrackingManager.SendUIButtonEvent("Create", true);
	}
	
	private void JoinQuickMatch()
	{
		MatchMakingManager.AutoJoinGame();
		EventTrackingManager.SendUIButtonEvent("QuickPlay", true);
	}
}
