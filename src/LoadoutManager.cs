/*
 * Keeps one Loadout per champion type, tracks which one is current, and applies equip requests
 * from equip-menu events, purchases and direct calls to that current loadout. Init resets state
 * and registers the handlers. Once the network is ready, SetupLoadouts builds default loadouts,
 * restores the last played champion and account icon from user custom data, and selects the
 * current loadout. Each equip through the setters records the profile under a category key.
 * SaveLoadouts later saves every loadout, pushes the current one to the Photon player, and turns
 * those records into analytics events before clearing them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class LoadoutManager
{
	public const int MAX_NUMBER_CONSUMABLES = 3;

	#region Member Fields
	/// <summary>
	/// Created on first read of Instance with no explicit constructor, so every field stays unset
	/// until Init runs.
	/// </summary>
	private static LoadoutManager _instance;

	private Loadout _currentLoadout;
	/// <summary>
	/// Filled only by AddDefaultLoadout; SwitchCurrentLoadout ignores champions that have no entry
	/// here.
	/// </summary>
	private Dictionary<Enums.ChampionType, Loadout> _loadoutDictionary;
	private Enums.ChampionType _lastPlayedCharacter;
	private AccountIconProfile _equippedAccountIcon;

	/// <summary>
	/// Latest profile per category key, such as "Champion" or champion name plus Type. Emptied by
	/// SendEquippedItemsEvents.
	/// </summary>
	private Dictionary<string, BaseProfile> _newlyEquippedItems;
	#endregion

	#region Properties and Events
	public event Action LoadoutSwitched;

	public AccountIconProfile EquippedAccountIcon
	{
		get { return _equippedAccountIcon; }
	}

	public static LoadoutManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new LoadoutManager();
			}
			return _instance;
		}
	}
	#endregion



	#region Startup Methods
	/// <summary>
	/// Each handler is removed before it is added, so calling Init again does not register it
	/// twice. It also discards all loadouts and tracked equips, leaving no current loadout until
	/// SetupLoadouts runs.
	/// </summary>
	public void Init()
	{
		_currentLoadout = null;
		_lastPlayedCharacter = Enums.ChampionType.oliver; // we start with oliver by default
		_equippedAccountIcon = new AccountIconProfile();

		_loadoutDictionary = new Dictionary<Enums.ChampionType, Loadout>();
		_newlyEquippedItems = new Dictionary<string, BaseProfile>();

		NetworkInitializationManager.NetworkFullyInitialized -= SetupLoadouts;
		CharacterManager.FetchUsersCharactersSucceeded -= UpdateLoadouts;
		BBLGameManager.Instance.OnWillPause -= SaveLoadouts;
		BBLGameManager.Instance.ApplicationWillQuit -= SaveLoadouts;
		MainMenuSceneController.LeftMainMenuState -= TrySaveLoadout;
		UIEquipMenuSkinGridController.SkinSelected -= TryEquipSkin;
		UIEquipMenuWeaponGridController.WeaponSelected -= TryEquipWeapon;
		UIEquipMenuArmorGridController.ArmorSelected -= TryEquipArmor;
		UIEquipMenuAbilityGridController.AbilitySelected -= TryEquipAbility;
		PurchasingManager.PurchaseGameItemSucceeded -= TryEquipPurchase;
		UIAccountIconGridController.IconSelected -= EquipAccountIcon;

		NetworkInitializationManager.NetworkFullyInitialized += SetupLoadouts;
		CharacterManager.FetchUsersCharactersSucceeded += UpdateLoadouts;
		BBLGameManager.Instance.OnWillPause += SaveLoadouts;
		BBLGameManager.Instance.ApplicationWillQuit += SaveLoadouts;
		MainMenuSceneController.LeftMainMenuState += TrySaveLoadout;
		UIEquipMenuSkinGridController.SkinSelected += TryEquipSkin;
		UIEquipMenuWeaponGridController.WeaponSelected += TryEquipWeapon;
		UIEquipMenuArmorGridController.ArmorSelected += TryEquipArmor;
		UIEquipMenuAbilityGridController.AbilitySelected += TryEquipAbility;
		PurchasingManager.PurchaseGameItemSucceeded += TryEquipPurchase;
		UIAccountIconGridController.IconSelected += EquipAccountIcon;
	}

	/// <summary>
	/// Dispatches on the runtime type of the resolved profile. A champion purchase switches to that
	/// champion's loadout instead of equipping an item. If no profile is found, every "is" test is
	/// false and nothing happens.
	/// </summary>
	private void TryEquipPurchase(string gameItemPurchased, Enums.CurrencyType currency) // auto-equip anything a user purchases
	{
		BaseProfile baseProfile = ProfileManager.Instance.GetUnknownProfile(gameItemPurchased); // check all profiles now so we don't have to check all but one
		if (baseProfile is ChampionProfile)
		{
			ChampionProfile championProfile = baseProfile as ChampionProfile;
			SwitchCurrentLoadout(championProfile.ChampionOwner);
		}
		else if (baseProfile is WeaponProfile)
		{
			SetEquippedWeapon(baseProfile as WeaponProfile);
		}
		else if (baseProfile is SkinProfile)
		{
			SetEquippedSkin(baseProfile as SkinProfile);
		}
		else if (baseProfile is ArmorProfile)
		{
			AddArmorPiece(baseProfile as ArmorProfile);
		}
		else if (baseProfile is AbilityProfile)
		{
			AbilityProfile abilityProfile = baseProfile as AbilityProfile;
			SetEquippedAbility(abilityProfile, (Enums.AbilitySlot)abilityProfile.Tier);
		}
	}

	/// <summary>
	/// The Try* handlers equip only items the user's inventory holds. The setters they call also do
	/// nothing while no loadout is current.
	/// </summary>
	private void TryEquipWeapon(WeaponProfile weapon)
	{
		if (UserInventoryManager.HasGameItem(weapon.GameItemId))
		{
			SetEquippedWeapon(weapon);
		}
	}

	private void TryEquipSkin(SkinProfile skin)
	{
		if (UserInventoryManager.HasGameItem(skin.GameItemId))
		{
			SetEquippedSkin(skin);
		}
	}

	private void TryEquipArmor(ArmorProfile armor)
	{
		if (UserInventoryManager.HasGameItem(armor.GameItemId))
		{
			AddArmorPiece(armor);
		}
	}

	private void TryEquipAbility(AbilityProfile ability)
	{
		if (UserInventoryManager.HasGameItem(ability.GameItemId))
		{
			SetEquippedAbility(ability, (Enums.AbilitySlot)ability.Tier);
		}
	}

	public void EquipAccountIcon(AccountIconProfile profile)
	{
		_equippedAccountIcon = profile;
	}

	/// <summary>
	/// Order matters here. Defaults must exist before SwitchCurrentLoadout, which skips champions
	/// with no entry. The last played champion must be loaded first, so the right loadout is
	/// current before it is sent to the Photon player.
	/// </summary>
	private void SetupLoadouts()
	{
		CreateDefaultLoadouts();
		LoadLastPlayedCharacter();
		LoadEquippedAccountIcon();
		SwitchCurrentLoadout(_lastPlayedCharacter);
		PhotonConnectionManager.Instance.SetPlayerLoadout();
	}

	public void CreateDefaultLoadouts()
	{
		AddDefaultLoadout(Enums.ChampionType.oliver);
		AddDefaultLoadout(Enums.ChampionType.astoria);
		AddDefaultLoadout(Enums.ChampionType.riggs);
		AddDefaultLoadout(Enums.ChampionType.wil);
		AddDefaultLoadout(Enums.ChampionType.graham);
	}

	/// <summary>
	/// Adds a loadout only when the champion has none, so repeated calls keep existing loadouts.
	/// The champion profile is looked up by enum name. If it is missing, the loadout is still
	/// stored with every slot unset.
	/// </summary>
	private void AddDefaultLoadout(Enums.ChampionType characterType)
	{
		if (!_loadoutDictionary.ContainsKey(characterType))
		{
			Loadout l = new Loadout();
			l.Character = ProfileManager.Instance.GetPlayerProfile(characterType.ToString());
			if (l.Character != null)
			{
				l.PrimaryWeapon = ProfileManager.Instance.GetWeaponProfile(l.Character.DefaultPrimaryWeaponLabel);
				l.SecondaryWeapon = ProfileManager.Instance.GetWeaponProfile(l.Character.DefaultSecondaryWeaponLabel);
				l.Skin = ProfileManager.Instance.GetSkinProfile(l.Character.DefaultSkin);
				l.AbilitySlot1 = ProfileManager.Instance.GetAbilityProfile(l.Character.DefaultAbilitySlot1Label);
				l.AbilitySlot2 = ProfileManager.Instance.GetAbilityProfile(l.Character.DefaultAbilitySlot2Label);
				l.AbilitySlot3 = ProfileManager.Instance.GetAbilityProfile(l.Character.DefaultAbilitySlot3Label);
				l.JumpSlot = ProfileManager.Instance.GetAbilityProfile("jump");
				l.Armor = new ArmorLoadout();
			}
			_loadoutDictionary.Add(characterType, l);
		}
	}

	/// <summary>
	/// A champion equal to default(Enums.ChampionType), the value zero, resets all loadouts.
	/// whatToReset is passed unchanged to each Loadout.
	/// </summary>
	public void ResetLoadout(Enums.ChampionType champion, params Constants.ItemType[] whatToReset)
	{
		if (champion == default(Enums.ChampionType)) // reset all
		{
			foreach (Loadout l in _loadoutDictionary.Values)
			{
				l.ResetToDefault(whatToReset);
			}
		}
		else
		{
			// A champion with no entry makes the indexer throw KeyNotFoundException.
			_loadoutDictionary[champion].ResetToDefault(whatToReset);
		}
	}

	/// <summary>
	/// Unsubscribes itself first, so it runs at most once per Init. It then refreshes every loadout
	/// before pushing the current one.
	/// </summary>
	private void UpdateLoadouts()
	{
		CharacterManager.FetchUsersCharactersSucceeded -= UpdateLoadouts;
		foreach (Loadout l in _loadoutDictionary.Values)
		{
			l.UpdateLoadout();
		}
		PhotonConnectionManager.Instance.SetPlayerLoadout();
	}

	/// <summary>
	/// Runs on pause, on quit and when the customize-champion menu is left. Equips recorded since
	/// the last save are reported and then forgotten.
	/// </summary>
	public void SaveLoadouts()
	{
		PhotonConnectionManager.Instance.SetPlayerLoadout();
		List<Loadout> loadouts = new List<Loadout>(_loadoutDictionary.Values);
		for (int i = 0; i < loadouts.Count; i++)
		{
			loadouts[i].SaveLoadout();
		}
		SendEquippedItemsEvents();
	}

	private void TrySaveLoadout(Enums.MainMenuState leftState)
	{
		if (leftState == Enums.MainMenuState.CustomizeChampion)
		{
			SaveLoadouts();
		}
	}

	/// <summary>
	/// When nothing is stored, it writes the default set in Init, so the key exists afterward. A
	/// stored name that is not an Enums.ChampionType member makes Enum.Parse throw.
	/// </summary>
	private void LoadLastPlayedCharacter()
	{
		string lastPlayed = UserManager.CustomDataValue("lastPlayedCharacter");
		if (lastPlayed != System.String.Empty)
		{
			_lastPlayedCharacter = (Enums.ChampionType)System.Enum.Parse(typeof(Enums.ChampionType), lastPlayed);
		}
		else
		{
			SaveLastPlayedCharacter();
		}
	}

	/// <summary>
	/// With no stored id, the blank AccountIconProfile created in Init is kept and saved.
	/// </summary>
	private void LoadEquippedAccountIcon()
	{
		string equipped = UserManager.CustomDataValue("equippedAccountIcon");
		if (equipped != System.String.Empty)
		{
			_equippedAccountIcon = ProfileManager.Instance.GetAccountIconProfile(equipped);
		}
		else
		{
			SaveEquippedAccountIcon();
		}
	}

	private void SaveLastPlayedCharacter()
	{
		Dictionary<string, string> customData = new Dictionary<string, string>();
		customData.Add("lastPlayedCharacter", _lastPlayedCharacter.ToString());
		UserManager.UpdateUserCustomData(customData, false, true);
	}

	public void SaveEquippedAccountIcon()
	{
		Dictionary<string, string> customData = new Dictionary<string, string>();
		customData.Add("equippedAccountIcon", _equippedAccountIcon.GameItemId);
		UserManager.UpdateUserCustomData(customData, true, true);
	}

	/// <summary>
	/// The outgoing loadout is written back before _currentLoadout is replaced. LoadoutSwitched
	/// fires only after the new loadout is in place, so handlers see the new champion.
	/// </summary>
	public void SwitchCurrentLoadout(Enums.ChampionType characterType)
	{
		if (_loadoutDictionary.ContainsKey(characterType))
		{
			_lastPlayedCharacter = characterType;
			SaveCurrentLoadoutLocally();
			_currentLoadout = _loadoutDictionary[characterType];
			TrackNewlyEquippedItem("Champion", _currentLoadout.Character); // this will override the currently tracked champion with just the last version we have equipped over the course of this whole loadout
			RaiseLoadoutSwitched();

			if (LastPlayedCharacterHasChanged()) // only do this if it is the first time, or it has actually changed
			{
				SaveLastPlayedCharacter();
			}
		}
	}

	private void RaiseLoadoutSwitched()
	{
		if (LoadoutSwitched != null)
		{
			LoadoutSwitched();
		}
	}

	/// <summary>
	/// Matters after SetCurrentLoadout, whose loadout object is not in the dictionary until it is
	/// written back here on the next switch.
	/// </summary>
	private void SaveCurrentLoadoutLocally()
	{
		if (_currentLoadout != null)
		{
			_loadoutDictionary[_currentLoadout.Character.ChampionOwner] = _currentLoadout;
		}
	}

	/// <summary>
	/// Returns true when nothing is stored. For example, stored "riggs" while _lastPlayedCharacter
	/// is riggs gives false, so no write happens.
	/// </summary>
	private bool LastPlayedCharacterHasChanged()
	{
		string lastPlayed = UserManager.CustomDataValue("lastPlayedCharacter");
		if (lastPlayed != System.String.Empty)
		{
			Enums.ChampionType champType = (Enums.ChampionType)System.Enum.Parse(typeof(Enums.ChampionType), lastPlayed);
			return !champType.Equals(_lastPlayedCharacter);
		}
		return true;
	}

	/// <summary>
	/// Unlike SwitchCurrentLoadout, this neither updates the last played champion nor records a
	/// champion equip.
	/// </summary>
	public void SetCurrentLoadout(Loadout loadout)
	{
		SaveCurrentLoadoutLocally();
		_currentLoadout = loadout;
		RaiseLoadoutSwitched();
	}

	/// <summary>
	/// Returns an empty string rather than null when no loadout is current;
	/// GetCurrentLoadoutDictionary likewise returns an empty dictionary.
	/// </summary>
	public string SerializeCurrentLoadout()
	{
		if (_currentLoadout != null)
		{
			return _currentLoadout.Serialize();
		}
		return String.Empty;
	}

	public Dictionary<string, string> GetCurrentLoadoutDictionary()
	{
		if (_currentLoadout != null)
		{
			return _currentLoadout.GenerateLoadoutDictionary();
		}
		return new Dictionary<string, string>();
	}

	public ChampionProfile GetCurrentPlayerProfile()
	{
		if (_currentLoadout != null && _currentLoadout.Character != null)
		{
			return _currentLoadout.Character;
		}
		return null;
	}

	/// <summary>
	/// Null when no loadout is current or the slot is empty. Slots other than Primary and Secondary
	/// throw NotImplementedException.
	/// </summary>
	public WeaponProfile GetEquippedWeapon(Enums.WeaponSlots slot)
	{
		switch (slot)
		{
			case Enums.WeaponSlots.Primary:
				{
					if (_currentLoadout != null && _currentLoadout.PrimaryWeapon != null)
					{
						return _currentLoadout.PrimaryWeapon;
					}
					return null;
				}
			case Enums.WeaponSlots.Secondary:
				{
					if (_currentLoadout != null && _currentLoadout.SecondaryWeapon != null)
					{
						return _currentLoadout.SecondaryWeapon;
					}
					return null;
				}
			default: throw new NotImplementedException("Invalid weapon slot");
		}
	}

	/// <summary>
	/// The profile's own Slot picks the field. The tracking key is champion name plus weapon Type,
	/// for example "astoria" followed by the Type name, and it does not include the slot.
	/// </summary>
	private void SetEquippedWeapon(WeaponProfile profile)
	{
		if (_currentLoadout != null)
		{
			switch (profile.Slot)
			{
				case Enums.WeaponSlots.Primary: _currentLoadout.PrimaryWeapon = profile; break;
				case Enums.WeaponSlots.Secondary: _currentLoadout.SecondaryWeapon = profile; break;
				default: throw new NotImplementedException("Only primary and secondary weapons are supported");
			}
			
			string key = _currentLoadout.Character.ChampionOwner.ToString() + profile.Type.ToString();
			TrackNewlyEquippedItem(key, profile);
		}
	}

	/// <summary>
	/// Null when no loadout is current, when the slot is empty, or for an unhandled slot, which
	/// also logs a warning.
	/// </summary>
	public AbilityProfile GetEquippedAbility(Enums.AbilitySlot slot)
	{
		if (_currentLoadout != null)
		{
			switch (slot)
			{
				case Enums.AbilitySlot.Slot1: return _currentLoadout.AbilitySlot1;
				case Enums.AbilitySlot.Slot2: return _currentLoadout.AbilitySlot2;
				case Enums.AbilitySlot.Slot3: return _currentLoadout.AbilitySlot3;
				case Enums.AbilitySlot.Jump: return _currentLoadout.JumpSlot;
				default: Debug.LogWarning("Cannot get ability. No case for slot " + slot.ToString()); break;
			}
		}
		return null;
	}

	/// <summary>
	/// Jump and unknown slots only log a warning and leave the loadout unchanged. The key adds the
	/// slot name, so each ability slot keeps its own tracked entry.
	/// </summary>
	private void SetEquippedAbility(AbilityProfile ability, Enums.AbilitySlot slot)
	{
		if (_currentLoadout != null)
		{
			switch (slot)
			{
				case Enums.AbilitySlot.Slot1: _currentLoadout.AbilitySlot1 = ability; break;
				case Enums.AbilitySlot.Slot2: _currentLoadout.AbilitySlot2 = ability; break;
				case Enums.AbilitySlot.Slot3: _currentLoadout.AbilitySlot3 = ability; break;
				case Enums.AbilitySlot.Jump: Debug.LogWarning("Jump is a default ability and should not be set"); break;
				default: Debug.LogWarning("Cannot equip ability. No case for slot " + slot.ToString()); break;
			}

			string key = _currentLoadout.Character.ChampionOwner.ToString() + ability.Type.ToString() + slot.ToString();
			TrackNewlyEquippedItem(key, ability);
		}
	}

	public SkinProfile GetEquippedSkin()
	{
		if (_currentLoadout != null && _currentLoadout.Skin != null)
		{
			return _currentLoadout.Skin;
		}
		return null;
	}

	public void SetEquippedSkin(SkinProfile profile)
	{
		if (_currentLoadout != null)
		{
			_currentLoadout.Skin = profile;

			string key = _currentLoadout.Character.ChampionOwner.ToString() + profile.Type.ToString();
			TrackNewlyEquippedItem(key, profile);
		}
	}

	/// <summary>
	/// SetArmor places the piece by its own slot. The key includes that slot, so each armor slot is
	/// tracked separately.
	/// </summary>
	public void AddArmorPiece(ArmorProfile profile)
	{
		if (_currentLoadout != null)
		{
			_currentLoadout.Armor.SetArmor(profile);

			string key = _currentLoadout.Character.ChampionOwner.ToString() + profile.Type.ToString() + profile.Slot.ToString();
			TrackNewlyEquippedItem(key, profile);
		}
	}

	/// <summary>
	/// Empties the slot by storing an ArmorProfile built from the slot alone. Removals are not
	/// tracked for analytics.
	/// </summary>
	public void RemoveArmorPiece(Enums.ArmorSlots slot)
	{
		if (_currentLoadout != null)
		{
			_currentLoadout.Armor.SetArmor(new ArmorProfile(slot));
		}
	}

	/// <summary>
	/// Builds a new ArmorLoadout from the current one, or an empty one when no loadout or armor
	/// exists.
	/// </summary>
	public ArmorLoadout GetArmor()
	{
		if (_currentLoadout != null && _currentLoadout.Armor != null)
		{
			return new ArmorLoadout(_currentLoadout.Armor);
		}
		return new ArmorLoadout();
	}

	/// <summary>
	/// Unlike the other getters, this reads _currentLoadout.Armor directly, so it needs a current
	/// loadout with armor.
	/// </summary>
	public ArmorProfile GetArmorAtSlot(Enums.ArmorSlots slot)
	{
		return _currentLoadout.Armor.GetArmorAtSlot(slot);
	}
	#endregion

	/// <summary>
	/// Thirteen ids: the champion, the skin, both weapons, four armor slots, four ability slots
	/// including Jump, and the account icon. Every getter result is dereferenced, so each of these
	/// must be non-null.
	/// </summary>
	private string[] AllEquippedGameItemIds()
	{
		List<string> gameItemIds = new List<string>()
			{
				GetCurrentPlayerProfile().GameItemId,
				GetEquippedSkin().GameItemId,
				GetEquippedWeapon(Enums.WeaponSlots.Primary).GameItemId,
				GetEquippedWeapon(Enums.WeaponSlots.Secondary).GameItemId,
				GetArmorAtSlot(Enums.ArmorSlots.Head).GameItemId,
				GetArmorAtSlot(Enums.ArmorSlots.Body).GameItemId,
				GetArmorAtSlot(Enums.ArmorSlots.Arms).GameItemId,
				GetArmorAtSlot(Enums.ArmorSlots.Legs).GameItemId,
				GetEquippedAbility(Enums.AbilitySlot.Slot1).GameItemId,
				GetEquippedAbility(Enums.AbilitySlot.Slot2).GameItemId,
				GetEquippedAbility(Enums.AbilitySlot.Slot3).GameItemId,
				GetEquippedAbility(Enums.AbilitySlot.Jump).GameItemId,
				_equippedAccountIcon.GameItemId
			};
		return gameItemIds.ToArray();
	}

	/// <summary>
	/// Matches by game item id, not by profile instance.
	/// </summary>
	public bool ProfileIsEquipped(BaseProfile profile)
	{
		string[] gameItemIds = AllEquippedGameItemIds();
		for (int i = 0; i < gameItemIds.Length; i++)
		{
			if (profile.GameItemId == gameItemIds[i])
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Adds or overwrites, so each key holds only the latest profile equipped since the last save.
	/// </summary>
	private void TrackNewlyEquippedItem(string key, BaseProfile profile) // this allows us to track the last profile equipped for each category
	{
		if (!_newlyEquippedItems.ContainsKey(key))
		{
			_newlyEquippedItems.Add(key, profile);
		}
		else
		{
			_newlyEquippedItems[key] = profile;
		}
	}

	/// <summary>
	/// Sends one "Customization" design event per tracked profile. Skins and champions send Type
	/// then id. Weapons and armor send Type, slot, then id. Abilities send Type, the slot taken
	/// from Tier, then id. Other profile types send nothing but are cleared with the rest.
	/// </summary>
	private void SendEquippedItemsEvents()
	{
		string itemType = "Customization";
		foreach (BaseProfile p in _newlyEquippedItems.Values)
		{
			if (p is SkinProfile || p is ChampionProfile)
			{
				EventTrackingManager.SendDesignEvent(itemType, p.Type.ToString(), p.GameItemId, string.Empty, string.Empty);
			}
			else if (p is WeaponProfile)
			{
				WeaponProfile wp = p as WeaponProfile;
				EventTrackingManager.SendDesignEvent(itemType, wp.Type.ToString(), wp.Slot.ToString(), wp.GameItemId, string.Empty);
			}
			else if (p is ArmorProfile)
			{
				ArmorProfile ap = p as ArmorProfile;
				EventTrackingManager.SendDesignEvent(itemType, ap.Type.ToString(), ap.Slot.ToString(), ap.GameItemId, string.Empty);
			}
			else if (p is AbilityProfile)
			{
				AbilityProfile ap = p as AbilityProfile;
				EventTrackingManager.SendDesignEvent(itemType, ap.Type.ToString(), ((Enums.AbilitySlot)ap.Tier).ToString(), ap.GameItemId, string.Empty);
			}
		}
		_newlyEquippedItems.Clear();
	}
}
