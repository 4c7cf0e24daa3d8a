/*
 * On the owning client, adds a timed fire-rate modifier to the current weapon and later removes it
 * by its saved key; a null photon view counts as local.
 */
using UnityEngine;

public class FireRateBoostConsumable : KillCoinConsumableBase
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
			_weaponController = _equipmentController.CurrentWeapon;
			if (_weaponController != null)
			{
				_modifierKey = _weaponController.FireRate.AddModifier( _profile.Duration, _profile.Amount );
			}
			else
			{
				Logger.Error( "Current weapon on equipment manager is null.");
			}
		}
		else
		{
			Logger.Error( "equipment controller is null.");
		}
		// Runs even when no weapon received the modifier; the null check in Finish then skips the
		// removal.
		StartCoroutine(WaitForEffectDuration());
	}
	
	protected override void Finish(DamageInfo info)
	{
		if (_weaponController != null)
		{
			_weaponController.FireRate.RemoveModifier( _modifierKey );
		}
		Destroy(this);
	}
}
