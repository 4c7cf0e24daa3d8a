/*
 * Adds a HealthRegenModifier health regeneration modifier to the player for AbilityDuration.
 */
using UnityEngine;


public class ModifyHealthRegenAbility : AbilityBase
{
    public float HealthRegenModifier { get; set; }

    public override void Use()
    {
        _player.HealthRegen.AddModifier(AbilityDuration, HealthRegenModifier);
    }
}
