/*
 * Damage dealer that hurts a collider's DamageReceiver unless it belongs to the owner with
 * _canHurtOwner off, or is a teammate while friendly fire is off. It returns true only when
 * positive damage was dealt.
 */
using UnityEngine;

public class TrapDamageDealer : DamageDealer
{
	
	/// <summary>
	/// Deal the damage.
	/// </summary>
	protected override  bool DealDamage(Collider other) 
	{
		bool sameTeam = false;
		DamageReceiver damageReceiver = other.gameObject.GetComponent<DamageReceiver>();
			
		if(damageReceiver != null)
		{
			// The owner comparison uses the receiver's OwnerId directly. The team test first maps
			// both ids to network ids.
			if(_canHurtOwner || OwnerId != damageReceiver.OwnerId)
			{
				int ownerNetworkId = IdManager.Instance.GetPlayerNetworkId(OwnerId);
				int networkId = IdManager.Instance.GetPlayerNetworkId(damageReceiver.OwnerId);
				
				if(PlayersOnSameTeam(ownerNetworkId, networkId))
				{
					sameTeam = true;
					
					// Teammates are spared only when both the global friendly-fire flag and this
					// trap's override are off.
					if(!BBLGameManager.Instance.FriendlyFire && !_overrideGlobalFriendlyFire)
					{
						return false;
					}
				}

				if(_instantKill)
				{
					Health health = damageReceiver.GetComponent<Health>();
					if(health != null)
					{
						// Instant kill assigns the target's max health to Damage before
						// CalculateDamage reads it.
						Damage = health.MaxHealth;
					}
				}
				
				float damage = CalculateDamage(other);
				
				if(damage > 0)
				{
					if(sameTeam)
					{
						// Team damage names the victim as its own attacker instead of the trap's
						// owner.
						DamageInfo info = new DamageInfo() {AttackerId = damageReceiver.OwnerId, VictimId = damageReceiver.OwnerId, DamageAmount = damage, ElementOfDamage = _damageElement, IsCritical = _criticalHit, DamagingGameItemLabel = _damagingItemProfileLabel, TypeOfDamage = _damageType};
						damageReceiver.TakeDamage(info);
					}
					else
					{
						DamageInfo info = new DamageInfo() {AttackerId = OwnerId, VictimId = damageReceiver.OwnerId, DamageAmount = damage, ElementOfDamage = _damageElement, IsCritical = _criticalHit, DamagingGameItemLabel = _damagingItemProfileLabel, TypeOfDamage = _damageType};
						damageReceiver.TakeDamage(info);
					}
					
					// The callback runs only after damage was actually applied.
					if(_onDealtDamage != null)
					{
						_onDealtDamage(this, damageReceiver);
					}
					
					return true;
				}
			}
		}

		return false;
	}
}
