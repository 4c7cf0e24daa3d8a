/*
 * When used, waits Delay seconds, then tells the player's current weapon to auto-fire for
 * AutoFireDuration, and does nothing if no weapon is equipped.
 */
using System.Collections;
using UnityEngine;

public class AutoFireAbility : AbilityBase
{
    public float AutoFireDuration { get; set; }
    public float Delay { get; set; }

    public override void Use()
    {
        StartCoroutine( DelayedAutoFire() );
    }

    private IEnumerator DelayedAutoFire()
    {
        yield return new WaitForSeconds( Delay );

        if( _player.EquipmentControllerComponent.CurrentWeapon != null )
        {
            _player.CurrentWeapon.AutoFire( AutoFireDuration );
        }
    }
}
