/*
 * Applies MovementModifierPercent to the player's movement speed for AbilityDuration; does nothing
 * without a player.
 */
using UnityEngine;

public class ModifySpeedAbility : AbilityBase
{
    public float MovementModifierPercent { get; set; }

    public override void Use()
    {
        if (this._player != null)
        {
            this._player.MovementSpeed.AddModifier(AbilityDuration, MovementModifierPercent);
        }
    }
}
