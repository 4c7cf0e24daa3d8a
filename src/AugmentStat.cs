/*
 * Holds one augment's bonus and applies it once to the local player's stats, weapon or game state,
 * and can later undo the weapon-based bonuses. ApplyAugment first runs CanApplyAugment, which
 * refuses an augment that is already applied, a missing local player, or a character, weapon or
 * weapon type that does not match the labels. When the augment passes, AugmentType decides which
 * stat receives StatIncrease. Modifier-based stats return a key, kept in _modifierKey, so
 * RemoveWeaponAugments can take off exactly that modifier. Clearing the applied flag through
 * either ResetAugment lets the next ApplyAugment call add the bonus again.
 */
using System;
using UnityEngine;

//This class stores the information for an augmentType along with an increase that will be modified to a stat depending on the associated
//AugmentType enum that is stored in this class.
public class AugmentStat
{
    /// <summary>
    /// Key returned by the AddModifier call in ApplyAugment. RemoveWeaponAugments passes it back to
    /// RemoveModifier and then zeroes it.
    /// </summary>
    private float _modifierKey;
    /// <summary>
    /// Set once ApplyAugment reaches a handled type. While it is true, CanApplyAugment refuses, so
    /// repeated ApplyAugment calls do not stack the bonus.
    /// </summary>
    private bool _hasBeenApplied;
    /// <summary>
    /// Set by the weapon-stat cases in ApplyAugment. ResetAugment(bool, bool) removes nothing
    /// unless it is true.
    /// </summary>
    private bool _canRemoveAugment;
    private bool _abilityStat;
    /// <summary>
    /// Marks a bonus placed on the current weapon, so it is removed on a weapon change rather than
    /// on an ability change.
    /// </summary>
    private bool _weaponStat;



    /// <summary>
    /// Starts with no label restrictions and no weapon type, so CanApplyAugment accepts any
    /// character and weapon. AugmentType keeps its enum default.
    /// </summary>
    public AugmentStat()
    {
        CharacterLabel = null;
        WeaponLabel = null;
        AbilityLabel = null;
        StatIncrease = 0;
        WeaponType = Enums.WeaponType.None;
    }

    /// <summary>
    /// This is your copy constructor. Make a copy of the item stats that you pass in.
    /// </summary>
    public AugmentStat(AugmentStat stat)
    {
        // Copies the applied state too, so a copy of an applied augment is refused by
        // CanApplyAugment until it is reset.
        _modifierKey = stat._modifierKey;
        _hasBeenApplied = stat._hasBeenApplied;
        _canRemoveAugment = stat._canRemoveAugment;

        AugmentType = stat.AugmentType;
        StatIncrease = stat.StatIncrease;
        CharacterLabel = stat.CharacterLabel;
        WeaponLabel = stat.WeaponLabel;
        AbilityLabel = stat.AbilityLabel;
        WeaponType = stat.WeaponType;
    }

    public Enums.AugmentType AugmentType { get; set; }

    public float StatIncrease { get; set; }

    // labels for which item types should get the augment, empty if the augment applies to all items of that type

    public string CharacterLabel { get; set; }

    public string WeaponLabel { get; set; }

    public string AbilityLabel { get; set; }

    public Enums.WeaponType WeaponType { get; set; }

    /// <summary>
    /// Types with no case below, such as the ability types, log an error and return before
    /// _hasBeenApplied is set. They are therefore logged again on every call.
    /// </summary>
    public void ApplyAugment()
    {
        //Check every event if we can actually apply this augment. This way it can be set in lobby, and filled in after a game is found
        if (CanApplyAugment())
        {
            switch (AugmentType)
            {
                case Enums.AugmentType.Health:
                    // Health and MoveSpeed add a modifier to a player stat. Only the health key is
                    // stored, and neither case marks the augment removable.
                    _modifierKey = GameObjectManager.Instance.LocalPlayerComponent.MaxHealth.AddModifier(-1, StatIncrease);
                    break;
                case Enums.AugmentType.MoveSpeed:
                    GameObjectManager.Instance.LocalPlayerComponent.MovementSpeed.AddModifier(-1, StatIncrease);
                    break;
                case Enums.AugmentType.InitialKillCoinAmount:
                    // Kill-coin bonuses are added as whole numbers, and the cast truncates the
                    // float, so a StatIncrease of 2.9 adds 2.
                    BBLGameManager.Instance.ChangeKillCoins((int) StatIncrease);
                    break;
                case Enums.AugmentType.KillCoinsPerMinute:
                    GameObjectManager.Instance.LocalPlayerComponent.KillCoinsPerMinute += (int) StatIncrease;
                    break;
                case Enums.AugmentType.DeathTimeReduction:
                    // Lowers a static value on UIRespawnMenu, so the reduction is shared by every
                    // reader of that value rather than held per player.
                    UIRespawnMenu.ModifiedRespawnSeconds -= StatIncrease;
                    break;
                case Enums.AugmentType.HealthRegen:
                    // Nothing changes here, but the augment is still marked applied below.
                    break;
                case Enums.AugmentType.HealthRegenAfterKill:
                    GameObjectManager.Instance.LocalPlayerComponent.HealOnKill += StatIncrease;
                    break;
                case Enums.AugmentType.AmmoAmount:
                    _modifierKey = GameObjectManager.Instance.LocalPlayerComponent.EquipmentControllerComponent.CurrentWeapon.AmmoCapacityMultiplier.AddModifier(-1, StatIncrease);
                    // ResetAmmo runs right after the capacity multiplier changes, both here and in
                    // RemoveWeaponAugments.
                    GameObjectManager.Instance.LocalPlayerComponent.EquipmentControllerComponent.CurrentWeapon.ResetAmmo();
                    _weaponStat = true;
                    _canRemoveAugment = true;
                    break;
                case Enums.AugmentType.CriticalStrike:
                    _modifierKey = GameObjectManager.Instance.LocalPlayerComponent.EquipmentControllerComponent.CurrentWeapon.CriticalStrikeModifier.AddModifier(-1, StatIncrease);
                    _weaponStat = true;
                    _canRemoveAugment = true;
                    break;
                case Enums.AugmentType.Damage:
                    // A Melee WeaponType targets the melee weapon and is not flagged as a weapon
                    // stat, so the weapon-change removal leaves it alone. Any other type targets
                    // the current weapon.
                    if (WeaponType == Enums.WeaponType.Melee)
                    {
                        _modifierKey = GameObjectManager.Instance.LocalPlayerComponent.EquipmentControllerComponent.CurrentMeleeWeapon.Damage.AddModifier(-1, StatIncrease);
                    }
                    else
                    {
                        _modifierKey = GameObjectManager.Instance.LocalPlayerComponent.EquipmentControllerComponent.CurrentWeapon.Damage.AddModifier(-1, StatIncrease);
                        _weaponStat = true;
                        _canRemoveAugment = true;
                    }
                    break;
                case Enums.AugmentType.FireRate:
                    
                    // Mirrors the increase around 1, giving 2 - StatIncrease: 1.2 becomes 0.8 and
                    // 0.9 becomes 1.1. IsBeneficial still judges FireRate by StatIncrease > 1.
                    var modifier = 1 - (StatIncrease - 1);
                    _modifierKey = GameObjectManager.Instance.LocalPlayerComponent.EquipmentControllerComponent.CurrentWeapon.FireRate.AddModifier(-1, modifier);
                    _weaponStat = true;
                    _canRemoveAugment = true;
                    break;
                case Enums.AugmentType.ReloadSpeed:
                    _modifierKey = GameObjectManager.Instance.LocalPlayerComponent.EquipmentControllerComponent.CurrentWeapon.ReloadSpeedModifier.AddModifier(-1, StatIncrease);
                    _weaponStat = true;
                    _canRemoveAugment = true;
                    break;
                default:
                    Logger.Error("Invalid AumentType: " + AugmentType);
                    return;
            }

            // Reached only by handled types, because the default case returns first.
            _hasBeenApplied = true;
        }
    }

    /// <summary>
    /// Multipliers count as beneficial above 1, except ReloadSpeed and AbilityCooldown, which count
    /// below 1. Additive amounts count above 0, so exactly 1 or 0 is not beneficial. Unlisted types
    /// log an error and return false.
    /// </summary>
    public bool IsBeneficial()
    {
        switch (AugmentType)
        {
            case Enums.AugmentType.FireRate:
                return StatIncrease > 1;
            case Enums.AugmentType.AmmoAmount:
                return StatIncrease > 1;
            case Enums.AugmentType.CriticalStrike:
                return StatIncrease > 1;
            case Enums.AugmentType.Damage:
                return StatIncrease > 1;
            case Enums.AugmentType.ReloadSpeed:
                return StatIncrease < 1;
            case Enums.AugmentType.MoveSpeed:
                return StatIncrease > 1;
            case Enums.AugmentType.Health:
                return StatIncrease > 1;
            case Enums.AugmentType.KillCoinsPerMinute:
                return StatIncrease > 0;
            case Enums.AugmentType.InitialKillCoinAmount:
                return StatIncrease > 0;
            case Enums.AugmentType.DeathTimeReduction:
                return StatIncrease > 0;
            case Enums.AugmentType.HealthRegen:
                return StatIncrease > 0;
            case Enums.AugmentType.HealthRegenAfterKill:
                return StatIncrease > 0;
            case Enums.AugmentType.AbilityPotency:
                return StatIncrease > 0;
            case Enums.AugmentType.AbilityDuration:
                return StatIncrease > 0;
            case Enums.AugmentType.AbilityCooldown:
                return StatIncrease < 1;
            default:
                Debug.LogError("Is Beneficial: Case undefined");
                return false;
        }
    }

    /// <summary>
    /// Clears only this object's bookkeeping and does not call RemoveModifier. Any modifier already
    /// added stays on its stat, and the next ApplyAugment may add another.
    /// </summary>
    public void ResetAugment()
    {
        _modifierKey = 0;
        _hasBeenApplied = false;
    }

    /// <summary>
    /// resetAll takes the plain reset. Otherwise nothing happens unless ApplyAugment marked the
    /// augment removable. Then an ability change reaches only ability stats, and any other change
    /// reaches only weapon stats.
    /// </summary>
    public void ResetAugment(bool didAbilityChange, bool resetAll)
    {
        if (resetAll)
        {
            ResetAugment();
        }
        else if (_canRemoveAugment)
        {
            if (didAbilityChange && _abilityStat)
            {
                RemoveAbilityAugments();
            }

            if (!didAbilityChange && _weaponStat)
            {
                RemoveWeaponAugments();
            }
        }
    }

    private void RemoveAbilityAugments()
    {

    }

    /// <summary>
    /// Removes the weapon modifier and clears _hasBeenApplied, so the next ApplyAugment can add it
    /// to the newly equipped weapon.
    /// </summary>
    private void RemoveWeaponAugments()
    {
        //get the weapon we are currently using.
        var weaponController = GameObjectManager.Instance.LocalPlayerComponent.CurrentWeapon;

        //if the weapon that we are using is not null (error catch just in case) then we remove the modifier that we added with the character augment.
        if (weaponController != null)
        {
            // Types not listed here keep their key and applied flag, so they are not applied
            // again.
            switch (AugmentType)
            {
                case Enums.AugmentType.AmmoAmount:
                    weaponController.AmmoCapacityMultiplier.RemoveModifier(_modifierKey);
                    _modifierKey = 0;
                    weaponController.ResetAmmo();
                    _hasBeenApplied = false;
                    break;
                case Enums.AugmentType.CriticalStrike:
                    weaponController.CriticalStrikeModifier.RemoveModifier(_modifierKey);
                    _modifierKey = 0;
                    _hasBeenApplied = false;
                    break;
                case Enums.AugmentType.Damage:
                    weaponController.Damage.RemoveModifier(_modifierKey);
                    _modifierKey = 0;
                    _hasBeenApplied = false;
                    break;
                case Enums.AugmentType.FireRate:
                    weaponController.FireRate.RemoveModifier(_modifierKey);
                    _modifierKey = 0;
                    _hasBeenApplied = false;
                    break;
                case Enums.AugmentType.ReloadSpeed:
                    weaponController.ReloadSpeedModifier.RemoveModifier(_modifierKey);
                    _modifierKey = 0;
                    _hasBeenApplied = false;
                    break;
                default:
                    break;
            }
        }
        else
        {
            // With no weapon there is nothing to remove the modifier from, so only the state is
            // cleared.
            _modifierKey = 0;
            _hasBeenApplied = false;
        }
    }

    /// <summary>
    /// Checks if the AugmentValue can be applied to the player
    /// </summary>
    private bool CanApplyAugment()
    {
        var hasCharacter = false;
        var hasWeapon = false;
        var hasWeaponType = false;

        // Refuses once applied and while no local player exists. The label checks below need that
        // player.
        if (_hasBeenApplied || GameObjectManager.Instance.LocalPlayerComponent == null)
        {
            return false;
        }
        //Check if the player has the right character
        if (!String.IsNullOrEmpty(CharacterLabel))
        {
            // check if the player has the right character
            if (CharacterLabel == GameObjectManager.Instance.LocalPlayerComponent.Profile.GameItemId)
            {
                hasCharacter = true;
            }
        }
        else
        {
            //no specific character required
            hasCharacter = true;
        }

        // An empty label accepts any weapon. Otherwise the label must equal the current weapon's
        // GameItemId.
        if (!String.IsNullOrEmpty(WeaponLabel))
        {
            // check if the player has the right weapon
            if (WeaponLabel == GameObjectManager.Instance.LocalPlayerComponent.EquipmentControllerComponent.CurrentWeapon.Profile.GameItemId)
            {
                hasWeapon = true;
            }
        }
        else
        {
            //no specific weapon required
            hasWeapon = true;
        }

        //Now check if the weapon type is the same.
        if (WeaponType != Enums.WeaponType.None && WeaponType != Enums.WeaponType.Melee)
        {
            // Reached only for a type other than None or Melee. Those two pass, and Melee is used
            // instead by the Damage case to pick the melee weapon.
            if (WeaponType == GameObjectManager.Instance.LocalPlayerComponent.EquipmentControllerComponent.CurrentWeapon.WeaponType)
            {
                hasWeaponType = true;
            }
        }
        else
        {
            hasWeaponType = true;
        }

        // All three checks must pass. For example, a matching character with a different weapon
        // label returns false.
        if (hasCharacter && hasWeapon && hasWeaponType)
        {
            return true;
        }

        return false;
    }
}
