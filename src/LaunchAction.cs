/*
 * Chain link that disables a serialized set of other actions, then relaunches the projectile along
 * its current forward at the profile's speed, marks itself satisfied and forwards the hit.
 * SetWeaponProfile must run before any hit because the velocity reads the stored profile.
 */
using UnityEngine;

public class LaunchAction : ProjectileActionBase
{
	#region private fields

	private Rigidbody _rigidBody;
	private WeaponProfile _profile;
	#endregion private fields

	#region serialized fields
	
	[SerializeField]
	private ProjectileActionBase[] _actionsToDisable;
	#endregion serialized fields

	#region private methods
	private void Awake()
	{
		_rigidBody = GetComponent<Rigidbody>();
	}

	public override void PerformAction(GameObject objectHit, bool didPierce)
	{
		if (_actionsToDisable != null)
		{
			foreach (var action in _actionsToDisable)
			{
				action.enabled = false;
			}
		}

		_rigidBody.velocity = transform.forward * _profile.ProjectileSpeed;
		Satisfied = true;

		if (_nextAction != null)
		{
			_nextAction.PerformAction(objectHit, didPierce);
		}
	}

	public override void PerformAction(Collision collision, bool didPierce)
	{
		// The collision form forwards only while the collision, the hit object and this component
		// still exist, and it routes through the GameObject form.
		if (collision != null && collision.gameObject != null && this != null)
		{
			PerformAction(collision.gameObject, didPierce);
		}
	}

	public override void SetWeaponProfile (WeaponProfile profile)
	{
		_profile = profile;
		base.SetWeaponProfile (profile);
	}

	#endregion private methods
}
