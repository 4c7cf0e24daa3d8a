/*
 * Multiplies ranged and melee damage by DamageMultiplier for AbilityDuration, and carries the
 * boost over when the weapon changes. Use records the end time and adds the modifiers.
 * HandleWeaponSwitch is subscribed in Awake and removed in OnDestroy; it re-adds the modifiers for
 * whatever time remains.
 */
using UnityEngine;


public class IncreaseDamageAbility : AbilityBase
{
    float _endOfDamageBoostTime;  //  possible time we are in the boosted state

    public float DamageMultiplier { get; set; }

    protected override void Awake()
    {
        base.Awake();

        if (_equipmentController != null)
        {
            _equipmentController.OnWeaponSwitch += HandleWeaponSwitch;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (_equipmentController != null)
        {
            _equipmentController.OnWeaponSwitch -= HandleWeaponSwitch;
        }
    }

  void HandleWeaponSwitch()
  {
        // If not too late, re-apply damage bost for the remainder of its duration
        if (Time.time < _endOfDamageBoostTime)
        {
            // Example: used at 10 s with a duration of 6, a switch at 13 s adds a 3-second
            // modifier to the new weapons.
            SetDamageBoost(_endOfDamageBoostTime - Time.time);
        }
    }

  void SetDamageBoost(float duration)
  {
        if (_equipmentController.CurrentWeapon != null)
        {
            _equipmentController.CurrentWeapon.Damage.AddModifier(duration, DamageMultiplier);
        }
        if (_equipmentController.CurrentMeleeWeapon != null)
        {
            _equipmentController.CurrentMeleeWeapon.Damage.AddModifier(duration, DamageMultiplier);
        }
    }

    public override void Use()
    {
        if (_equipmentController != null)
        {
            _endOfDamageBoostTime = Time.time + AbilityDuration;   // Store the time the ability ends
            SetDamageBoost(AbilityDuration);
        }
    }
}
