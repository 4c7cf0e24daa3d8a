/*
 * On the owning client, adds a modifier to the current weapon's ammo capacity multiplier, using
 * the profile's duration and amount, and starts the effect timer; Finish removes that modifier by
 * its saved key and destroys the component.
 */
using UnityEngine;

public class AmmoCapacityBoostConsumable : KillCoinConsumableBase
{
	private float _modifierKey;
	private WeaponController _weaponController;
	
	void Start()
	{
		if( _photonView != null )
		{
			if( !_photonView.isMine ) return;
		}
		
		if (_equipmentController != null)
		{
			// Cached so Finish takes the modifier off this same weapon, even after a weapon
			// switch.
			_weaponController = _equipmentController.CurrentWeapon;
			if (_weaponController != null)
			{
				_modifierKey = _weaponController.AmmoCapacityMultiplier.AddModifier( _profile.Duration, _profile.Amount );
				StartCoroutine(WaitForEffectDuration());
			}
			else
			{
				Logger.Error( "Current weapon on equipment controller is null.");
			}
		}
		else
		{
			Logger.Error( "equipment controller is null.");
		}
	}
		
	protected override void Finish(DamageInfo info)
	{
		if (_weaponController != null)
		{
			_weaponController.AmmoCapacityMultiplier.RemoveModifier( _modifierKey );
		}

		Destroy(this);
	}
}
