/*
 * Describes a playable champion's movement, health, overclock and default loadout, starting from
 * the fixed values in the parameterless constructor. The copy constructor and the game item
 * constructor both chain to that constructor first, so any field they do not assign keeps its
 * value. The game item path loads the base fields, clears the default owner list and then
 * overwrites values from each attribute it knows, parsing numbers in the invariant culture. Owners
 * live in the list inherited from ChampionSpecificProfile.
 */
using System.Globalization;
using UnityEngine;

public class ChampionProfile : ChampionSpecificProfile
{
    /// <summary>
    /// These values include one owner entry, so a profile built this way has a ChampionOwner to
    /// return.
    /// </summary>
    public ChampionProfile()
    {
        Name = "default";
        GameItemId = "default";
        Type = Enums.EntityType.Champion;
        PrefabName = "Oliver";
        MaxHealth = 1000;
        ForwardSpeed = 4f;
        BackwardSpeed = 3f;
        SidewaysSpeed = 3f;
        JumpHeight = 1f;
        JumpExtraHeight = 0.5f;
        MaxGroundAcceleration = 12;
        PlayerInputStrategyType = InputStrategyManager.GetPlatformInputStrategy();
        OverclockValues = string.Empty;
        OverclockDuration = 10f;
        HealthRegen = 14;
        _championOwners.Add(Enums.ChampionType.oliver);
        DefaultSkin = string.Empty;
        IconName = "Oliver";
        ChallengePoints = 10;
        ExtraOverclockValues = string.Empty;
    }//End of Constructor

    /// <summary>
    /// Copies stats, loadout labels and overclock strings, but not Name, IconName, DefaultSkin or
    /// the owner list; those keep the values set by this(), so a copy reports "default" as its Name
    /// and oliver as its only owner.
    /// </summary>
    public ChampionProfile(ChampionProfile profile) : this()
    {
        GameItemId = profile.GameItemId;
        Type = profile.Type;
        PrefabName = profile.PrefabName;
        MaxHealth = profile.MaxHealth;
        ForwardSpeed = profile.ForwardSpeed;
        BackwardSpeed = profile.BackwardSpeed;
        SidewaysSpeed = profile.SidewaysSpeed;
        JumpHeight = profile.JumpHeight;
        JumpExtraHeight = profile.JumpExtraHeight;
        MaxGroundAcceleration = profile.MaxGroundAcceleration;
        PlayerInputStrategyType = profile.PlayerInputStrategyType;
        DefaultPrimaryWeaponLabel = profile.DefaultPrimaryWeaponLabel;
        DefaultSecondaryWeaponLabel = profile.DefaultSecondaryWeaponLabel;
        DefaultAbilitySlot1Label = profile.DefaultAbilitySlot1Label;
        DefaultAbilitySlot2Label = profile.DefaultAbilitySlot2Label;
        DefaultAbilitySlot3Label = profile.DefaultAbilitySlot3Label;
        OverclockDuration = profile.OverclockDuration;
        HealthRegen = profile.HealthRegen;
        OverclockValues = profile.OverclockValues;
        ChallengePoints = profile.ChallengePoints;
        ExtraOverclockValues = profile.ExtraOverclockValues;
    }

    public ChampionProfile(GameItem gameItem) : this()
    {
        Type = Enums.EntityType.Champion;
        LoadBaseProfile(gameItem);
        // Drops the owner that this() added, so only CharacterType attributes set ownership; an
        // item with none leaves the list empty, and ChampionOwner then throws.
        _championOwners.Clear();

        foreach (GameItemAttribute attribute in gameItem.Attributes)
        {
            switch (attribute.GameItemAttributeType)
            {
                case Enums.GameItemAttributeTypes.ForwardSpeed:
                    // The invariant culture turns "4.5" into 4.5 on any locale; malformed text
                    // throws FormatException and stops construction.
                    ForwardSpeed = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
                    break;
                case Enums.GameItemAttributeTypes.BackwardSpeed:
                    BackwardSpeed = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
                    break;
                case Enums.GameItemAttributeTypes.SidewaysSpeed:
                    SidewaysSpeed = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
                    break;
                case Enums.GameItemAttributeTypes.DefaultAbilitySlot1:
                    DefaultAbilitySlot1Label = attribute.Value;
                    break;
                case Enums.GameItemAttributeTypes.DefaultAbilitySlot2:
                    DefaultAbilitySlot2Label = attribute.Value;
                    break;
                case Enums.GameItemAttributeTypes.DefaultAbilitySlot3:
                    DefaultAbilitySlot3Label = attribute.Value;
                    break;
                case Enums.GameItemAttributeTypes.MaxGroundAcceleration:
                    MaxGroundAcceleration = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
                    break;
                case Enums.GameItemAttributeTypes.DefaultSkin:
                    DefaultSkin = attribute.Value;
                    break;
                case Enums.GameItemAttributeTypes.DefaultPrimaryWeapon:
                    DefaultPrimaryWeaponLabel = attribute.Value;
                    break;
                case Enums.GameItemAttributeTypes.DefaultSecondaryWeapon:
                    DefaultSecondaryWeaponLabel = attribute.Value;
                    break;
                case Enums.GameItemAttributeTypes.MaxHealth:
                    MaxHealth = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
                    break;
                case Enums.GameItemAttributeTypes.HealthRegen:
                    HealthRegen = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
                    break;
                case Enums.GameItemAttributeTypes.PrefabName:
                    PrefabName = attribute.Value;
                    break;
                case Enums.GameItemAttributeTypes.CharacterType:
                    // Enum.Parse here is case-sensitive, so the value must match a ChampionType
                    // name exactly, and an unknown name throws ArgumentException; each
                    // CharacterType attribute appends one owner, duplicates included.
                    _championOwners.Add((Enums.ChampionType) System.Enum.Parse(typeof (Enums.ChampionType), attribute.Value));
                    break;
            }
        }
        PlayerInputStrategyType = InputStrategyManager.GetPlatformInputStrategy();

        // this() sets PrefabName to "Oliver", so this error appears only when a PrefabName
        // attribute supplies an empty value; construction still completes.
        if (string.IsNullOrEmpty(PrefabName))
        {
            Logger.Error("Player Profile does not have a prefab name for gameitem: " + GameItemId);
        }
    }

    public string PrefabName { get; set; }

    public float MaxHealth { get; set; }

    public float ForwardSpeed { get; set; }

    public float BackwardSpeed { get; set; }

    public float SidewaysSpeed { get; set; }

    public float JumpHeight { get; set; }

    public float JumpExtraHeight { get; set; }

    public float MaxGroundAcceleration { get; set; }

    public float OverclockDuration { get; set; }

    public float HealthRegen { get; set; }

    /// <summary>
    /// Fixed at zero; it has no setter and no attribute feeds it.
    /// </summary>
    public float Protection { get { return 0f;} }

    /// <summary>
    /// No constructor sets KillCoinsAwarded or KillCoinsDropped, so both stay 0 until a caller
    /// assigns them.
    /// </summary>
    public int KillCoinsAwarded { get; set; }

    public int KillCoinsDropped { get; set; }

    public int ChallengePoints { get; set; }

    //Loadout

    public string DefaultPrimaryWeaponLabel { get; set; }

    public string DefaultSecondaryWeaponLabel { get; set; }

    /// <summary>
    /// The slot labels have private setters, so only the copy and game item constructors change
    /// them; a game item without the matching attribute leaves the label null.
    /// </summary>
    public string DefaultAbilitySlot1Label { get; private set; }

    public string DefaultAbilitySlot2Label { get; private set; }

    public string DefaultAbilitySlot3Label { get; private set; }

    /// <summary>
    /// Both overclock strings start empty in this() and are otherwise only copied from another
    /// profile; no game item attribute sets them.
    /// </summary>
    public string OverclockValues { get; private set; }

    public string ExtraOverclockValues { get; private set; }

    public string DefaultSkin { get; set; }

    public Enums.InputStrategyType PlayerInputStrategyType { get; set; }
}//End of ChampionProfile
