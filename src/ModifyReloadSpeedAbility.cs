/*
 * Adds a reload-speed modifier to the current weapon for AbilityDuration, but only when both the
 * equipment controller and a weapon exist.
 */
using UnityEngine;

public class ModifyReloadSpeedAbility : AbilityBase
{
    public float ReloadMultiplier { get; set; }

    public override void Use()
    {
        if (this._equipmentController != null && this._equipmentController.CurrentWeapon != null)
        {
            this._equipmentController.CurrentWeapon.ReloadSpeedModifier.AddModifier(this.AbilityDuration, this.ReloadMultiplier);
        }
    }
}
