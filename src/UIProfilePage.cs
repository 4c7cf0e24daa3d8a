/*
 * Displays a player's profile. Populate fills in the name, icon, stats and XP bar, and shows the
 * edit buttons only when PlayfabId matches the current user, so PlayfabId must be set first. A
 * name change opens the text input directly when the user owns the nameChange consumable.
 * Otherwise it opens a purchase popup and waits for an inventory refresh that shows the
 * consumable. The entered name is checked, then sent to UserManager; on success the consumable is
 * used. Every flow subscribes to static manager events and removes them in a cleanup helper.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIProfilePage : UIBaseComponentController
{
	private const string NAME_CHANGE_LABEL = "nameChange";
	[SerializeField]
	private Image 		_profileIcon;

	[SerializeField]
	private Text 			_displayNameText;
	[SerializeField]
	private Text 			_gamesText;
	[SerializeField]
	private Text 			_killsText;
	[SerializeField]
	private Text 			_winsText;
	
	[SerializeField]
	private Button 		_editProfileIconButton;
	[SerializeField]
	private Button 		_editDisplayNameButton;

	[SerializeField]
	private UICutoffBar	_xpBar;
	[SerializeField]
	private Text 		_currentXP;
	[SerializeField]
	private Text 		_totalXPForLevel;
	[SerializeField]
	private Text 		_level;

	private UITextInputPopup _textInputPopup;
	private string _playfabId;

	public string PlayfabId
	{
		get{ return _playfabId;}
		set{ _playfabId = value;}
	}	

	private void Awake()
	{
		//bind pressing buttons
		_editDisplayNameButton.onClick.AddListener(DisplayNameChangePurchasePopup);
		_editProfileIconButton.onClick.AddListener(CreateIconSelectionPopup);
	}

	private void CreateIconSelectionPopup()
	{
		var iconSelectionPopup = UIIconSelectionPopup.CreatePopup();
		// The chosen icon is saved when the selection popup is destroyed, not at the moment of
		// selection.
		iconSelectionPopup.PopupDestroyed += LoadoutManager.Instance.SaveEquippedAccountIcon;
		EventTrackingManager.SendUIButtonEvent("ChangeIcon", false);
	}
	
	public void Populate(string displayName, Dictionary<Enums.UserStat, int> customData, AccountIconProfile iconProfile)
	{
		ShowEditGameObjectsForMe();

		_displayNameText.text = displayName;
		_profileIcon.sprite = iconProfile.LoadSprite();
		// Games played is wins plus losses, so 7 won and 3 lost shows 10. customData must hold
		// gamesWon, gamesLost, totalKills and xp, or indexing throws.
		_gamesText.text = (customData[Enums.UserStat.gamesWon] + customData[Enums.UserStat.gamesLost]).ToString();
		_killsText.text = customData[Enums.UserStat.totalKills].ToString();
		_winsText.text = customData[Enums.UserStat.gamesWon].ToString();

		PopulateXpBar(customData[Enums.UserStat.xp]);
	}

	private void PopulateXpBar(int playersXp)
	{
		// Take a level spanning 1000 to 1500 with xp 1200. The denominator is 500, the numerator
		// 200, the bar is set to 0.4, and the labels read "200 / " and "500". The clamp keeps the
		// numerator between 0 and the span.
		var startExperience = ExperienceManager.StartingExperienceForLevelOfExperience(playersXp);
		var endExperience = ExperienceManager.EndExperienceForLevelOfExperience(playersXp);
		
		var denominator = endExperience - startExperience;
		var numerator = Mathf.Clamp(playersXp - startExperience, 0, denominator);

		var progress = (float)numerator / (float)denominator;
		
		_xpBar.SetToPercent(progress);
		_level.text = ExperienceManager.LevelForExperience(playersXp).ToString();
		_currentXP.text = numerator + " / ";
		_totalXPForLevel.text = denominator.ToString();
	}

	private void ShowEditGameObjectsForMe()
	{
		// Edit buttons appear only on the signed-in user's own page.
		var isMe = _playfabId == UserManager.CurrentUser.UserId;

		_editProfileIconButton.TrySetGameObjectActive(isMe);
		_editDisplayNameButton.TrySetGameObjectActive(isMe);
	}

	private void DisplayNameChangePurchasePopup()
	{
		if (UserInventoryManager.AmountOfConsumable(NAME_CHANGE_LABEL) > 0)
		{
			CreateEditDisplayNamePopup();	
		}
		else
		{
			// Subscribes before the purchase popup opens, so an inventory refresh after buying
			// opens the name input. The handler unsubscribes itself, and CleanupConsumeItemCall
			// also removes it when the purchase popup closes.
			UserInventoryManager.FetchInventorySucceeded += HandleFetchInventorySucceeded;
			
			var item = ProfileManager.Instance.GetProfile<ConsumableProfile>(NAME_CHANGE_LABEL);
			if (item != null)
			{
				var purchasePopup = UIPurchaseConfirmationPopup.CreatePopup(item);
				// Whether or not a purchase happened, closing the purchase popup dismisses the
				// indicator and drops the inventory listeners.
				purchasePopup.PopupDestroyed += CleanupConsumeItemCall;
			}
		}
	}

	private void HandleFetchInventorySucceeded()
	{
		UserInventoryManager.FetchInventorySucceeded -= HandleFetchInventorySucceeded;
		
		// The count is checked again because the refresh may not include a name change item.
		if (UserInventoryManager.AmountOfConsumable(NAME_CHANGE_LABEL) > 0)
		{
			CreateEditDisplayNamePopup();	
		}
	}

	private void CreateEditDisplayNamePopup()
	{
		_textInputPopup = UITextInputPopup.Create("Enter Name", "New Name", false);
		_textInputPopup.ValueEntered += HandleValueEntered;
	}
	
	private void HandleValueEntered(string name)
	{
		// Whitespace is normalized before validation. A failing name shows red feedback and keeps
		// the popup open without contacting the server.
		name = NameChecker.UsernameWithoutBadWhitespace(name);
		if (NameChecker.UsernameFailsChecks(name))
		{
			_textInputPopup.Feedback = NameChecker.NameError.Colorize(Color.red);
			return;
		}
		
		NetworkProgressIndicator.ShowIndicator(this, "Updating your name....");
		// Three outcome events are subscribed, and each handler calls CleanupDisplayNameEvents, so
		// only the first reply is acted on.
		UserManager.DisplayNameUpdateSucceeded += HandleDisplayNameUpdateSucceeded;
		UserManager.DisplayNameUpdateFailed += HandleDisplayNameUpdateFailed;
		UserManager.DisplayNameUnavailable += HandleDisplayNameUnavailable;
		UserManager.UpdateDisplayName(name);
	}
	
	private void HandleDisplayNameUnavailable()
	{
		CleanupDisplayNameEvents();
		_textInputPopup.Feedback = ("Username unavailable: " + _textInputPopup.CurrentInput).Colorize(Color.red);
	}
	
	private void HandleDisplayNameUpdateFailed(string error)
	{
		CleanupDisplayNameEvents();
		_textInputPopup.Feedback = error.Colorize(Color.red);
	}
	
	private void HandleDisplayNameUpdateSucceeded(string newName)
	{
		CleanupDisplayNameEvents();
		
		// After a successful rename, the display name is refetched and the consumable is used. The
		// indicator stays up until an inventory fetch succeeds or a consume or fetch fails.
		UserManager.FetchDisplayName();
		
		NetworkProgressIndicator.ShowIndicator(this, "Communicating with the server...");
		
		UserInventoryManager.FetchInventorySucceeded += CleanupConsumeItemCall;
		UserInventoryManager.ConsumeItemFailed += CleanupConsumeItemCall;
		UserInventoryManager.FetchInventoryFailed += CleanupConsumeItemCall;
		UserInventoryManager.UseConsumable(NAME_CHANGE_LABEL);
		
		Destroy(_textInputPopup.gameObject);
		UIConfirmMenu.CreateInfoPopup("Username successfully changed to " + newName, null, "Ok");
	}
	
	/// <summary>
	/// This parameterless overload matches events that pass no argument, and the string overload
	/// matches events that pass an error. The string is ignored.
	/// </summary>
	private void CleanupConsumeItemCall()
	{
		CleanupConsumeItemCall(string.Empty);
	}
	
	private void CleanupConsumeItemCall(string notUsed = "")
	{
		NetworkProgressIndicator.DismissIndicator(this);
		// Removing a delegate that is not subscribed does nothing for C# events, so this can
		// safely run from any of the paths.
		UserInventoryManager.FetchInventorySucceeded -= HandleFetchInventorySucceeded;
		UserInventoryManager.FetchInventorySucceeded -= CleanupConsumeItemCall;
		UserInventoryManager.ConsumeItemFailed -= CleanupConsumeItemCall;
		UserInventoryManager.FetchInventoryFailed -= CleanupConsumeItemCall;
	}
	
	private void CleanupDisplayNameEvents()
	{
		NetworkProgressIndicator.DismissIndicator(this);
		UserManager.DisplayNameUpdateSucceeded -= HandleDisplayNameUpdateSucceeded;
		UserManager.DisplayNameUpdateFailed -= HandleDisplayNameUpdateFailed;
		UserManager.DisplayNameUnavailable -= HandleDisplayNameUnavailable;
	}
}
