/*
 * Builds a weapon's stats from a game item's attributes on top of fixed defaults, and exposes them
 * for combat and display. The game item constructor first runs the default constructor, then lets
 * each known attribute overwrite a field, and resolves damage type and firing mode only after
 * every attribute is read. The copy constructor derives variant profiles that share collections
 * with their source. SerializeProjectile and DeserializeProjectile carry seven projectile fields
 * in a Photon hashtable, and SetWeaponCategory reads BaseWeaponProfile when it is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using ObmeLor.Common;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class WeaponProfile : ChampionSpecificProfile
{
    #region Constants

    /// <summary>
    /// Fire type names are matched against the lowercased FiringMode value, so "Burst" and "burst"
    /// both select Burst.
    /// </summary>
    private const string FIRE_TYPE_AUTOMATIC = "automatic";
    private const string FIRE_TYPE_HOLDRELEASE = "holdrelease";
    private const string FIRE_TYPE_BURST = "burst";
    private const string FIRE_TYPE_BEAM = "beam";
    private const string FIRE_TYPE_ALL_SPAWN_POINTS = "allspawnpoints";
    private const string BOOST_TYPE_BURST = "burstCount";

    #endregion

    #region Public Methods

    /// <summary>
    /// Sets the values a weapon keeps when its game item lacks an attribute; the game item
    /// constructor runs this first, so every field no attribute names keeps the value set here.
    /// </summary>
    public WeaponProfile()
    {
		Name = DEFAULT_PROFILE_ICON_NAME;
        GameItemId = "default";
		Type = Enums.EntityType.Weapon;
        Class = Enums.WeaponClass.AssaultRifle;
        WeaponPrefabName = "AssaultRifleRank1";
        Damage = 70;
        FireType = Enums.WeaponFireType.Automatic;
        BurstCount = 1;
        // RechargeAmount stays 0 and the weapon non-chargeable until a valid RechargeAmount
        // attribute is read.
        RechargeAmount = 0;
        IsChargeableWeapon = false;
        FireRate = 0.15f;
        AmmoCapacity = 30;
        ReloadTime = 3;
        MuzzleFlashName = string.Empty;
        // The object is created here because the AoeMaxDamage attribute only writes its BaseValue
        // and needs an existing instance.
        ExplosionDamage = new ModifiableAttribute(0f);
		ExplosionDamage.BaseValue = 0f;
        // Collections start empty so the StatusEffect attribute can add to StatusEffects without a
        // null check.
        StatusEffects = new Dictionary<Enums.StatusEffectTypes, StatusEffectProfile>();
        AmmoType = Enums.AmmoTypes.None;
        DamageThresholdValues = new Dictionary<int, float>();
        HasTargeting = false;
        ExtraWeaponProfiles = new List<string>();
        Accuracy = 1;
        Deviation = 0;
        DeviationCap = 1;
        StickyAimingRange = 40;
        StickyAimingRadius = 70;
        CriticalStrikeBonus = 1.5f;
        CriticalStrikeChance = 0.05f;
        UpgradeLevel = 0;
        NextUpgradeProfileLabel = string.Empty;
        // Sticky aiming starts off even though range and radius have values; only a parsed
        // StickyAimingRange attribute enables it.
        StickyAimingEnabled = false;
        Slot = Enums.WeaponSlots.Primary;
        ProjectilePrefabName = "AssaultRifleProjectile";
        ProjectileDamageMultiplier = 1;
        ProjectileSpeed = 50;
        ProjectileDamageType = Enums.DamageElement.Physical;
        ProjectileExpandRate = 0;
        ProjectileMaxSizeMultiplier = 1;
        ProjectileMinSizeMultiplier = 1;
        // Fall-off stays off unless a FallOffDamage attribute has four fields; the unit scale of 1
        // is also the value used when that attribute gives a non-positive scale.
        ProjectileDoesFallOffDamaage = false;
        ProjectileFallOffPercentMultiplier = 1;
        ProjectileFallOffUnitScale = 1;
        ProjectileMaxPercentFallOff = 0;
        ProjectilePercentFallOffPerUnit = 0;
        TimeToLive = 13;
        PenetrationAmount = 0;
        ShouldOnlyHitOnce = false;
        ProjectileMovementSpeedModifier = 1;
    }

    /// <summary>
    /// Creates a weapon profile based off the input weapon profile. Used for
    /// creating dynamic profiles.
    /// </summary>
    /// <param name="profile">Input weapon profile.</param>
    public WeaponProfile(WeaponProfile profile)
    {
        // Reference-typed values such as StatusEffects, DamageThresholdValues, ExtraWeaponProfiles
        // and ExplosionDamage are assigned, not copied, so changing their contents through either
        // profile affects both. NextLevelProfile, BaseWeaponProfile, PreviousProfile, IsBaseWeapon
        // and WeaponCategory are not copied, and this() is not run, so they keep their type
        // defaults.
        Class = profile.Class;
        BurstCount = profile.BurstCount;
        RechargeAmount = profile.RechargeAmount;
        IsChargeableWeapon = profile.IsChargeableWeapon;
        GameItemId = profile.GameItemId;
        Type = profile.Type;
        Name = profile.Name;
        WeaponPrefabName = profile.WeaponPrefabName;
        Damage = profile.Damage;
        FireType = profile.FireType;
        FireRate = profile.FireRate;
        AmmoCapacity = profile.AmmoCapacity;
        ReloadTime = profile.ReloadTime;
        MuzzleFlashName = profile.MuzzleFlashName;
        ExplosionDamage = profile.ExplosionDamage;
        StatusEffects = profile.StatusEffects;
        AmmoType = profile.AmmoType;
        DamageThresholdValues = profile.DamageThresholdValues;
        Zoom = profile.Zoom;
        ZoomDistance = profile.ZoomDistance;
        HasTargeting = profile.HasTargeting;
        ExplosionPrefabName = profile.ExplosionPrefabName;
        ExplosionDuration = profile.ExplosionDuration;
        TargetDuration = profile.TargetDuration;
        ExtraWeaponProfiles = profile.ExtraWeaponProfiles;
        ActivationDelay = profile.ActivationDelay;
        Accuracy = profile.Accuracy;
        Deviation = profile.Deviation;
        DeviationCap = profile.DeviationCap;
        StickyAimingRange = profile.StickyAimingRange;
        StickyAimingRadius = profile.StickyAimingRadius;
        CriticalStrikeBonus = profile.CriticalStrikeBonus;
        CriticalStrikeChance = profile.CriticalStrikeChance;
        StickyAimingEnabled = profile.StickyAimingEnabled;
        Slot = profile.Slot;
        IconName = profile.IconName;
        ProjectilePrefabName = profile.ProjectilePrefabName;
        ProjectileDamageMultiplier = profile.ProjectileDamageMultiplier;
        ProjectileSpeed = profile.ProjectileSpeed;
        ProjectileDamageType = profile.ProjectileDamageType;
        ProjectileExpandRate = profile.ProjectileExpandRate;
        ProjectileMaxSizeMultiplier = profile.ProjectileMaxSizeMultiplier;
        ProjectileMinSizeMultiplier = profile.ProjectileMinSizeMultiplier;
        ProjectileDoesFallOffDamaage = profile.ProjectileDoesFallOffDamaage;
        ProjectileFallOffPercentMultiplier = profile.ProjectileFallOffPercentMultiplier;
        ProjectileFallOffUnitScale = profile.ProjectileFallOffUnitScale;
        ProjectileMaxPercentFallOff = profile.ProjectileMaxPercentFallOff;
        ProjectilePercentFallOffPerUnit = profile.ProjectilePercentFallOffPerUnit;
        ProjectileTargetId = profile.ProjectileTargetId;
        ProjectileMovementSpeedModifier = profile.ProjectileMovementSpeedModifier;
        TimeToLive = profile.TimeToLive;
        UpgradeLevel = profile.UpgradeLevel;
        NextUpgradeProfileLabel = profile.NextUpgradeProfileLabel;
        PenetrationAmount = profile.PenetrationAmount;
        ShouldOnlyHitOnce = profile.ShouldOnlyHitOnce;
        RadialBoostAmount = profile.RadialBoostAmount;
        RadialBoostPlayerType = profile.RadialBoostPlayerType;
        RadialBoostRadius = profile.RadialBoostRadius;
        RadialBoostType = profile.RadialBoostType;
    }

    /// <summary>
    /// Initializes a weapon profile from the attributes of a game item.
    /// </summary>
    /// <param name="gameItem">Game item holding the weapon attributes.</param>
    public WeaponProfile(GameItem gameItem) : this()
    {
        // LoadBaseProfile runs after this(), so it can overwrite base-class defaults; the switch
        // below then overwrites weapon fields one attribute at a time, and for plain assignments a
        // repeated attribute type lets the later value win.
        LoadBaseProfile(gameItem);
        string gameItemId = gameItem.GameItemId;
        // Damage type and firing mode are kept as raw strings and resolved after the loop, with
        // physical and automatic as the values used when the item has no such attribute.
        string damageType = DAMAGE_TYPE_PHYSICAL;
        string fireType = FIRE_TYPE_AUTOMATIC;
        // Attribute types without a case are skipped by this loop.
        foreach (var att in gameItem.Attributes)
        {
            var gameItemAttributeType = att.GameItemAttributeType;
            switch (gameItemAttributeType)
            {
                case Enums.GameItemAttributeTypes.WeaponClass:
                    // Enum.Parse is case-sensitive here and throws ArgumentException on a name
                    // that isn't a WeaponClass member.
                    Class = (Enums.WeaponClass)Enum.Parse(typeof(Enums.WeaponClass), att.Value);
                    break;
                case Enums.GameItemAttributeTypes.Damage:
                    // Float attributes are parsed with the invariant culture, so "0.15" reads the
                    // same on every device locale; a malformed number throws FormatException out
                    // of the constructor.
                    Damage = float.Parse(att.Value, CultureInfo.InvariantCulture);
                    break;
                case Enums.GameItemAttributeTypes.DamageType:
                    damageType = att.Value;
                    break;
                case Enums.GameItemAttributeTypes.RateOfFire:
                    FireRate = float.Parse(att.Value, CultureInfo.InvariantCulture);
                    break;
                case Enums.GameItemAttributeTypes.FiringMode:
                    fireType = att.Value;
                    break;
                case Enums.GameItemAttributeTypes.ProjectileSpeed:
                    ProjectileSpeed = float.Parse(att.Value, CultureInfo.InvariantCulture);
                    break;
                case Enums.GameItemAttributeTypes.ProjectilePrefab:
                    ProjectilePrefabName = att.Value;
                    break;
                case Enums.GameItemAttributeTypes.MagazineSize:
                    // Integer attributes use int.Parse, which throws on a value such as "30.0".
                    AmmoCapacity = int.Parse(att.Value);
                    break;
                case Enums.GameItemAttributeTypes.PrefabName:
                    WeaponPrefabName = att.Value;
                    break;
                case Enums.GameItemAttributeTypes.ReloadSpeed:
                    ReloadTime = float.Parse(att.Value, CultureInfo.InvariantCulture);
                    break;
                case Enums.GameItemAttributeTypes.ZoomAmount:
                    ZoomDistance = float.Parse(att.Value, CultureInfo.InvariantCulture);
                    // Any ZoomAmount attribute turns zoom on; items without it keep Zoom false.
                    Zoom = true;
                    break;
                case Enums.GameItemAttributeTypes.StatusEffect:
                    // Entries are separated by ';' and each is a status effect string form
                    // (template id, then overrides) handled by the StatusEffectProfile string
                    // constructor; two entries resolving to the same type make Add throw.
                    string[] statuses = att.Value.Split(';');
                    foreach (string statusEffectProfile in statuses)
                    {
                        StatusEffectProfile sp = new StatusEffectProfile(statusEffectProfile);
                        StatusEffects.Add(sp.StatusEffectType, sp);
                    }
                    break;
                case Enums.GameItemAttributeTypes.ProfileRandomizer:
                    // Replaces the empty default list with the delimited names, keeping their
                    // order and any empty entries.
                    var array = att.Value.Split(Constants.PlayFabConstants.ATTRIBUTE_DELIMITER);
                    ExtraWeaponProfiles = new List<string>(array);
                    break;
                case Enums.GameItemAttributeTypes.AoeDuration:
                    ExplosionDuration = float.Parse(att.Value, CultureInfo.InvariantCulture);
                    break;
                case Enums.GameItemAttributeTypes.AoePrefab:
                    ExplosionPrefabName = att.Value;
                    break;
                case Enums.GameItemAttributeTypes.AoeMaxDamage:
                    // Sets only the base value of the explosion damage object created by this().
                    ExplosionDamage.BaseValue = float.Parse(att.Value, CultureInfo.InvariantCulture);
                    break;
                case Enums.GameItemAttributeTypes.Penetration:
                    PenetrationAmount = int.Parse(att.Value);
                    // A penetration of 0 sets ShouldOnlyHitOnce; any other value clears it, e.g. 2
                    // gives false.
                    ShouldOnlyHitOnce = PenetrationAmount == 0;
                    break;
                case Enums.GameItemAttributeTypes.LockOnSpeed:
                    // The presence of a lock-on speed is what enables targeting; its value becomes
                    // TargetDuration.
                    HasTargeting = true;
                    TargetDuration = float.Parse(att.Value, CultureInfo.InvariantCulture);
                    break;
                case Enums.GameItemAttributeTypes.Accuracy:
                    Accuracy = float.Parse(att.Value, CultureInfo.InvariantCulture);
                    break;
                case Enums.GameItemAttributeTypes.StickyAimingRange:
                    // Parsers.ParseFloat yields null for text it can't parse; then the range stays
                    // 40 and sticky aiming stays disabled, since only a parsed range enables it.
                    float? targetRange = Parsers.ParseFloat(att.Value);
                    if (targetRange != null)
                    {
                        StickyAimingRange = targetRange.Value;
                        StickyAimingEnabled = true;
                    }
                    break;
                case Enums.GameItemAttributeTypes.StickyAimingRadius:
                    StickyAimingRadius = float.Parse(att.Value, CultureInfo.InvariantCulture);
                    break;
                case Enums.GameItemAttributeTypes.CriticalStrikeDamage:
                    CriticalStrikeBonus = float.Parse(att.Value, CultureInfo.InvariantCulture);
                    break;
                case Enums.GameItemAttributeTypes.CriticalStrikeChance:
                    CriticalStrikeChance = float.Parse(att.Value, CultureInfo.InvariantCulture);
                    break;
                case Enums.GameItemAttributeTypes.AmmoUsedPerShot:
                    // The ammo-per-shot attribute is stored in BurstCount.
                    BurstCount = int.Parse(att.Value);
                    break;
                case Enums.GameItemAttributeTypes.RechargeAmount:
                    int amt = 0;
                    // A negative or non-numeric amount is ignored and the weapon stays
                    // non-chargeable; 0 still marks it chargeable with no recharge.
                    if (int.TryParse(att.Value, out amt) && amt >= 0)
                    {
                        RechargeAmount = amt;
                        IsChargeableWeapon = true;
                    }
                    break;
                case Enums.GameItemAttributeTypes.FallOffDamage:
                    // Expects exactly four delimited fields in this order: percent fall-off per
                    // unit, percent multiplier, maximum percent fall-off and unit scale; any other
                    // count only logs an error and leaves fall-off off.
                    string[] values = att.Value.Split(Constants.PlayFabConstants.ATTRIBUTE_DELIMITER);
                    if (values.Length == 4)
                    {
                        ProjectileDoesFallOffDamaage = true;
                        // Reading Value on a null result throws InvalidOperationException, so a
                        // field that doesn't parse throws out of the constructor after fall-off
                        // was already enabled.
                        ProjectilePercentFallOffPerUnit = Parsers.ParseFloat(values[0]).Value;
                        ProjectileFallOffPercentMultiplier = Parsers.ParseFloat(values[1]).Value;
                        ProjectileMaxPercentFallOff = Parsers.ParseFloat(values[2]).Value;
						float unitValue = Parsers.ParseFloat(values[3]).Value;
						// The unit scale must be positive; 0 or a negative value is replaced by 1
						// and logged as an error.
						if(unitValue > 0)
						{
							ProjectileFallOffUnitScale = unitValue;
						}
						else
						{
							ProjectileFallOffUnitScale = 1;
							Logger.Error("ProjectileFallOffUnitScale must be greater than 0");
						}
                    }
                    else
                    {
                        Logger.Error("Attribute: Fall Off Damage was not setup properly");
                    }
                    break;
                case Enums.GameItemAttributeTypes.MuzzleFlashPrefab:
                    MuzzleFlashName = att.Value;
                    break;
				case Enums.GameItemAttributeTypes.Owner:
					// Owners are appended to the inherited owner list, each name parsed with
					// Enum.Parse, which throws on an unknown champion; unlike SkinProfile the list
					// is not cleared first.
					string[] owners = att.Value.Split(Constants.PlayFabConstants.ATTRIBUTE_DELIMITER);
					for(int owner = 0; owner < owners.Length; owner++)
					{
						_championOwners.Add((Enums.ChampionType)(Enum.Parse(typeof(Enums.ChampionType), owners[owner])));
					}
					break;
                case Enums.GameItemAttributeTypes.ModifyMovementSpeed:
                    string[] projectileModifierValues = att.Value.Split(Constants.PlayFabConstants.ATTRIBUTE_DELIMITER);
                    // A value of two or more fields gives its first field as the modifier.
                    if (projectileModifierValues.Length >= 2)
                    {
                        ProjectileMovementSpeedModifier = float.Parse(projectileModifierValues[0], CultureInfo.InvariantCulture);
                    }
                    break;
                case Enums.GameItemAttributeTypes.WeaponSlot:
                    // The value must name a WeaponSlots member; without this attribute the slot
                    // stays Primary.
                    Slot = (Enums.WeaponSlots)Enum.Parse(typeof(Enums.WeaponSlots), att.Value);
                    break;
            }
        }

        // An item with no LevelRequirement attribute is treated as not for sale, with -1 as both
        // its level requirement and upgrade level.
        if (gameItem.Attributes.Find(gia => gia.GameItemAttributeType == Enums.GameItemAttributeTypes.LevelRequirement) == null)
        {
            IsForSale = false;
            LevelRequirement = -1;
            UpgradeLevel = -1;
        }

        // Damage type and firing mode are resolved only when the item id and both prefab names are
        // non-empty; otherwise the Physical and Automatic values from this() remain.
        if (!string.IsNullOrEmpty(gameItemId) && !string.IsNullOrEmpty(WeaponPrefabName) && !string.IsNullOrEmpty(ProjectilePrefabName))
        {
            int intDamageType = 0;
            // A numeric string is cast straight to the enum, e.g. "2" becomes DamageElement value
            // 2; other text is matched by name below, and unknown names fall back to Physical.
            if (int.TryParse(damageType, out intDamageType))
            {
                ProjectileDamageType = (Enums.DamageElement)intDamageType;
            }
            else
            {
                switch (damageType.ToLower())
                {
                    case DAMAGE_TYPE_ELECTRIC:
                        ProjectileDamageType = Enums.DamageElement.Electric;
                        break;
                    case DAMAGE_TYPE_POISON:
                        ProjectileDamageType = Enums.DamageElement.Poison;
                        break;
                    case DAMAGE_TYPE_COLD:
                        ProjectileDamageType = Enums.DamageElement.Cold;
                        break;
                    case DAMAGE_TYPE_FIRE:
                        ProjectileDamageType = Enums.DamageElement.Fire;
                        break;
                    case DAMAGE_TYPE_PHYSICAL:
                    default:
                        ProjectileDamageType = Enums.DamageElement.Physical;
                        break;
                }
            }

            int intFireType = 0;
            // As with damage type, a number is cast directly; an unrecognised name becomes Single
            // rather than the Automatic default, e.g. "semi" gives Single.
            if (int.TryParse(fireType, out intFireType))
            {
                FireType = (Enums.WeaponFireType)intFireType;
            }
            else
            {
                switch (fireType.ToLower())
                {
                    case FIRE_TYPE_AUTOMATIC:
                        FireType = Enums.WeaponFireType.Automatic;
                        break;
                    case FIRE_TYPE_BURST:
                        FireType = Enums.WeaponFireType.Burst;
                        break;
                    case FIRE_TYPE_HOLDRELEASE:
                        FireType = Enums.WeaponFireType.HoldRelease;
                        break;
                    case FIRE_TYPE_BEAM:
                        FireType = Enums.WeaponFireType.Beam;
                        break;
                    case FIRE_TYPE_ALL_SPAWN_POINTS:
                        FireType = Enums.WeaponFireType.AllSpawnPoints;
                        break;
                    default:
                        FireType = Enums.WeaponFireType.Single;
                        break;
                }
            }
        }

        // The defaults from this() are non-empty, so these warnings appear only when an attribute
        // sets a prefab name to an empty value.
        if (string.IsNullOrEmpty(WeaponPrefabName))
        {
            Logger.Warning("Weapon profile prefab name is empty: " + gameItemId);
        }

        if (string.IsNullOrEmpty(ProjectilePrefabName))
        {
            Logger.Warning("Projectile prefab name is empty: " + gameItemId);
        }

        if(LevelRequirement > 0 && IsDefaultWeapon(GameItemId))
        {
            LevelRequirement = 0;
        }
    }

    #endregion

    #region Public Properties

    public Enums.WeaponClass Class { get; set; }
    public string WeaponPrefabName { get; set; }
    public float Damage { get; set; }
    public Enums.WeaponFireType FireType { get; set; }
    /// <summary>
    /// Filled from the AmmoUsedPerShot attribute; defaults to 1.
    /// </summary>
    public int BurstCount { get; set; }
    public int RechargeAmount { get; set; }
    public float FireRate { get; set; }
    public int AmmoCapacity { get; set; }
    public float ReloadTime { get; set; }
    public float TimeToLive { get; set; }
    public string MuzzleFlashName { get; set; }
    public string ExplosionPrefabName { get; set; }
    public float ExplosionDuration { get; set; }
    public bool Zoom { get; set; }
    public float ZoomDistance { get; set; }
    public float ActivationDelay { get; set; }
    public ModifiableAttribute ExplosionDamage { get; set; }
    public StatusEffectProfile StatusEffect { get; set; }
    public Enums.AmmoTypes AmmoType { get; set; }
    public int PenetrationAmount { get; set; }
    public bool ShouldOnlyHitOnce { get; set; }
    public Dictionary<int, float> DamageThresholdValues { get; set; }
    public bool HasTargeting { get; set; }
    public float TargetDuration { get; set; }
    public List<string> ExtraWeaponProfiles { get; set; }
    public float Accuracy { get; set; }
    public float Deviation { get; set; }
    public float DeviationCap { get; set; }
    public float StickyAimingRange { get; set; }
    public float StickyAimingRadius { get; set; }
    public float CriticalStrikeBonus { get; set; }
    public float CriticalStrikeChance { get; set; }
    public int UpgradeLevel { get; set; }
    public string NextUpgradeProfileLabel { get; set; }
    public bool IsChargeableWeapon { get; set; }
    public bool StickyAimingEnabled { get; set; }
    /// <summary>
    /// Stays null until SetWeaponCategory runs with an id longer than three characters.
    /// </summary>
    public string WeaponCategory { get; private set; }

    /// <summary>Gets or sets the status effects.</summary>
    /// <value>The status effects.</value>
    public Dictionary<Enums.StatusEffectTypes, StatusEffectProfile> StatusEffects { get; set; }

    /// <summary>Gets or sets the next level profile.</summary>
    /// <value>The next level profile.</value>
    public WeaponProfile NextLevelProfile { get; set; }
    
    /// <summary>Gets or sets the base weapon profile.</summary>
    /// <value>The base weapon profile.</value>
    public WeaponProfile BaseWeaponProfile { get; set; }
    public WeaponProfile PreviousProfile { get; set; }
    public bool IsBaseWeapon { get; set; }
    public Enums.GeneralPlayerType RadialBoostPlayerType { get; set; }
    public Enums.ModifiableTypes RadialBoostType { get; set; }
    public int RadialBoostRadius { get; set; }
    public float RadialBoostAmount { get; set; }
    public Enums.WeaponSlots Slot { get; set; }
    public string ProjectilePrefabName { get; set; }
    public float ProjectileDamageMultiplier { get; set; }
    public float ProjectileSpeed { get; set; }
    public Enums.DamageElement ProjectileDamageType { get; set; }
    public float ProjectileExpandRate { get; set; }
    public float ProjectileMaxSizeMultiplier { get; set; }
    public float ProjectileMinSizeMultiplier { get; set; }
    public int ProjectileTargetId { get; set; }
    public bool ProjectileDoesFallOffDamaage { get; set; }
    public float ProjectilePercentFallOffPerUnit { get; set; }
    public float ProjectileFallOffPercentMultiplier { get; set; }
    /// <summary>
    /// The game item constructor only stores values above 0 here.
    /// </summary>
    public float ProjectileFallOffUnitScale { get; set; }
    public float ProjectileMaxPercentFallOff { get; set; }
    public float ProjectileMovementSpeedModifier { get; set; }

    public static bool IsDefaultWeapon(string label)
    {
        return false;
    }

	/// <summary>
	/// Packs the seven projectile fields under byte keys 0 to 6; DeserializeProjectile reads the
	/// same keys, so the two must change together.
	/// </summary>
	public Hashtable SerializeProjectile()
	{
		Hashtable serializedProjectile = new Hashtable();

		serializedProjectile.Add((byte)0, ProjectileDamageMultiplier);
		serializedProjectile.Add((byte)1, ProjectileSpeed);
		serializedProjectile.Add((byte)2, ProjectileDamageType);
		serializedProjectile.Add((byte)3, ProjectileExpandRate);
		serializedProjectile.Add((byte)4, ProjectileMaxSizeMultiplier);
		serializedProjectile.Add((byte)5, ProjectileMinSizeMultiplier);
		serializedProjectile.Add((byte)6, ProjectileTargetId);

		return serializedProjectile;
	}

	/// <summary>
	/// Each value is unboxed with an exact-type cast, so a key holding another numeric type, such
	/// as a double in place of a float, throws InvalidCastException.
	/// </summary>
	public void DeserializeProjectile(Hashtable serializedString)
	{
		ProjectileDamageMultiplier = (float)serializedString[(byte)0];
		ProjectileSpeed = (float)serializedString[(byte)1];
		ProjectileDamageType = (Enums.DamageElement)serializedString[(byte)2];
		ProjectileExpandRate = (float)serializedString[(byte)3];
		ProjectileMaxSizeMultiplier = (float)serializedString[(byte)4];
		ProjectileMinSizeMultiplier = (float)serializedString[(byte)5];
		ProjectileTargetId = (int)serializedString[(byte)6];
	}

    /// <summary>
    /// Uses the base profile's id when one is set, so upgraded variants share their base weapon's
    /// category; the third character of the id picks the category, e.g. an id whose third character
    /// is '4' gives "Steampunk".
    /// </summary>
    public void SetWeaponCategory()
    {
        var gameItemId = BaseWeaponProfile != null ? BaseWeaponProfile.GameItemId : GameItemId;
        // Ids of three characters or fewer leave WeaponCategory unchanged.
        if (!ObmeLorStringUtils.IsNullOrEmpty(gameItemId) && gameItemId.Length > 3)
        {
            var cat = gameItemId[2];
            switch (cat)
            {
                case '0':
                    WeaponCategory = "Standard";
                    break;
                case '1':
                    WeaponCategory = "Whacky";
                    break;
                case '2':
                    WeaponCategory = "Futurisic";
                    break;
                case '4':
                    WeaponCategory = "Steampunk";
                    break;
                case '5':
                    WeaponCategory = "Organic";
                    break;
                case '6':
                    WeaponCategory = "Goo";
                    break;
                // '3' and any character outside the listed digits give "Unknown".
                default:
                    WeaponCategory = "Unknown";
                    break;
            }
        }
    }

    #endregion

	#region Private helper methods

    private Dictionary<int, float> ParseKeyValuePairObject(string text)
    {
        text = text.Trim();
        Dictionary<int, float> list = new Dictionary<int, float>();
        var data = text.Split(Constants.PlayFabConstants.ATTRIBUTE_DELIMITER);
        int? iVal = null;
        float? fVal = null;
        foreach (string item in data)
        {
            var components = item.Split(Constants.PlayFabConstants.ATTRIBUTE_DELIMITER);
            if(components.Length != 2)
            {
                continue;
            }
            iVal = Parsers.ParseInt(components[0]);
            fVal = Parsers.ParseFloat(components[1]);
            if (iVal != null && fVal != null)
            {
                list.Add(iVal.Value, fVal.Value);
                iVal = null;
                fVal = null;
            }
        }
        return list;
    }

	#endregion

	/// <summary>
	/// Placeholders 10 and 31 are filled with fixed values (null and 0), and placeholder 17
	/// receives the whole StatusEffects dictionary, which prints as its type name.
	/// </summary>
	public override string ToString()
	{
		return string.Format("[WeaponProfile: WeaponPrefabName={0}, Damage={1}, FireType={2}, BurstCount={3}, RechargeAmount={4}, FireRate={5}, AmmoCapacity={6}, ReloadTime={7}, TimeToLive={8}, MuzzleFlashName={9}, ReticleName={10}, ExplosionPrefabName={11}, ExplosionDuration={12}, Zoom={13}, ZoomDistance={14}, ActivationDelay={15}, ExplosionDamage={16}, StatusEffectType={17}, AmmoType={18}, PenetrationAmount={19}, ShouldOnlyHitOnce={20}, DamageThresholdValues={21}, HasTargeting={22}, TargetDuration={23}, ExtraWeaponProfiles={24}, Accuracy={25}, Deviation={26}, DeviationCap={27}, StickyAimingRange={28}, CriticalStrikeBonus={29}, CriticalStrikeChance={30}, UserMovementModifier={31}, UpgradeLevel={32}, NextUpgradeProfileLabel={33}, IsChargeableWeapon={34}, StickyAimingEnabled={35}, Slot={36}, NextLevelProfile={37}, BaseWeaponProfile={38}, PreviousProfile={39}, IsBaseWeapon={40}, ProjectilePrefabName={41}, ProjectileDamageMultiplier={42}, ProjectileSpeed={43}, ProjectileDamageType={44}, ProjectileExpandRate={45}, ProjectileMaxSizeMultiplier={46}, ProjectileMinSizeMultiplier={47}, ProjectileTargetId={48}, ProjectileDoesFallOffDamaage={49}, ProjectilePercentFallOffPerUnit={50}, ProjectileFallOffPercentMultiplier={51}, ProjectileFallOffUnitScale={52}, ProjectileMaxPercentFallOff={53}]", 
			WeaponPrefabName, Damage, FireType, BurstCount, RechargeAmount, FireRate, AmmoCapacity, ReloadTime, TimeToLive, MuzzleFlashName, null /* Reticle Name */, ExplosionPrefabName, ExplosionDuration, Zoom, ZoomDistance, ActivationDelay, ExplosionDamage, StatusEffects, AmmoType, PenetrationAmount, ShouldOnlyHitOnce, DamageThresholdValues, HasTargeting, TargetDuration, ExtraWeaponProfiles, Accuracy, Deviation, DeviationCap, StickyAimingRange, CriticalStrikeBonus, CriticalStrikeChance, 0 /* UserMovementModifier */, UpgradeLevel, NextUpgradeProfileLabel, IsChargeableWeapon, StickyAimingEnabled, Slot, NextLevelProfile, BaseWeaponProfile, PreviousProfile, IsBaseWeapon, ProjectilePrefabName, ProjectileDamageMultiplier, ProjectileSpeed, ProjectileDamageType, ProjectileExpandRate, ProjectileMaxSizeMultiplier, ProjectileMinSizeMultiplier, ProjectileTargetId, ProjectileDoesFallOffDamaage, ProjectilePercentFallOffPerUnit, ProjectileFallOffPercentMultiplier, ProjectileFallOffUnitScale, ProjectileMaxPercentFallOff);
	}

    public string GetWeaponPrefabPath()
    {
        // The default profile, for example, gives "Weapons/AssaultRifleRank1".
        return "Weapons/" + WeaponPrefabName;
    }

    /// <summary>
    /// Returns the raw value behind one of four displayable stats, with the int AmmoCapacity
    /// widened to float; any other attribute type throws ArgumentException, so callers must pass
    /// only these four.
    /// </summary>
    public float DisplayedStatForAttribute(Enums.GameItemAttributeTypes stat)
    {
        float statAmount = 0;
        switch (stat)
        {
            case Enums.GameItemAttributeTypes.Damage:
                statAmount = this.Damage;
                break;
            case Enums.GameItemAttributeTypes.ReloadSpeed:
                statAmount = this.ReloadTime;
                break;
            case Enums.GameItemAttributeTypes.MagazineSize:
                statAmount = this.AmmoCapacity;
                break;
            case Enums.GameItemAttributeTypes.RateOfFire:
                statAmount = this.FireRate;
                break;
            default:
                throw new ArgumentException("No case to display stat " + stat);
        }

        return statAmount;
    }
}
