/*
 * Adds a RateOfFireMultiplier fire rate modifier to the current weapon for AbilityDuration.
 * Nothing happens if there is no equipment controller or no current weapon.
 */
using UnityEngine;


public class ModifyRateOfFireAbility : AbilityBase
{
    public float RateOfFireMultiplier { get; set; }

    public override void Use()
    {
        if (_equipmentController != null && _equipmentController.CurrentWeapon != null)
        {
            _equipmentController.CurrentWeapon.FireRate.AddModifier(AbilityDuration, RateOfFireMultiplier);
        }
    }
}
