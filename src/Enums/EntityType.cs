using System;
using System.Linq;

namespace Enums
{
    /// <summary>
    /// Enum used to grab the element needed from the player's inventory dictionary.
    /// </summary>
    public enum EntityType
    {
        /// <summary>
        /// None is 0 and Champion is 1, and the rest count up in order; keys into the inventory
        /// dictionary.
        /// </summary>
        None = 0,
        Champion = 1,
        Weapon,
        Projectile,
        Environment,
        MeleeWeapon,
        Explosion,
        HardCurrency,
        SoftCurrency,
        TertiaryCurrency,
        Boost,
        Augment,
        CharacterSkin,
        AccountIcon,
        Ability,
        Iap,
        KillCoinConsumable,
        AugmentPage,
        Armor,
        Consumable
    }
}
