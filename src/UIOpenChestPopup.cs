/*
 * Shows a chest-opening reward popup. CreatePopup instantiates the prefab and calls Init, which
 * spawns the model for the chest type under the 3D anchor and starts it spinning. Populate must
 * run before the open button is pressed: it turns the server result into the description text and
 * the reward asset, records whether that asset is a 3D model or a sprite, and sends tracking
 * events. Awake hides the main and popup canvases until OnDestroy restores them. The open button
 * starts a coroutine that plays the open clip, shrinks the chest and reveals the reward.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Collections;


public class UIOpenChestPopup : UIBasePopup
{
	private const string CURRENCY_BAG = "CurrencyBagMed";
	private const string CHEST_OPEN_ANIMATION = "open";

	[SerializeField] private Image _2dImage; 
	
	[SerializeField] private Transform			_3dAnchor;
	[SerializeField] private Button 			_okayButton;
	[SerializeField] private Button 			_openButton;
	[SerializeField] private Text				_rewardDescription;
	[SerializeField] private GameObject			_tapToOpen; 
	[SerializeField] private Transform			_glow;
	
	private Object 	_rewardAsset;
	private bool 	_is3DObject;
	private Enums.ChestType	_chestType;
	
	private GameObject 		_chest;
	private Animation 		_chestanimation;
	
	/// <summary>
	/// Resource path of the popup prefab; CreatePopup instantiates from it.
	/// </summary>
	private static ResourcesPrefab _popupPrefab = new ResourcesPrefab("GUI/UI_OpenChestPopup");
	
	public static UIOpenChestPopup CreatePopup(Enums.ChestType chestType)
	{
		// Awake runs inside Instantiate, so the canvases are already hidden and the buttons wired
		// before Init runs.
		GameObject go = Instantiate(_popupPrefab.Prefab);
		UIOpenChestPopup script = go.GetComponent<UIOpenChestPopup>();

		script.Init(chestType);
		
		return script;
	}
	
	
	// Init the UI elements with objects from the generated chest.
	public void Init(Enums.ChestType chestType)
	{
		_chestType = chestType;
		// The path comes from the enum member's name, so each ChestType needs a prefab under
		// MenuObjects/Chest with exactly that name.
		var objPrefab = ObmeLorResources.Instance.Load("MenuObjects/Chest/" + _chestType.ToString()) as GameObject;
		
		_chest = (GameObject)GameObject.Instantiate(objPrefab);
		
		// Spins the chest -360 degrees around y every 4 seconds, linearly and forever, until
		// OpenChestRoutine calls iTween.Stop.
		iTween.RotateAdd(_chest, iTween.Hash(
				"y", -360,
				"looptype", iTween.LoopType.loop,
				"time", 4,
				"easetype", iTween.EaseType.linear));
		
		// The chest prefab's root must carry an Animation with an "open" clip. Parenting with
		// worldPositionStays false keeps the prefab's local pose under the anchor.
		_chestanimation = _chest.GetComponent<Animation>();
		_chestanimation.transform.SetParent(_3dAnchor, false);
	}
	
	/// <summary>
	/// Expects the keys rewardItem, rewardAmount, freeChest and rewardType. A missing key throws, a
	/// non-numeric amount throws FormatException, and rewardType must name a ChestLootType member.
	/// </summary>
	public void Populate(Dictionary<string, object> results)
	{
		_tapToOpen.SetActive(true);
		_openButton.gameObject.SetActive(true);
		
		string rewardItem = results["rewardItem"].ToString();
		int rewardAmount = int.Parse(results["rewardAmount"].ToString());
		string chestId = results["freeChest"].ToString();
		Enums.ChestLootType rewardType = (Enums.ChestLootType)System.Enum.Parse(typeof(Enums.ChestLootType),
			results["rewardType"].ToString());

		string rewardDescription = "You got ";
		
		switch (rewardType)
		{
			case Enums.ChestLootType.GoldBundle:
				var bundleProfile = ProfileManager.Instance.GetConsumableProfile(rewardItem);
                if (bundleProfile != null && bundleProfile.CurrencyBundle != null)
                {
	                // The gold shown is the bundle's soft-currency entry cast to int; rewardAmount
	                // is not used for this case.
	                int goldAmount = (int)bundleProfile.CurrencyBundle[Enums.CurrencyType.SoftCurrency];
	                rewardDescription += goldAmount.ToString() + " gold!";
	                EventTrackingManager.SendResourceGainEvent(goldAmount,
		                Enums.CurrencyType.SoftCurrency,
		                EventTrackingManager.ResourceItemTypes.Chest,
		                _chestType.ToString());
	                EventTrackingManager.SendDesignEvent("Chest",
		                goldAmount,
		                _chestType.ToString(),
		                chestId,
		                rewardType.ToString(),
		                bundleProfile.GameItemId);
                }
                else
                {
	                Debug.LogWarning("Can't find " + rewardItem + "'s profile");
	                rewardDescription += "a gold bundle!";
                }

				// The currency bag model is used for gold even when the bundle profile is missing.
				_rewardAsset = ObmeLorResources.Instance.Load("MenuObjects/CurrencyBagMed");
				_is3DObject = true;
				
				break;
			
			case Enums.ChestLootType.Icon:
				var iconProfile = ProfileManager.Instance.GetAccountIconProfile(rewardItem);
				// When the icon profile is missing, neither the asset nor a suffix is set, so the
				// text stays "You got ".
				if (iconProfile != null)
				{
					rewardDescription += "a " + iconProfile.Name + " icon!";
					
					_rewardAsset = ObmeLorResources.Instance.
						Load<Sprite>(iconProfile.GetIconPath());
					_is3DObject = false;
					EventTrackingManager.SendDesignEvent("Chest", _chestType.ToString(), chestId,
						iconProfile.Type.ToString(), iconProfile.GameItemId);
				}
				else
				{
					Debug.LogWarning("Can't find " + rewardItem + "'s profile");
				}
				
				break;
			
			case Enums.ChestLootType.ArmorPiece:
			case Enums.ChestLootType.TitaniumPiece:
				// rewardItem is a numeric currency id. It is the key into CURRENCY_DICTIONARY and
				// is also cast to CurrencyType for tracking. For example, an amount of 3 gives "3
				// <friendlyName>s!", and 1 gives "1 <friendlyName>!".
				var currInfo = Constants.PlayFabConstants.CURRENCY_DICTIONARY[int.Parse(rewardItem)];
				var plural = rewardAmount > 1 ? "s!" : "!";
				rewardDescription += rewardAmount + " " + currInfo.friendlyName + plural;
				
				_rewardAsset = ObmeLorResources.Instance.Load<Sprite>(currInfo.iconPath);
				_is3DObject = false;

				EventTrackingManager.SendResourceGainEvent(rewardAmount,
					(Enums.CurrencyType)int.Parse(rewardItem),
					EventTrackingManager.ResourceItemTypes.Chest,
					_chestType.ToString());

				EventTrackingManager.SendDesignEvent("Chest", rewardAmount, _chestType.ToString(), chestId,
					rewardType.ToString(), string.Empty);
				break;
				
			case Enums.ChestLootType.Armor:
				var armorProfile = ProfileManager.Instance.GetArmorProfile(rewardItem);
				if (armorProfile != null)
				{
					var champion = armorProfile.ChampionOwner.ToString().UppercaseFirstLetter();
					rewardDescription += champion + " " + armorProfile.Name + " Armor!";
					EventTrackingManager.SendDesignEvent("Chest", _chestType.ToString(), chestId,
						armorProfile.Type.ToString(), armorProfile.GameItemId);
				}
				else
				{
					Debug.LogWarning("Can't find consumable profile " + rewardItem);
				}
				// The armor model is loaded by rewardItem whether or not the profile lookup
				// succeeded.
				_rewardAsset = ObmeLorResources.Instance.Load("MenuObjects/Armor/" + rewardItem);
				_is3DObject = true;
				break;

			default:
			{
				Debug.LogWarning("Undefined ChestLootType");
				break;
			}
		}

		_rewardDescription.text = rewardDescription;
	}
	
	//called when completely instantiated
	protected override void Awake()
	{
		base.Awake();
		UIRoot.MainCanvas.gameObject.SetActive(false);
		UIRoot.PopupCanvas.gameObject.SetActive(false);
		_openButton.onClick.AddListener(OpenChest);
		_okayButton.onClick.AddListener(DestroyPopup);
	}

	void OnDestroy()
	{
		UIRoot.MainCanvas.gameObject.SetActive(true);
		UIRoot.PopupCanvas.gameObject.SetActive(true);
	}
	
	// Start opening the chest, after a delay the reward shows
	private void OpenChest()
	{
		StartCoroutine(OpenChestRoutine());
	}
	
	/// <summary>
	/// The chest rotates back to zero over 0.7s, and the 0.8s wait lets that finish. The routine
	/// then polls each frame until the open clip stops.
	/// </summary>
	private IEnumerator OpenChestRoutine()
	{
		_chestanimation.Stop();
		_chestanimation.Play(CHEST_OPEN_ANIMATION);
		
		_tapToOpen.SetActive(false);
		_openButton.gameObject.SetActive(false);
		
		// Stops the looping spin from Init so that RotateTo is not fighting it.
		iTween.Stop(_chest);
		
		iTween.RotateTo(_chest, iTween.Hash(
				"rotation", Vector3.zero,
				"time", 0.7));
		
		yield return new WaitForSeconds(0.8f);
		
		while( _chestanimation.isPlaying )
		{
			yield return null;
		}
		
		_rewardDescription.gameObject.SetActive(true);
		_okayButton.gameObject.SetActive(true);
		
		// The chest shrinks to zero over 0.5s while the reward grows from zero over the same 0.5s,
		// so the two overlap.
		iTween.ScaleTo(_chest, Vector3.zero, 0.5f);
		
		GameObject reward = null;
		
		if ( _is3DObject )
		{
			// A 3D reward is a new instance under the same anchor as the chest.
			var objPrefab = _rewardAsset as GameObject;
			reward = (GameObject)GameObject.Instantiate(objPrefab);
			reward.transform.SetParent(_3dAnchor, false);		
		}
		else
		{
			// A 2D reward reuses the serialized image, so no object is created.
			_2dImage.sprite = _rewardAsset as Sprite;
			reward = _2dImage.gameObject;
			_2dImage.gameObject.SetActive(true);
		}
		
		_glow.gameObject.SetActive(true);
		
		iTween.ScaleFrom(reward, Vector3.zero, 0.5f);
		
		// Waits 0.6s so ScaleFrom finishes first, then spins the reward +360 per 4 seconds,
		// opposite to the chest.
		yield return new WaitForSeconds(0.6f);
		
		iTween.RotateAdd(reward, iTween.Hash(
				"y", 360,
				"looptype", iTween.LoopType.loop,
				"time", 4,
				"easetype", iTween.EaseType.linear));
	}
}
