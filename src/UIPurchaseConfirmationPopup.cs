/*
 * Shows a single purchase confirmation popup with an item's name, icon, optional description and
 * one buy button per currency. The static _isOpen flag allows only one at a time: CreatePopup
 * returns null while one is open, and OnDestroy clears the flag. For a champion-specific item
 * whose owner champions the user lacks, the popup offers a champion profile instead. While alive
 * it listens for inventory and purchase events: a fetch success closes it, a fetch failure reloads
 * the login scene, and a purchase failure shows the error.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class UIPurchaseConfirmationPopup : UIBasePopup
{
	[SerializeField]
	private Text 				_itemName;
	[SerializeField]
	private Text				_description;
	[SerializeField]
	private Image 				_itemIcon;
	[SerializeField]
	private UIBuyPopupButton	_buyButtonPrefab;
	[SerializeField]
	private Transform			_buyButtonParent;
	
	private BaseProfile 		_displayedGameItem;
	
	private static ResourcesPrefab _popupPrefab = new ResourcesPrefab("GUI/UI_PurchaseConfirmationPopup");
	private static bool _isOpen = false;
	public static UIPurchaseConfirmationPopup CreatePopup(BaseProfile profile, bool useDescription = false, List<Enums.CurrencyType> currencies = null)
	{
		if ( !_isOpen )
		{
			// Spawned on the popup canvas and rendered above other elements.
			GameObject go = UIElementSpawner.CreateElementRenderedOnTop(_popupPrefab.Prefab, UICanvasType.Popup);
			
			UIPurchaseConfirmationPopup script = go.GetComponent<UIPurchaseConfirmationPopup>();
			script.Populate(GetProfileForChampionOwnership(profile), useDescription, currencies);

			_isOpen = true;
			return script;
		}
		Debug.LogWarning("Trying to open popup while another one exists");
		return null;
	}

	private static BaseProfile GetProfileForChampionOwnership(BaseProfile profile)
	{
		var championProfile = profile as ChampionSpecificProfile;
		if (championProfile != null &&
		    championProfile.ChampionOwner != Enums.ChampionType.None &&
		    !UserHasOwnerChampion(championProfile))
		{
			// The replacement is the champion currently shown in the main menu, not necessarily
			// the item's owner. That champion must be a key in ChampionsByChampion.
			return ProfileManager.Instance.ChampionsByChampion[MainMenuCharacterDisplayerController.Instance.DisplayedChampion.ChampionOwner];
		}

		return profile;
	}

	private static bool UserHasOwnerChampion(ChampionSpecificProfile profile)
	{
		if (profile != null)
		{
			// Owning any one of the owner champions is enough. A null profile counts as not owned.
			foreach (var champion in profile.ChampionOwners)
			{
				if (UserInventoryManager.HasGameItem(ProfileManager.Instance.ChampionsByChampion[champion].GameItemId))
				{
					return true;
				}
			}	
		}
		return false;
	}

	// Override from UIBasePopup
	protected override void Awake()
	{
		base.Awake();
		// These subscriptions exist only between Awake and OnDestroy.
		UserInventoryManager.FetchInventorySucceeded += HandleFetchInventorySucceeded;
		UserInventoryManager.FetchInventoryFailed += HandleFetchInventoryFailed;
		PurchasingManager.PurchaseGameItemFailed += HandlePurchaseGameItemFailed;
	}

	private void HandleFetchInventoryFailed()
	{
		// This message treats the purchase as done. The error popup's callback loads the login
		// scene.
		UIConfirmMenu.CreateErrorPopup("Purchase was successful, but could not fetch inventory. Reloading game to try again.", SceneLoader.LoadLogin, "Ok");
	}

	private void HandlePurchaseGameItemFailed(string error = "")
	{
		UIConfirmMenu.CreateErrorPopup(error, null, "Ok");
	}

	private void HandleFetchInventorySucceeded()
	{
		Destroy(gameObject);
	}
	
	public void Populate(BaseProfile profile, bool useDescription = false,
		List<Enums.CurrencyType> currencies = null)
	{
		// The description is written only when requested; otherwise the text keeps the prefab's
		// content.
		if (useDescription)
		{
			_description.text = profile.Description;
		}
		_displayedGameItem = profile;
		_itemName.text = profile.Name;
		
		_itemIcon.sprite = ObmeLorResources.Instance.Load<Sprite>(profile.GetIconPath());
		
		CreateBuyButtons(currencies);
	}
	
	private void CreateBuyButtons(List<Enums.CurrencyType> currencies = null)
	{
		// A null list gives one button per Cost entry. Otherwise only listed currencies present in
		// Cost get buttons; for example, two currencies where Cost has only the first give one
		// button and one warning.
		if (currencies == null)
		{
			foreach(var item in _displayedGameItem.Cost)
			{
				var buyButton = Instantiate( _buyButtonPrefab ) as UIBuyPopupButton;
				buyButton.transform.SetParent(_buyButtonParent, false);
				buyButton.Populate(_displayedGameItem, item.Key);
			}	
		}
		else
		{
			foreach (var currency in currencies)
			{
				if (_displayedGameItem.Cost.ContainsKey(currency))
				{
					var buyButton = Instantiate(_buyButtonPrefab) as UIBuyPopupButton;
					buyButton.transform.SetParent(_buyButtonParent, false);
					buyButton.Populate(_displayedGameItem, currency);
				}
				else
				{
					Debug.LogWarning("Can't show " + _displayedGameItem.GameItemId + "'s " + currency + " price.");
				}
			}
		}
	}

	void OnDestroy()
	{
		UserInventoryManager.FetchInventorySucceeded -= HandleFetchInventorySucceeded;
		UserInventoryManager.FetchInventoryFailed -= HandleFetchInventoryFailed;
		PurchasingManager.PurchaseGameItemFailed -= HandlePurchaseGameItemFailed;
		_isOpen = false;
	}
}
