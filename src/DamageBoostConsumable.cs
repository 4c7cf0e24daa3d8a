/*
 * On the owning client, plays a sound and adds a timed modifier, using the profile's duration and
 * amount, to the current weapon's damage, its profile's explosion damage and the current melee
 * weapon's damage. Finish removes each modifier by its saved key and destroys the component.
 */
using UnityEngine;

public class DamageBoostConsumable : KillCoinConsumableBase
{	
	const string DAMAGE_BOOST_SOUND = "sfx_consumable_quaddamage";

	private float _weaponModifierKey, _meleeModifierKey, _explosionDamageKey;
	private WeaponController _weaponController;
	private MeleeWeaponController _meleeWeaponController;
		
	void Start()
	{
		// Unlike the other boosts, a missing photon view stops Start entirely: no sound, no
		// modifiers, no timer.
		if( _photonView != null )
		{
			if( !_photonView.isMine ) return;
		}
		else
			return;
		
		if( _player != null )
		{
			_player.PlaySound(DAMAGE_BOOST_SOUND, 1.0f);			
		}
		
		if (_equipmentController != null)
		{
			_weaponController = _equipmentController.CurrentWeapon;
			// CurrentWeapon and CurrentMeleeWeapon are null-checked here, as in the other
			// boosts.
			if (_weaponController != null)
				_weaponModifierKey = _weaponController.Damage.AddModifier( _profile.Duration, _profile.Amount );
			_meleeWeaponController = _equipmentController.CurrentMeleeWeapon;
			if (_meleeWeaponController != null)
				_meleeModifierKey = _meleeWeaponController.Damage.AddModifier( _profile.Duration, _profile.Amount );

			if (_weaponController != null)
				_explosionDamageKey = _weaponController.Profile.ExplosionDamage.AddModifier( _profile.Duration, _profile.Amount );
		}
		else
		{
			Logger.Error( "equipment controller component is null.");
		}
		
		// Started even when the equipment controller is missing; the null checks in Finish cover
		// that case.
		StartCoroutine(WaitForEffectDuration());
	}
	
	/// <summary>
	/// Uses the controllers cached in Start, so the modifiers come off the weapons that received
	/// them even after a weapon switch.
	/// </summary>
	protected override void Finish(DamageInfo info)
	{
		if (_weaponController != null)
		{
			_weaponController.Damage.RemoveModifier( _weaponModifierKey );
			_weaponController.Profile.ExplosionDamage.RemoveModifier( _explosionDamageKey );
		}
		
		if (_meleeWeaponController != null)
		{
			_meleeWeaponController.Damage.RemoveModifier( _meleeModifierKey );
		}
		
		Destroy(this);
	}
}
