/*
 * Heals the owner once by a fraction of maximum health, then removes itself straight away; for
 * example, Amount 0.25 with 200 maximum health heals 50. Finish has nothing to undo.
 */
using UnityEngine;

public class HealConsumable : KillCoinConsumableBase
{
	const string HEAL_SOUND = "sfx_consumable_plushealth02";
		
	void Start()
	{
		if( _photonView != null )
		{
			if( !_photonView.isMine ) return;
		}
		
		if( _player != null )
		{
			_player.PlaySound(HEAL_SOUND, 1.0f);			
		}
			
		if( _health != null )
		{
			_health.Heal( _health.MaxHealth * _profile.Amount, false );
		}
		else
		{
			Logger.Error( "health component is null.");
		}
		
		Destroy(this);
	}
	
	protected override void Finish(DamageInfo info)
	{
	}
}
