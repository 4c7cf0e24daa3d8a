/*
 * Spawns a barrier prefab attached to the player and, on the owning client, grants immunity to
 * smash and explosion damage for the effect's duration; Finish reverses both and destroys the
 * barrier and the component.
 */
using UnityEngine;

public class ExplosiveBarrierConsumable : KillCoinConsumableBase
{		
	const string EXPLOSIVE_BARRIER_FILE_NAME = "ExplosiveBarrier";
	
	void Start()
	{
		_spawnedObject = Instantiate( ObmeLorResources.Instance.Load( KILL_COIN_CONSUMABLES +EXPLOSIVE_BARRIER_FILE_NAME ),
			transform.position,
			Quaternion.identity) as GameObject;
		
		if (_spawnedObject != null)
		{
			_spawnedObject.transform.parent = transform;
			_spawnedObject.transform.localRotation = Quaternion.identity;
		
			if( _health != null )
			{
				if( _photonView.isMine )
				{
					// Immunities are counters, not flags: each source increments them and its
					// Finish decrements them, so overlapping sources keep the immunity until the
					// last one ends.
					_health.DamageTypeImmunities[Enums.DamageElement.Smash]++;
					_health.DamageTypeImmunities[Enums.DamageElement.Explosion]++;					
				}
			}
			else
			{
				Logger.Error( "health component is null.");
			}
			StartCoroutine(WaitForEffectDuration());
		}
		else
		{
			Logger.Error( "Explosive Barrier prefab is null.");
		}
    }
	
	protected override void Finish(DamageInfo info)
	{
		if( _photonView.isMine )
			{
				_health.DamageTypeImmunities[Enums.DamageElement.Smash]--;
				_health.DamageTypeImmunities[Enums.DamageElement.Explosion]--;				
			}
		Destroy(_spawnedObject);
		Destroy(this);
	}
}
