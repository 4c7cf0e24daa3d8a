/*
 * Makes the player jump by JumpHeight, only on the owning client and while the player is
 * controllable.
 */
using UnityEngine;


public class JumpAbility : AbilityBase
{
    public float JumpHeight { get; set; }

    public override void Use()
    {
        if (_player.IsMine && _player.IsControllable)
        {
            _player.Jump(JumpHeight);
        }
    }
}
