/*
 * Triggers a melee attack through the equipment controller, only on the owning client while the
 * player is controllable.
 */
using UnityEngine;


public class MeleeAbility : AbilityBase
{
    public override void Use()
    {
        if (_player.IsMine && _player.IsControllable)
        {
            _player.EquipmentControllerComponent.MeleeInput();
        }
    }
}
