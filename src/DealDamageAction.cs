/*
 * Chain link that, on a hit, passes the hit object's Collider to the damage callback and applies
 * the status-effect callback. On a non-piercing hit it also disables the projectile and marks
 * itself satisfied, then forwards to the next action.
 */
using UnityEngine;

public class DealDamageAction : ProjectileActionBase
{
	public override void PerformAction(GameObject objectHit, bool didPierce)
	{
		TryDealDamage(objectHit, didPierce);
		base.PerformAction(objectHit, didPierce);
	}

	public override void PerformAction(Collision collision, bool didPierce)
	{
		TryDealDamage(collision.gameObject, didPierce);
		base.PerformAction(collision.gameObject, didPierce);
	}

	private void TryDealDamage(GameObject objectHit, bool didPierce)
	{
		if (_damage != null)
		{
			_damage(objectHit.GetComponent<Collider>());
		}

		if (_statusEffect != null)
		{
			_statusEffect(objectHit);
		}

		// A piercing hit leaves the projectile flying, so only non-pierce hits disable it.
		if (!didPierce && _disableProjectile != null)
		{
			_disableProjectile();
			Satisfied = true;
		}
	}
}
