/*
 * Builds typed lookup tables of game profiles from the game item list and serves them through
 * label-based getters and filtered queries. A single lazily created instance clears its tables,
 * loads at once if GameItemManager already holds items, and subscribes to GameItemsPopulated so
 * each later population clears and refills the tables. Each rebuild groups items by ItemType and
 * runs one loader per type. A loader wraps each item in a profile and files it in an id-keyed
 * table plus, for some types, by-champion and by-class indexes. The rebuild then links weapon
 * upgrade chains, adds per-slot empty armors, fills a combined id table and raises
 * LoadProfilesCompleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ProfileManager {
	public const string DEFAULT_LABEL = "default";
	private const string CHALLENGE_DATA_LABEL = "challenge";
	private const string WEEKLY_CHALLENGE_DATA_LABEL = "weekly";
	/// <summary>
	/// Raised at the end of each rebuild, before HasPopulated is set, so on the first load handlers
	/// still read HasPopulated as false even though the tables are already filled.
	/// </summary>
	public event System.Action LoadProfilesCompleted;
	
	private const string ENEMY_DEFAULT_PREFAB_NAME = "huggable_basic_AI"; 
	private const float ENEMY_DEFAULT_FORWARD_SPEED = 3.5f;
	public const string AUGMENT_PAGE_DEFAULT_LABEL = "apg00";
	
	/// <summary>
	/// Every rebuild replaces these id-keyed tables with new instances, so a caller that kept a
	/// reference to one keeps the old contents instead of seeing the reload.
	/// </summary>
	public Dictionary<string, AbilityProfile> Abilities {get; private set;}
	public Dictionary<string, AugmentProfile> Augments {get; private set;}
	public Dictionary<string, ChampionProfile> Champions {get; private set;}
	public Dictionary<string, ChampionProfile> Enemies {get; private set;}
	public Dictionary<string, WeaponProfile> Weapons {get; private set;}
	public Dictionary<string, MeleeWeaponProfile> MeleeWeapons {get; private set;}
	public Dictionary<string, StatusEffectProfile> StatusEffects {get; private set;}
	public Dictionary<string, EventProfile> Events {get; private set;}
	public Dictionary<string, BoostProfile> Boosts {get; private set;}
	public Dictionary<string, InAppPurchaseProfile> InAppPurchases {get; private set;}
	public Dictionary<string, CurrencyBagProfile> CurrencyBags {get; private set;}
	public Dictionary<string, SkinProfile> CharacterSkins {get; private set;}
	public Dictionary<string, AugmentPageProfile> AugmentPages {get; private set;}
	public Dictionary<string, ArmorProfile> Armors {get; private set;}
	public Dictionary<string, AnnouncerProfile> Announcers {get; private set; }
	public Dictionary<string, ConsumableProfile> Consumables { get; private set; }
	public Dictionary<string, AccountIconProfile> AccountIcons {get; private set;}


	public List<DailyChallengeProfile> DailyChallenges { get; private set;}
	public DailyChallengeProfile DailyChallenge {get{
		return null;
	}}

	public List<WeeklyChallengeProfile> WeeklyChallengeProfiles {get; private set;}
	public WeeklyChallengeProfile WeeklyChallenge { get {
			if ( WeeklyChallengeProfiles.Count > 0 ) {
				// Rotates through the loaded list by week: with a weekly id of 53 and four
				// profiles, 53 % 4 = 1 picks the second entry. The Count check above keeps the
				// modulo off zero.
				int challengeId = TimeManager.Instance.GetWeeklyId() % WeeklyChallengeProfiles.Count;
				return WeeklyChallengeProfiles[ challengeId ];
			}
			return null; // challenges not loaded
		}}
	
	/// <summary>
	/// Turns true after the first completed rebuild and ClearDictionaries does not reset it, so
	/// during a later rebuild it stays true while the tables are briefly empty.
	/// </summary>
	public bool HasPopulated { get; private set; }
	
	private static ProfileManager _instance;
	/// <summary>
	/// Combined table across several profile types; only PopulateAllGameProfilesDictionary assigns
	/// it, and GetProfile reads it.
	/// </summary>
	private Dictionary<string, BaseProfile> _allProfilesByGameItemId;
	
	public static ProfileManager Instance { 
		get { 
			_instance = _instance ?? new ProfileManager();
       		return _instance; 
		} 
	}
	
	private Dictionary<Enums.ChampionType, List<WeaponProfile>> _weaponsByChampion = new Dictionary<Enums.ChampionType, List<WeaponProfile>>();
	/// <summary>
	/// Returns a new outer dictionary but the same inner lists, so changing a returned list changes
	/// the manager's index, while adding or removing keys on the copy stays local. The other
	/// by-champion and by-class getters below behave the same way.
	/// </summary>
	public Dictionary<Enums.ChampionType, List<WeaponProfile>> WeaponsByChampion { get { return new Dictionary<Enums.ChampionType, List<WeaponProfile>>(_weaponsByChampion); } }
	
	private Dictionary<Enums.ChampionType, List<SkinProfile>> _skinsByChampion = new Dictionary<Enums.ChampionType, List<SkinProfile>>();
	public Dictionary<Enums.ChampionType, List<SkinProfile>> SkinsByChampion { get { return new Dictionary<Enums.ChampionType, List<SkinProfile>>(_skinsByChampion); } }
	
	private Dictionary<Enums.ChampionType, List<ArmorProfile>> _armorByChampion = new Dictionary<Enums.ChampionType, List<ArmorProfile>>();
	public Dictionary<Enums.ChampionType, List<ArmorProfile>> ArmorByChampion { get { return new Dictionary<Enums.ChampionType, List<ArmorProfile>>(_armorByChampion); } }
	
	private Dictionary<Enums.ChampionType, List<AbilityProfile>> _abilitiesByChampion = new Dictionary<Enums.ChampionType, List<AbilityProfile>>();
	public Dictionary<Enums.ChampionType, List<AbilityProfile>> AbilitiesByChampion { get { return new Dictionary<Enums.ChampionType, List<AbilityProfile>>(_abilitiesByChampion); } }
	
	private Dictionary<Enums.ChampionType, ChampionProfile> _championsByChampion = new Dictionary<Enums.ChampionType, ChampionProfile>();
	public Dictionary<Enums.ChampionType, ChampionProfile> ChampionsByChampion { get { return new Dictionary<Enums.ChampionType, ChampionProfile>(_championsByChampion); } }
	
	private Dictionary<Enums.WeaponClass, List<WeaponProfile>> _weaponsByClass = new Dictionary<Enums.WeaponClass, List<WeaponProfile>>();
	public Dictionary<Enums.WeaponClass, List<WeaponProfile>> WeaponsByClass { get { return new Dictionary<Enums.WeaponClass, List<WeaponProfile>>(_weaponsByClass); } }
	
	private ProfileManager() {
		// Assigned before loading so that any call to Instance made during the initial load
		// returns this object instead of starting a second construction.
		_instance = this;

		ClearDictionaries();
		
		// Items that already exist are loaded now and the subscription below covers every later
		// population, so loading does not depend on which happens first.
		if(GameItemManager.Instance.AllGameItems != null) {
			HandleGameItemsPopulated (GameItemManager.Instance.AllGameItems);			
		}
		GameItemManager.Instance.GameItemsPopulated += HandleGameItemsPopulated;
	}
	
	/// <summary>
	/// Merges the champion's own weapons for the slot with those owned by Everyone, then keeps only
	/// those also listed under the class; Intersect drops duplicates and keeps the first sequence's
	/// order. The indexers throw KeyNotFoundException when no loaded weapon has that champion,
	/// Everyone or that class as a key. Example: the champion's slot weapons are A and B,
	/// Everyone's is C, and the class list holds B and C, giving [B, C].
	/// </summary>
	public List<WeaponProfile> WeaponsForChampSlotClass(Enums.ChampionType champ, Enums.WeaponSlots slot, Enums.WeaponClass weaponClass) {
		List<WeaponProfile> champOnlyWeapons = _weaponsByChampion[champ].FindAll(x => x.Slot == slot);
		List<WeaponProfile> everyoneWeapons = _weaponsByChampion[Enums.ChampionType.Everyone].FindAll(x => x.Slot == slot);
		IEnumerable<WeaponProfile> allWeapons = champOnlyWeapons.Concat(everyoneWeapons);
		IEnumerable<WeaponProfile> filteredWeapons = allWeapons.Intersect(_weaponsByClass[weaponClass]);
		return new List<WeaponProfile>(filteredWeapons);
	}

	/// <summary>
	/// Built from each weapon's ChampionOwners with Everyone expanded into every concrete champion,
	/// so a champion's list names each class open to it without a separate Everyone lookup.
	/// </summary>
	private Dictionary<Enums.ChampionType, List<Enums.WeaponClass>> _weaponClassesByChampion = new Dictionary<Enums.ChampionType, List<Enums.WeaponClass>>();
	public Dictionary<Enums.ChampionType, List<Enums.WeaponClass>> WeaponClassesByChampion { get { return new Dictionary<Enums.ChampionType, List<Enums.WeaponClass>>(_weaponClassesByChampion); } }


	/// <summary>
	/// Has no empty-label guard: a null label makes ContainsKey throw ArgumentNullException, while
	/// an empty string simply misses.
	/// </summary>
	public CurrencyBagProfile GetCurrencyBagProfile(string label) {
		if (CurrencyBags.ContainsKey(label)) {
			return CurrencyBags[label];
		}
		return null;
	}

	/// <summary>
	/// A null, empty or unknown label yields null; the label getters below follow this pattern
	/// except where noted.
	/// </summary>
	public WeaponProfile GetWeaponProfile(string label) {
		if (string.IsNullOrEmpty(label)) {
			return null;
		}
		WeaponProfile profile = null;
		Weapons.TryGetValue(label, out profile);
		return profile;
	}
	
	public MeleeWeaponProfile GetMeleeWeaponProfile(string label) {
		if (string.IsNullOrEmpty(label)) {
			// A missing or empty label yields a fresh default MeleeWeaponProfile instead of null,
			// so callers can use the result without a null check.
			return new MeleeWeaponProfile();
		}
		MeleeWeaponProfile profile = null;
		if ( MeleeWeapons.TryGetValue(label, out profile) ) {
			return profile;
		}
		return new MeleeWeaponProfile(); // ensure return of a default non-null object
	}
	
	public ChampionProfile GetPlayerProfile(string label) {
		if(string.IsNullOrEmpty(label)) {
			return null;
		}
		ChampionProfile profile = null;
		Champions.TryGetValue(label, out profile);
		return profile;
	}
	
	public ChampionProfile GetEnemyProfile(string label) {
		if(string.IsNullOrEmpty(label)) {
			return null;
		}
		ChampionProfile profile = null;
		Enemies.TryGetValue(label, out profile);
		return profile;
	}
	
	public BoostProfile GetBoostProfile(string label) {
		if (string.IsNullOrEmpty(label)) {
			return null;
		}
		BoostProfile profile = null;
		Boosts.TryGetValue(label, out profile);
		return profile;
	}
	
	public StatusEffectProfile GetStatusEffect(string label) {
		if (string.IsNullOrEmpty(label)) {
			return null;
		}
		StatusEffectProfile profile = null;
		StatusEffects.TryGetValue(label, out profile);
		return profile;
	}
	
	public AbilityProfile GetAbilityProfile(string label) {
		if(!string.IsNullOrEmpty(label) && Abilities != null && Abilities.ContainsKey(label)) {
			return Abilities[label];
		}else {
			return null;
		}
	}
	
	public AugmentProfile GetAugmentProfile(string label) {
		// As with GetCurrencyBagProfile, a null label throws ArgumentNullException from
		// ContainsKey.
		if(Augments.ContainsKey(label)) {
			return Augments[label];
		}
		return null;
	}
	
	public SkinProfile GetSkinProfile(string label) {
		if (!string.IsNullOrEmpty(label) && CharacterSkins.ContainsKey(label)) {
			return CharacterSkins[label];
		}
		return null;
	}
	
	public AugmentPageProfile GetAugmentPageProfile(string label) {
		if (!string.IsNullOrEmpty(label) && AugmentPages.ContainsKey(label)) {
			return AugmentPages[label];
		}
		return null;
	}
	
	public ArmorProfile GetArmorProfile(string label) {
		ArmorProfile profile = null;
		if (!string.IsNullOrEmpty(label)) {
			Armors.TryGetValue(label, out profile);
		}
		return profile;
	}

	public AnnouncerProfile GetAnnouncerProfile(string label) {
		AnnouncerProfile profile = null;
		if (!string.IsNullOrEmpty(label)) {
			Announcers.TryGetValue(label, out profile);
		}
		
		return profile;
	}

	public ConsumableProfile GetConsumableProfile(string label) {
		ConsumableProfile profile = null;
		if (!string.IsNullOrEmpty(label)) {
			Consumables.TryGetValue(label, out profile);
		}
		
		return profile;
	}

	public AccountIconProfile GetAccountIconProfile(string label) {
		AccountIconProfile profile = null;
		if (!string.IsNullOrEmpty(label)) {
			AccountIcons.TryGetValue(label, out profile);
		}
		
		return profile;
	}
	
	/// <summary>
	/// Keeps abilities whose single ChampionOwner is the champion or Everyone and whose Tier equals
	/// the slot's numeric value; a slot whose value is 2 selects tier 2 abilities.
	/// </summary>
	public List<AbilityProfile> AbilitiesForSlotAndChampion(Enums.AbilitySlot slot, Enums.ChampionType champ) {
		List<AbilityProfile> returnList = new List<AbilityProfile>();
		for (int i = 0; i < this.Abilities.Count; i++) {
			AbilityProfile currentProfile = this.Abilities.ElementAt(i).Value;
			if (currentProfile.ChampionOwner == champ || currentProfile.ChampionOwner == Enums.ChampionType.Everyone) {
				if (currentProfile.Tier == (int)slot) {
					returnList.Add(currentProfile);
				}
			}			
		}
		return returnList;
	}
	
	/// <summary>
	/// Scans every weapon rather than the by-champion index, so it returns an empty list instead of
	/// throwing when the champion has no weapons, and it applies no class filter. It matches on
	/// ChampionOwner, not on the ChampionOwners list the indexes use.
	/// </summary>
	public List<WeaponProfile> WeaponProfileForSlotAndChampion(Enums.WeaponSlots slot, Enums.ChampionType champ) {
		List<WeaponProfile> returnList = new List<WeaponProfile>();
		foreach (KeyValuePair<string, WeaponProfile> entry in Weapons) {
			WeaponProfile currentProfile = entry.Value;
			if (currentProfile.Slot == slot) {
				if (currentProfile.ChampionOwner == champ || currentProfile.ChampionOwner == Enums.ChampionType.Everyone) {
					returnList.Add(currentProfile);
				}
			}			
		}
		return returnList;
	}
	
	/// <summary>
	/// Searches the combined table across types, so the result may be any profile subtype.
	/// </summary>
	public BaseProfile GetUnknownProfile(string label) {
		return GetProfile<BaseProfile> (label);
	}

	public T GetProfile<T>(string label) where T : BaseProfile {
		T result = null;
		if (!string.IsNullOrEmpty(label) && _allProfilesByGameItemId.ContainsKey(label)) {
			// The as cast yields null when the stored profile is not a T, so a wrong type looks
			// the same to the caller as a missing label.
			result = _allProfilesByGameItemId[label] as T;
		}
		
		return result;
	}
	
	/// <summary>
	/// Id-keyed tables get fresh instances, while the private index tables, created once at
	/// declaration, are cleared in place.
	/// </summary>
	void ClearDictionaries () {
		Champions = new Dictionary<string, ChampionProfile> ();
		Enemies = new Dictionary<string, ChampionProfile> ();
		Weapons = new Dictionary<string, WeaponProfile> ();
		Abilities = new Dictionary<string, AbilityProfile> ();
		Augments = new Dictionary<string, AugmentProfile> ();
		MeleeWeapons = new Dictionary<string, MeleeWeaponProfile> ();
		StatusEffects = new Dictionary<string, StatusEffectProfile> ();
		AccountIcons = new Dictionary<string, AccountIconProfile> ();
		Events = new Dictionary<string, EventProfile> ();
		Boosts = new Dictionary<string, BoostProfile> ();
		InAppPurchases = new Dictionary<string, InAppPurchaseProfile> ();
		CurrencyBags = new Dictionary<string, CurrencyBagProfile>();
		CharacterSkins = new Dictionary<string, SkinProfile>();

		AugmentPages = new Dictionary<string, AugmentPageProfile>();
		DailyChallenges = new List<DailyChallengeProfile>();
		WeeklyChallengeProfiles = new List<WeeklyChallengeProfile>();
		Announcers = new Dictionary<string, AnnouncerProfile>();
		Consumables = new Dictionary<string, ConsumableProfile>();
		Armors = new Dictionary<string, ArmorProfile> ();
		_weaponsByChampion.Clear();
		_skinsByChampion.Clear();
		_armorByChampion.Clear();
		_abilitiesByChampion.Clear();
		_championsByChampion.Clear();
		_weaponsByClass.Clear();
		_weaponClassesByChampion.Clear();
	}

	void HandleGameItemsPopulated (List<GameItem> gameItems) {
		// The id-keyed tables, challenge lists, by-champion and by-class tables are all cleared
		// and rebuilt here, so a second load replaces what the first one added.
		ClearDictionaries ();
		
		// Every type read below has a preset list, so a type with no items gives an empty list
		// rather than a missing key.
		Dictionary<Constants.ItemType, List<GameItem>> gameItemsByType = GetGameItemDictionary(gameItems);

		// Order matters where later steps read earlier results: upgrade linking needs every weapon
		// loaded, empty armors follow loaded armors, and the combined table is built last from the
		// filled tables.
		List<GameItem> abilities = gameItemsByType[Constants.ItemType.ability];
		foreach (GameItem gameItem in abilities) {
			LoadAbilityProfile (gameItem);
		}
		
		List<GameItem> champions = gameItemsByType[Constants.ItemType.champion];
		foreach (GameItem gameItem in champions) {
			LoadChampionProfile (gameItem);
		}

		List<GameItem> characterSkins = gameItemsByType[Constants.ItemType.skin];
		foreach (GameItem gameItem in characterSkins) {
			LoadCharacterSkin (gameItem);
		}	
		
		List<GameItem> statusEffects = gameItemsByType[Constants.ItemType.statusEffect];
		foreach (GameItem gameItem in statusEffects) {
			LoadStatusEffectProfile (gameItem);
		}
		
		List<GameItem> weapons = gameItemsByType[Constants.ItemType.weapon];
		foreach (GameItem gameItem in weapons) {
			LoadWeaponProfile (gameItem);
		}
		// Runs after the weapon loop because each link looks up its target label in Weapons, which
		// must already hold every weapon.
		LoadWeaponUpgradeProfiles ();

		List<GameItem> meleeWeaponItems = gameItemsByType[Constants.ItemType.melee];
		foreach (GameItem gameItem in meleeWeaponItems) {
			LoadMeleeWeaponProfile (gameItem);
		}		
		
		List<GameItem> consumables = gameItemsByType[Constants.ItemType.consumable];
		foreach (GameItem gameItem in consumables) {
			LoadConsumable (gameItem);
		}

		List<GameItem> accountIcons = gameItemsByType[Constants.ItemType.accountIcon];
		foreach( GameItem gameItem in accountIcons ) {
			LoadAccountIcon( gameItem );
		}
		
		List<GameItem> iaps = gameItemsByType[Constants.ItemType.inAppPurchase];
		foreach (GameItem gameItem in iaps) {
			LoadIap (gameItem);
		}
		
		List<GameItem> armors = gameItemsByType[Constants.ItemType.armor];
		foreach (GameItem gameItem in armors) {
			LoadArmor (gameItem);
		}		
		
		// NOW add 'none' armors
		AddNoneArmors();

		// cache
		PopulateAllGameProfilesDictionary ();
		
		if (LoadProfilesCompleted != null) {
			LoadProfilesCompleted();
		}

		HasPopulated = true;
	}

	Dictionary<Constants.ItemType, List<GameItem>> GetGameItemDictionary(List<GameItem> gameItems) {
		var result = new Dictionary<Constants.ItemType, List<GameItem>>();
		result.Add(Constants.ItemType.ability, new List<GameItem>());
		result.Add(Constants.ItemType.champion, new List<GameItem>());
		result.Add(Constants.ItemType.melee, new List<GameItem>());
		result.Add(Constants.ItemType.skin, new List<GameItem>());
		result.Add(Constants.ItemType.statusEffect, new List<GameItem>());
		result.Add(Constants.ItemType.weapon, new List<GameItem>());
		result.Add(Constants.ItemType.consumable, new List<GameItem>());
		result.Add(Constants.ItemType.accountIcon, new List<GameItem>());
		result.Add(Constants.ItemType.armor, new List<GameItem>());
		result.Add(Constants.ItemType.inAppPurchase, new List<GameItem>());

		foreach (GameItem gameItem in gameItems) {
			// Enum.Parse throws ArgumentException when ItemType is not an ItemType name (matching
			// is case-sensitive by default). A parsed type without a preset list above throws
			// KeyNotFoundException. Either exception leaves the rebuild unfinished.
			Constants.ItemType type = (Constants.ItemType)Enum.Parse(typeof(Constants.ItemType), gameItem.ItemType);
			result[type].Add(gameItem);
		}

		return result;
	}

	void AddNoneArmors() {
		// Adds one empty armor per ArmorSlots value under the id ArmorProfile builds for that
		// slot; Add throws if a loaded armor already uses that id. Each empty armor is also
		// indexed by its own ChampionOwners.
		foreach (Enums.ArmorSlots currentSlot in Enum.GetValues(typeof(Enums.ArmorSlots))) {
			ArmorProfile noneProfile = new ArmorProfile(currentSlot);
			Armors.Add(noneProfile.GameItemId, noneProfile);
		    AddToProfilesByChampion(_armorByChampion, noneProfile);
		}
	}

	void PopulateAllGameProfilesDictionary() {
		// A new table each rebuild, so ids from a previous load do not linger.
		_allProfilesByGameItemId = new Dictionary<string, BaseProfile>();
		// AddProfilesFromDict keeps the first profile per id, so this order sets precedence: if an
		// ability and a weapon share an id, the ability is the one stored.
		AddProfilesFromDict(Abilities);
		AddProfilesFromDict(Champions);
		AddProfilesFromDict(CharacterSkins);
		AddProfilesFromDict(StatusEffects);
		AddProfilesFromDict(Weapons);
		AddProfilesFromDict(MeleeWeapons);
		AddProfilesFromDict(Consumables);
		AddProfilesFromDict(AccountIcons);
		AddProfilesFromDict(Armors);
		AddProfilesFromDict(InAppPurchases);
	}

	void AddProfilesFromDict<T>(Dictionary<string, T> profileDict) where T : BaseProfile {
		foreach(var value in profileDict.Values) {
			// Skips ids already present instead of calling Add, which would throw when two type
			// tables share an id.
			if(!_allProfilesByGameItemId.ContainsKey(value.GameItemId)) {
				_allProfilesByGameItemId.Add(value.GameItemId, value);
			}
		}
	}
	
	/// <summary>
	/// First pass links each weapon to the weapon named by NextUpgradeProfileLabel and takes that
	/// target off sale; a label not found in Weapons leaves NextLevelProfile unset.
	/// </summary>
	private void LoadWeaponUpgradeProfiles() {
		foreach (WeaponProfile profile in Weapons.Values) {
			if (!string.IsNullOrEmpty(profile.NextUpgradeProfileLabel)) {
				if (Weapons.ContainsKey(profile.NextUpgradeProfileLabel)) {
					profile.NextLevelProfile = Weapons[profile.NextUpgradeProfileLabel];
					profile.NextLevelProfile.IsForSale = false;
				}  
			}
		}
		
		// Second pass walks each base weapon's chain, numbering levels from 0 and copying the
		// base's name, icon and reference onto each later step. Example: base A linked to B linked
		// to C gives levels 0, 1 and 2, with B and C taking A's name. The base's PreviousProfile
		// points to itself.
		foreach (WeaponProfile profile in Weapons.Values) {
			if (profile.IsBaseWeapon && profile.NextLevelProfile != null) {
				int currentUpgradeLevel = 0;
				WeaponProfile currentProfile = profile;
				currentProfile.UpgradeLevel = currentUpgradeLevel;
				currentProfile.PreviousProfile = profile;
				// The cap stops the walk after ten links, which also ends a chain whose labels
				// loop back on themselves.
				while (currentProfile.NextLevelProfile != null && currentUpgradeLevel < 10) {
					currentProfile.NextLevelProfile.UpgradeLevel = ++currentUpgradeLevel;
					currentProfile.NextLevelProfile.Name = profile.Name;
					currentProfile.NextLevelProfile.IconName = profile.IconName;
					currentProfile.NextLevelProfile.BaseWeaponProfile = profile;
					currentProfile.NextLevelProfile.PreviousProfile = currentProfile;
					// Set on the node the loop is leaving, so each node before the last one
					// reached gets the base's level requirement.
					currentProfile.LevelRequirement = profile.LevelRequirement;
					currentProfile = currentProfile.NextLevelProfile;
				}
			}
			
			// Runs for every weapon, base or not, after that profile's own chain pass.
			profile.SetWeaponCategory();
		}
	}
	
	
	/// <summary>
	/// A repeated id is logged and skipped, so the first bag with that id stays.
	/// </summary>
	public void LoadCurrencyBagProfile(GameItem gameItem) {
		if (HaveNotAddedProfile(CurrencyBags, gameItem)) {
			CurrencyBagProfile profile = new CurrencyBagProfile(gameItem);
			CurrencyBags.Add(profile.GameItemId, profile);	
		}
	}
	
	void LoadAbilityProfile(GameItem gameItem) {
		if (HaveNotAddedProfile(Abilities, gameItem)) {
			var profile = new AbilityProfile(gameItem);
			AddToProfilesByChampion(_abilitiesByChampion, profile);
			profile.ProcessProperties();
			Abilities.Add(profile.GameItemId, profile);	
		}
	}
	
	void LoadAugmentProfile(GameItem gameItem) {
		if (HaveNotAddedProfile(Augments, gameItem)) {
			AugmentProfile profile = new AugmentProfile(gameItem);
			Augments.Add(profile.GameItemId, profile);	
		}
	}
	
	void LoadEnemyProfile(GameItem gameItem) {
		if (HaveNotAddedProfile(Enemies, gameItem)) {
			ChampionProfile profile = new ChampionProfile(gameItem);
			Enemies.Add(profile.GameItemId, profile);	
		}
	}
	
	void LoadChampionProfile(GameItem gameItem) {
		if (HaveNotAddedProfile(Champions, gameItem)) {
			ChampionProfile profile = new ChampionProfile(gameItem);
			// Only the first champion profile per ChampionOwner enters this index; later ones with
			// the same owner are reachable by id in Champions only.
			if(!_championsByChampion.ContainsKey(profile.ChampionOwner)) {
				_championsByChampion.Add(profile.ChampionOwner, profile);	
			}
			Champions.Add(profile.GameItemId, profile);	
		}
	}
	
	void LoadBoostProfile(GameItem gameItem) {
		if (HaveNotAddedProfile(Boosts, gameItem)) {
			BoostProfile profile = new BoostProfile(gameItem);
			Boosts.Add(profile.GameItemId, profile);	
		}
	}
	
	void LoadWeaponProfile(GameItem gameItem) {
		if (HaveNotAddedProfile(Weapons, gameItem)) {
			// Each new weapon is filed three ways: under its owning champions, under its class,
			// and into each owner's class list.
			var profile = new WeaponProfile(gameItem);
			AddToProfilesByChampion(_weaponsByChampion, profile);
			AddToWeaponsByClass(profile);
			AddToClassesByChampion(profile);
			Weapons.Add(profile.GameItemId, profile);	
		}
	}

	void AddToWeaponsByClass(WeaponProfile profile) {
		if(!_weaponsByClass.ContainsKey(profile.Class)) {
			_weaponsByClass.Add(profile.Class, new List<WeaponProfile>());
		}

		// Keeps a profile from being listed twice under one class.
		if(!_weaponsByClass[profile.Class].Contains(profile)) {
			_weaponsByClass[profile.Class].Add(profile);
		}
	}
	
	void AddToClassesByChampion(WeaponProfile profile) {
		// Everyone expands to every concrete champion and None is skipped; owners {Everyone} add
		// the class under each champion except Everyone and None.
		foreach(Enums.ChampionType currentChamp in profile.ChampionOwners) {
			if (currentChamp == Enums.ChampionType.Everyone) {
				AddWeaponToClassesByChampionForEveryone(profile);
			}else if (currentChamp != Enums.ChampionType.None) {
				AddWeaponToClassesByChampionForSpecificChampion(currentChamp, profile);
			}
		}
	}
	
	void AddWeaponToClassesByChampionForSpecificChampion(Enums.ChampionType champ, WeaponProfile profile) {
		if(!_weaponClassesByChampion.ContainsKey(champ)) {
			_weaponClassesByChampion.Add(champ, new List<Enums.WeaponClass>());
		}
		if(!_weaponClassesByChampion[champ].Contains(profile.Class)) {
			_weaponClassesByChampion[champ].Add(profile.Class);
		}
	}
	
	void AddWeaponToClassesByChampionForEveryone(WeaponProfile profile) {
		// Enumerates every ChampionType member, so a newly added member is covered without changes
		// here.
		foreach(Enums.ChampionType currentChamp in Enum.GetValues(typeof(Enums.ChampionType))) {
			if(currentChamp != Enums.ChampionType.Everyone && currentChamp != Enums.ChampionType.None) {
				AddWeaponToClassesByChampionForSpecificChampion(currentChamp, profile);
			}
		}
	}

	void LoadMeleeWeaponProfile(GameItem gameItem) {
		if (HaveNotAddedProfile(MeleeWeapons, gameItem)) {
			MeleeWeaponProfile profile = new MeleeWeaponProfile(gameItem);
			MeleeWeapons.Add(profile.GameItemId, profile);	
		}
	}
	
	void LoadStatusEffectProfile(GameItem gameItem) {
		if (HaveNotAddedProfile(StatusEffects, gameItem)) {
			StatusEffectProfile profile = new StatusEffectProfile(gameItem);
			StatusEffects.Add(profile.GameItemId, profile);	
		}
	}

	void LoadEvent(GameItem gameItem) {
		if (HaveNotAddedProfile(Events, gameItem)) {
			EventProfile profile = new EventProfile(gameItem);
			Events.Add(gameItem.GameItemId, profile);	
		}
	}
	
	void LoadCharacterSkin(GameItem gameItem) {
		if (HaveNotAddedProfile(CharacterSkins, gameItem)) {
			SkinProfile profile = new SkinProfile(gameItem);
			AddToProfilesByChampion(_skinsByChampion, profile);
			CharacterSkins.Add(gameItem.GameItemId, profile);	
		}
	}
	
	void LoadAugmentPage(GameItem gameItem) {
		if (HaveNotAddedProfile(AugmentPages, gameItem)) {
			AugmentPageProfile profile = new AugmentPageProfile(gameItem);
			AugmentPages.Add(gameItem.GameItemId, profile);	
		}
	}

	void LoadAnnouncer(GameItem gameItem) {
		if (HaveNotAddedProfile(Announcers, gameItem)) {
			AnnouncerProfile profile = new AnnouncerProfile(gameItem);
			Announcers.Add(gameItem.GameItemId, profile);
		}	
	}

	void LoadConsumable(GameItem gameItem) {
		if (HaveNotAddedProfile(Consumables, gameItem)) {
			var profile = new ConsumableProfile(gameItem);
			Consumables.Add(gameItem.GameItemId, profile);
		}		
	}

	void LoadAccountIcon( GameItem gameItem ) {
		if( HaveNotAddedProfile( AccountIcons, gameItem ) ) {
			var profile = new AccountIconProfile( gameItem );
			AccountIcons.Add( gameItem.GameItemId, profile );
		}
	}
	
	void LoadArmor(GameItem gameItem) {
		if (HaveNotAddedProfile(Armors, gameItem)) {
			ArmorProfile profile = new ArmorProfile(gameItem);
			AddToProfilesByChampion(_armorByChampion, profile);
			Armors.Add(gameItem.GameItemId, profile);	
		}
	}
	
	void LoadIap(GameItem gameItem) {
		if (HaveNotAddedProfile(InAppPurchases, gameItem)) {
			InAppPurchaseProfile profile = new InAppPurchaseProfile(gameItem);
			InAppPurchases.Add(gameItem.GameItemId, profile);	
		}
	}

	/// <summary>
	/// Within one type table the first item with an id wins and later duplicates are logged and
	/// skipped; the same id in different type tables passes this check.
	/// </summary>
	bool HaveNotAddedProfile<T>(Dictionary<string, T> dict, GameItem gameItem) where T :  BaseProfile {
		if (dict.ContainsKey(gameItem.GameItemId)) {
			Debug.LogError("ProfileManager: Duplicate game item label, could not add profile " + typeof(T).Name + " catalog");
			return false;
		}
		return true;
	}

	/// <summary>
	/// Files the profile under each of its ChampionOwners, with Everyone kept as its own key,
	/// unlike the class index, which expands Everyone. The id check keeps a profile from appearing
	/// twice in one owner's list.
	/// </summary>
	void AddToProfilesByChampion<T>(Dictionary<Enums.ChampionType, List<T>> dict, T profile) where T : ChampionSpecificProfile {
		foreach(var ownerType in profile.ChampionOwners) {
			if(!dict.ContainsKey(ownerType)) {
				dict.Add(ownerType, new List<T>());
			}
			if(!dict[ownerType].Any(x => x.GameItemId == profile.GameItemId)) {
				dict[ownerType].Add(profile);
			}
		}
	}
}
