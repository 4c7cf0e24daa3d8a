/*
 * Chain link that forwards the hit first, then, on a non-piercing hit, zeroes the rigidbody
 * velocity, turns off particle emission and hides the mesh renderers. ResetSatisfaction turns
 * emission and renderers back on.
 */
using UnityEngine;

public class StopMovementNonPierceAction : ProjectileActionBase
{
	#region private fields
	
	private ParticleSystem[] _particleSystems;
	private MeshRenderer[] _renderers;

	#endregion private fields

	private void Awake()
	{
		// Children are collected once in Awake, so particle systems or renderers added later are
		// neither hidden nor restored.
		_particleSystems = GetComponentsInChildren<ParticleSystem>();
		_renderers = GetComponentsInChildren<MeshRenderer>();
	}

	public override void ResetSatisfaction()
	{
		base.ResetSatisfaction();
		foreach (var particleSystem in _particleSystems)
		{
			particleSystem.enableEmission = true;
		}

		foreach (var rend in _renderers)
		{
			rend.enabled = true;
		}
	}

	public override void PerformAction(Collision collision, bool didPierce)
	{
		// Forwarding runs before the stop, so later links still see the projectile moving.
		base.PerformAction(collision, didPierce);
		TryDisableProjectileMovementAndHide(didPierce);
	}

	public override void PerformAction(GameObject objectHit, bool didPierce)
	{
		base.PerformAction(objectHit, didPierce);
		TryDisableProjectileMovementAndHide(didPierce);
	}

	private void TryDisableProjectileMovementAndHide(bool didPierce)
	{
		if (!didPierce && GetComponent<Rigidbody>() != null)
		{
			GetComponent<Rigidbody>().velocity = Vector3.zero;
			
			foreach (var particleSystem in _particleSystems)
			{
				particleSystem.enableEmission = false;
			}

			foreach (var rend in _renderers)
			{
				rend.enabled = false;
			}
		}
	}
}
