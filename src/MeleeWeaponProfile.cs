/*
 * Describes a melee weapon's attack duration, activation delay, damage, damage element and
 * animation type. The parameterless constructor supplies fixed test values. The copy constructor
 * clones another profile's base and weapon fields. The game item constructor loads the base
 * fields, sets delay, element and animation to zero, Physical and MeleeType1, then reads damage,
 * attack duration and weapon name from the attributes.
 */
using System.Globalization;
using UnityEngine;

public class MeleeWeaponProfile : BaseProfile
{
    public static readonly string DEFAULT_LABEL = "ml000";
    private const string MELEE_TYPE_1 = "meleetype1";
    private const string MELEE_TYPE_2 = "meleetype2";
    private const string MELEE_TYPE_3 = "meleetype3";

    public MeleeWeaponProfile()
    {
        GameItemId = "default";
        Type = Enums.EntityType.MeleeWeapon;
        WeaponName = "MeleeTest";
        AttackDuration = 0.5f;
        Damage = 100;
        ActivationDelay = 0f;
        WeaponDamageType = Enums.DamageElement.Physical;
        MeleeAnimationType = Enums.AnimationType.MeleeType1;
    }

    /// <summary>
    /// LoadBaseProfile receives another profile here instead of a game item, so the base fields
    /// come straight from the source profile.
    /// </summary>
    public MeleeWeaponProfile(MeleeWeaponProfile profile)
    {
        LoadBaseProfile(profile);
        Type = profile.Type;
        WeaponName = profile.WeaponName;
        ActivationDelay = profile.ActivationDelay;
        AttackDuration = profile.AttackDuration;
        Damage = profile.Damage;
        WeaponDamageType = profile.WeaponDamageType;
        MeleeAnimationType = profile.MeleeAnimationType;
    }

    /// <summary>
    /// AttackDuration, Damage and WeaponName are not preset on this path, so a game item without
    /// those attributes leaves them at 0, 0 and null.
    /// </summary>
    public MeleeWeaponProfile(GameItem gameItem)
    {
        Type = Enums.EntityType.MeleeWeapon;
        LoadBaseProfile(gameItem);
        ActivationDelay = 0.0f;
        WeaponDamageType = Enums.DamageElement.Physical;
        MeleeAnimationType = Enums.AnimationType.MeleeType1;

        foreach (GameItemAttribute attribute in gameItem.Attributes)
        {
            switch (attribute.GameItemAttributeType)
            {
                case Enums.GameItemAttributeTypes.Damage:
                    Damage = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
                    break;
                case Enums.GameItemAttributeTypes.RateOfFire:
                    // The RateOfFire attribute is stored as AttackDuration; with the invariant
                    // culture "0.75" becomes 0.75 on any locale, and bad text throws
                    // FormatException.
                    AttackDuration = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
                    break;
                case Enums.GameItemAttributeTypes.PrefabName:
                    WeaponName = attribute.Value;
                    break;
            }
        }
    }

    //E.G name the mesh, delay between attacks,damage
    public float AttackDuration
    {
        get;
        set;
    }

    public float ActivationDelay
    {
        get;
        set;
    }

    public float Damage
    {
        get;
        set;
    }

    public string WeaponName
    {
        get;
        set;
    }

    public Enums.DamageElement WeaponDamageType
    {
        get;
        set;
    }

    public Enums.AnimationType MeleeAnimationType
    {
        get;
        set;
    }

    /// <summary>
    /// Matching is case-insensitive through ToLower, so "MeleeType2" maps to MeleeType2, while
    /// null, empty or unmatched text falls back to MeleeType1.
    /// </summary>
    private Enums.AnimationType GetAnimationType(string stringType)
    {
        if (string.IsNullOrEmpty(stringType))
        {
            return Enums.AnimationType.MeleeType1;
        }

        switch (stringType.ToLower())
        {
            case MELEE_TYPE_1:
                return Enums.AnimationType.MeleeType1;
            case MELEE_TYPE_2:
                return Enums.AnimationType.MeleeType2;
            case MELEE_TYPE_3:
                return Enums.AnimationType.MeleeType3;
            default:
                return Enums.AnimationType.MeleeType1;
        }
    }

    /// <summary>
    /// A numeric string is cast straight to the enum, so "3" yields element 3 even when no named
    /// member has that value. Other text is matched case-insensitively against the DAMAGE_TYPE_
    /// names, and anything unmatched gives Physical.
    /// </summary>
    private Enums.DamageElement GetDamageType(string stringType)
    {
        if (string.IsNullOrEmpty(stringType)) {
            return Enums.DamageElement.Physical;
        }

        int intType = 0;
        if (int.TryParse(stringType, out intType))
        {
            return (Enums.DamageElement) intType;
        }

        switch (stringType.ToLower()) 
        {
            case DAMAGE_TYPE_PHYSICAL:
                return Enums.DamageElement.Physical;
            case DAMAGE_TYPE_COLD:
                return Enums.DamageElement.Cold;
            case DAMAGE_TYPE_POISON:
                return Enums.DamageElement.Poison;
            case DAMAGE_TYPE_FIRE:
                return Enums.DamageElement.Fire;
            case DAMAGE_TYPE_ELECTRIC:
                return Enums.DamageElement.Electric;
            default: 
                return Enums.DamageElement.Physical;
        }
    }

    /// <summary>
    /// Lists the weapon fields only; MeleeAnimationType and the base fields are not included.
    /// </summary>
    public override string ToString()
    {
        return string.Format(
            "[MeleeWeaponProfile: AttackDuration={0}, ActivationDelay={1}, Damage={2}, WeaponName={3}, DamageType={4}]",
            AttackDuration,
            ActivationDelay,
            Damage,
            WeaponName,
            WeaponDamageType);
    }
}//End of MeleeWeaponProfile
