/*
 * Adds a ChangeHealthToPercentage max health modifier to the player for AbilityDuration.
 */
using UnityEngine;


public class ModifyMaxHealthAbility : AbilityBase
{
    public float ChangeHealthToPercentage { get; set; }

    public override void Use()
    {
        _player.MaxHealth.AddModifier(AbilityDuration, ChangeHealthToPercentage);
    }
}
