/*
 * Holds one champion's equipped character, skin, two weapons, three ability slots, jump slot and
 * armor, and converts them between three forms. The forms are profile objects looked up through
 * ProfileManager, a per-character key/value store in CharacterManager, and a '|'-delimited string.
 * UpdateLoadout reads the store, ResetToDefault rewrites chosen categories from the character's
 * defaults and then writes back through SaveLoadout, and Serialize and Populate convert to and
 * from the string. Character must be set before UpdateLoadout, ResetToDefault or SaveLoadout run,
 * since each reads Character.ChampionOwner or Character's default labels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Loadout {
    public const string JUMP_ABILITY = "jump";
    
    const char SUBITEM_DELIMITER = ',';
    /// <summary>
    /// Serialize joins sections with '|' and the fields inside a section with ';', tag first, for
    /// example "Player;c1|PrimaryWeapon;w1|Ability;a1;a2;a3|Armor;h;b"; Populate splits on the same
    /// characters.
    /// </summary>
    const char ITEM_DELIMITER = ';';
    const char OBJECT_DELIMITER = '|';
    /// <summary>
    /// Section tags are matched by Populate with StartsWith, so no tag here is a prefix of another.
    /// </summary>
    const string PLAYER_TAG = "Player";
    const string PRIMARY_WEAPON_TAG = "PrimaryWeapon";
    const string SECONDARY_WEAPON_TAG = "SecondaryWeapon";
    const string ABILITY_TAG = "Ability";
    const string SKIN_TAG = "Skin";
    const string ARMOR_TAG = "Armor";
    /// <summary>
    /// Keys in the CharacterManager store; UpdateLoadout reads them and GenerateLoadoutDictionary
    /// writes them, so both must use the same names or saved choices no longer load.
    /// </summary>
    const string EQUIPPED_PRIMARY_WEAPON = "equippedPrimaryWeapon";
    const string EQUIPPED_SECONDARY_WEAPON = "equippedSecondaryWeapon";
    const string EQUIPPED_SKIN = "equippedSkin";
    const string EQUIPPED_ABILITY_SLOT1 = "equippedAbilitySlot1";
    const string EQUIPPED_ABILITY_SLOT2 = "equippedAbilitySlot2";
    const string EQUIPPED_ABILITY_SLOT3 = "equippedAbilitySlot3";
    const string EQUIPPED_ARMOR_HEAD = "equippedArmorHead";
    const string EQUIPPED_ARMOR_BODY = "equippedArmorBody";
    const string EQUIPPED_ARMOR_ARMS = "equippedArmorArms";
    const string EQUIPPED_ARMOR_LEGS = "equippedArmorLegs";

    public Loadout() { }
    /// <summary>
    /// The argument is parsed as the delimited format that Serialize produces.
    /// </summary>
    public Loadout(string json) {
        Populate(json);
    }

    /// <summary>
    /// Each property is assigned from the source, so the new loadout refers to the same profile and
    /// ArmorLoadout objects as the source.
    /// </summary>
    public Loadout(Loadout loadoutSource) {
        Character = loadoutSource.Character;
        Skin = loadoutSource.Skin;
        PrimaryWeapon = loadoutSource.PrimaryWeapon;
        SecondaryWeapon = loadoutSource.SecondaryWeapon;
        AbilitySlot1 = loadoutSource.AbilitySlot1;
        AbilitySlot2 = loadoutSource.AbilitySlot2;
        AbilitySlot3 = loadoutSource.AbilitySlot3;
        JumpSlot = loadoutSource.JumpSlot;
        Armor = loadoutSource.Armor;
    }

    public ChampionProfile Character { get; set; }
    public SkinProfile Skin { get; set; }
    public WeaponProfile PrimaryWeapon { get; set; }
    public WeaponProfile SecondaryWeapon { get; set; }
    public AbilityProfile AbilitySlot1 { get; set; }
    public AbilityProfile AbilitySlot2 { get; set; }
    public AbilityProfile AbilitySlot3 { get; set; }
    public AbilityProfile JumpSlot { get; set; }
    public ArmorLoadout Armor { get; set; }

    /// <summary>
    /// Does nothing when the owner has no stored data; otherwise every slot is replaced by looking
    /// up the stored item id for that key.
    /// </summary>
    public void UpdateLoadout() {
        if ( CharacterManager.HasCharacter(Character.ChampionOwner) ) {
            PrimaryWeapon = ProfileManager.Instance.GetWeaponProfile(CharacterManager.GetCharactersData(Character.ChampionOwner, EQUIPPED_PRIMARY_WEAPON));
            SecondaryWeapon = ProfileManager.Instance.GetWeaponProfile(CharacterManager.GetCharactersData(Character.ChampionOwner, EQUIPPED_SECONDARY_WEAPON));
            Skin = ProfileManager.Instance.GetSkinProfile(CharacterManager.GetCharactersData(Character.ChampionOwner, EQUIPPED_SKIN));
            AbilitySlot1 = ProfileManager.Instance.GetAbilityProfile(CharacterManager.GetCharactersData(Character.ChampionOwner, EQUIPPED_ABILITY_SLOT1));
            AbilitySlot2 = ProfileManager.Instance.GetAbilityProfile(CharacterManager.GetCharactersData(Character.ChampionOwner, EQUIPPED_ABILITY_SLOT2));
            AbilitySlot3 = ProfileManager.Instance.GetAbilityProfile(CharacterManager.GetCharactersData(Character.ChampionOwner, EQUIPPED_ABILITY_SLOT3));
            // The jump slot is not stored per character and is always set to the fixed jump
            // ability.
            JumpSlot = ProfileManager.Instance.GetAbilityProfile(JUMP_ABILITY);

            // A fresh ArmorLoadout is built, and any slot whose id does not resolve falls back to
            // an empty ArmorProfile for that slot, so SetArmor receives a profile for each of the
            // four slots.
            Armor = new ArmorLoadout();
            Armor.SetArmor(ProfileManager.Instance.GetProfile<ArmorProfile>(CharacterManager.GetCharactersData(Character.ChampionOwner, EQUIPPED_ARMOR_HEAD)) ?? new ArmorProfile(Enums.ArmorSlots.Head));
            Armor.SetArmor(ProfileManager.Instance.GetProfile<ArmorProfile>(CharacterManager.GetCharactersData(Character.ChampionOwner, EQUIPPED_ARMOR_BODY)) ?? new ArmorProfile(Enums.ArmorSlots.Body));
            Armor.SetArmor(ProfileManager.Instance.GetProfile<ArmorProfile>(CharacterManager.GetCharactersData(Character.ChampionOwner, EQUIPPED_ARMOR_ARMS)) ?? new ArmorProfile(Enums.ArmorSlots.Arms));
            Armor.SetArmor(ProfileManager.Instance.GetProfile<ArmorProfile>(CharacterManager.GetCharactersData(Character.ChampionOwner, EQUIPPED_ARMOR_LEGS)) ?? new ArmorProfile(Enums.ArmorSlots.Legs));
        }
    }

    /// <summary>
    /// Categories are reset in the order given, and a repeated category is simply reset again. The
    /// loadout is saved afterwards even when the array is empty, though SaveLoadout writes only if
    /// the owner has stored data.
    /// </summary>
    public void ResetToDefault(params Constants.ItemType[] whatToReset) {
        Debug.LogWarning("Entered Reset Default");
        for(int itr = 0; itr < whatToReset.Length; ++itr) {
            switch(whatToReset[itr]) {
                case Constants.ItemType.ability:
                    SetDefaultAbilities();
                    break;
                case Constants.ItemType.skin:
                    SetDefaultSkin();
                    break;
                case Constants.ItemType.weapon:
                    SetDefaultWeapons();
                    break;
                case Constants.ItemType.armor:
                    SetDefaultArmor();
                    break;
            }
        }
        SaveLoadout();
    }

    void SetDefaultWeapons() {
        PrimaryWeapon = ProfileManager.Instance.GetWeaponProfile(Character.DefaultPrimaryWeaponLabel);
        SecondaryWeapon = ProfileManager.Instance.GetWeaponProfile(Character.DefaultSecondaryWeaponLabel);
    }

    void SetDefaultSkin() {
        Skin = ProfileManager.Instance.GetSkinProfile(Character.DefaultSkin);
    }

    void SetDefaultAbilities() {
        AbilitySlot1 = ProfileManager.Instance.GetAbilityProfile(Character.DefaultAbilitySlot1Label);
        AbilitySlot2 = ProfileManager.Instance.GetAbilityProfile(Character.DefaultAbilitySlot2Label);
        AbilitySlot3 = ProfileManager.Instance.GetAbilityProfile(Character.DefaultAbilitySlot3Label);
        // The jump slot is reset together with the abilities, not on its own.
        JumpSlot = ProfileManager.Instance.GetAbilityProfile(JUMP_ABILITY);
    }

    /// <summary>
    /// Armor is reset by replacing the whole ArmorLoadout; what each slot then holds depends on the
    /// ArmorLoadout constructor, not on character defaults.
    /// </summary>
    void SetDefaultArmor() {
        Armor = new ArmorLoadout();
    }

    /// <summary>
    /// Writing is skipped when CharacterManager has no entry for the owner, so changes to an
    /// unknown character stay only in memory.
    /// </summary>
    public void SaveLoadout() {
        if(CharacterManager.HasCharacter(Character.ChampionOwner)) {
            CharacterManager.UpdateCharacterData(Character.ChampionOwner, GenerateLoadoutDictionary());
        }
    }

    /// <summary>
    /// Each null slot is stored as "None". Armor slots are tested by ArmorGroupName instead of
    /// null, so Armor and its four slot profiles must be non-null here, as they are after
    /// UpdateLoadout.
    /// </summary>
    public Dictionary<string, string> GenerateLoadoutDictionary() {
        return new Dictionary<string, string> {
                { EQUIPPED_PRIMARY_WEAPON, PrimaryWeapon != null? PrimaryWeapon.GameItemId : "None" },
                { EQUIPPED_SECONDARY_WEAPON, SecondaryWeapon != null? SecondaryWeapon.GameItemId : "None" },
                { EQUIPPED_SKIN, Skin != null? Skin.GameItemId : "None" },
                { EQUIPPED_ABILITY_SLOT1, AbilitySlot1 != null? AbilitySlot1.GameItemId : "None" },
                { EQUIPPED_ABILITY_SLOT2, AbilitySlot2 != null? AbilitySlot2.GameItemId : "None" },
                { EQUIPPED_ABILITY_SLOT3, AbilitySlot3 != null? AbilitySlot3.GameItemId : "None" },
                { EQUIPPED_ARMOR_HEAD, Armor.Head.ArmorGroupName != "None"? Armor.Head.GameItemId : "None" },
                { EQUIPPED_ARMOR_BODY, Armor.Body.ArmorGroupName != "None"? Armor.Body.GameItemId : "None" },
                { EQUIPPED_ARMOR_ARMS, Armor.Arms.ArmorGroupName != "None"? Armor.Arms.GameItemId : "None" },
                { EQUIPPED_ARMOR_LEGS, Armor.Legs.ArmorGroupName != "None"? Armor.Legs.GameItemId : "None" }
            };
    }


    /// <summary>
    /// Only non-null items produce output. Ability slots 2 and 3 have no tag of their own and are
    /// appended as extra ';' fields, which Populate reads back by position.
    /// </summary>
    public string Serialize() {
        string loadoutSerialized = string.Empty;
        if ( Character != null ) {
            loadoutSerialized += PLAYER_TAG + ITEM_DELIMITER + Character.GameItemId;
        }

        if ( PrimaryWeapon != null ) {
            loadoutSerialized += OBJECT_DELIMITER + PRIMARY_WEAPON_TAG + ITEM_DELIMITER + PrimaryWeapon.GameItemId;
        }

        if ( SecondaryWeapon != null ) {
            loadoutSerialized += OBJECT_DELIMITER + SECONDARY_WEAPON_TAG + ITEM_DELIMITER + SecondaryWeapon.GameItemId;
        }

        if ( AbilitySlot1 != null ) {
            loadoutSerialized += OBJECT_DELIMITER + ABILITY_TAG + ITEM_DELIMITER + AbilitySlot1.GameItemId;
        }

        if ( AbilitySlot2 != null ) {
            loadoutSerialized += ITEM_DELIMITER + AbilitySlot2.GameItemId;
        }

        if ( AbilitySlot3 != null ) {
            loadoutSerialized += ITEM_DELIMITER + AbilitySlot3.GameItemId;
        }

        if ( Skin != null ) {
            loadoutSerialized += OBJECT_DELIMITER + SKIN_TAG + ITEM_DELIMITER + Skin.GameItemId;
        }
        
        // One ';' field is written per entry of AllArmor, in that collection's order.
        if ( Armor != null ) {
            loadoutSerialized += OBJECT_DELIMITER + ARMOR_TAG;
            foreach(var armor in Armor.AllArmor) {
                loadoutSerialized += ITEM_DELIMITER + armor.GameItemId;
            }
        }
        return loadoutSerialized;
    }

    /// <summary>
    /// Each '|' section is matched by its leading tag; sections with no known tag are ignored, and
    /// the result is always true. The Player and weapon sections read field 1 directly, so each
    /// must contain a ';' field or the indexing throws.
    /// </summary>
    public bool Populate(string data) {
        string[] sections = data.Split(OBJECT_DELIMITER);

        foreach (string section in sections) {
            if ( section.StartsWith(PLAYER_TAG) ) {
                string[] profileData = section.Split(ITEM_DELIMITER);
                Character = ProfileManager.Instance.GetPlayerProfile(profileData[1]);
            }
            else if ( section.StartsWith(PRIMARY_WEAPON_TAG) ) {
                string[] profileData = section.Split(ITEM_DELIMITER);
				PrimaryWeapon = ProfileManager.Instance.GetWeaponProfile(profileData[1]);
            }
            else if ( section.StartsWith(SECONDARY_WEAPON_TAG) ) {
                string[] profileData = section.Split(ITEM_DELIMITER);
				SecondaryWeapon = ProfileManager.Instance.GetWeaponProfile(profileData[1]);
            }
            else if ( section.StartsWith(ABILITY_TAG) ) {
                string[] profileData = section.Split(ITEM_DELIMITER);
                // At least two ability ids are required; for example "Ability;a;b" tries slots 1
                // and 2 and leaves slot 3 unchanged. A lookup returning null keeps the slot's
                // current value rather than clearing it.
                if ( profileData.Length >= 3 ) {
					AbilityProfile ability = ProfileManager.Instance.GetAbilityProfile(profileData[1]);
					if(ability != null) {
						AbilitySlot1 = ability;
					}
					
					ability = ProfileManager.Instance.GetAbilityProfile(profileData[2]);
					if(ability != null) {
						AbilitySlot2 = ability;
					}
					
					if(profileData.Length >= 4) {
						ability = ProfileManager.Instance.GetAbilityProfile(profileData[3]);
						if(ability != null) {
							AbilitySlot3 = ability;
						}
					}
                }
            }
            else if ( section.StartsWith(SKIN_TAG) ) {
                string[] profileData = section.Split(ITEM_DELIMITER);
                // A Skin section with no id field, or an id that does not resolve, leaves the
                // current skin in place.
                if ( profileData.Length >= 2 ) {
					SkinProfile skin = ProfileManager.Instance.GetSkinProfile(profileData[1]);
					if(skin != null) {
						Skin = skin;
					}
                }
            }
            else if ( section.StartsWith(ARMOR_TAG) ) {
                // The whole armor loadout is replaced before reading. Every field, the "Armor" tag
                // included, is looked up, and only fields that resolve to an ArmorProfile are set;
                // for "Armor;h;b" the lookups are "Armor", "h" and "b".
                Armor = new ArmorLoadout();
                string[] profileData = section.Split(ITEM_DELIMITER);
                foreach(var profileName in profileData) {
                    ArmorProfile armorProfile = ProfileManager.Instance.GetProfile<ArmorProfile>(profileName);
                    if(armorProfile != null) {
                        Armor.SetArmor(armorProfile);
                    }
                }
            }
        }

        return true;
    }
}
