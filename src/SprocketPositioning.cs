/*
 * Chain link that, on a physical collision, stops the projectile and turns off gravity. It then
 * pushes the projectile off the surface and turns it to face along the surface before forwarding.
 * The GameObject form only forwards, and ResetToStart restores the gravity setting captured in
 * Awake.
 */
using UnityEngine;

public class SprocketPositioning : ProjectileActionBase
{
	#region private fields

	private Collider _collider;
	private Rigidbody _rigidbody;
	private Transform _transform;
	private bool _useGravity;

	#endregion private fields

	#region private methods

	private void Awake()
	{
		_collider = GetComponent<Collider>();
		_rigidbody = GetComponent<Rigidbody>();
		_transform = transform;
		// Captured once, so ResetToStart can undo the gravity change made on collision.
		_useGravity = GetComponent<Rigidbody>().useGravity;
	}

	public override void ResetToStart()
	{
		_rigidbody.useGravity = _useGravity;
	}

	public override void PerformAction(GameObject objectHit, bool didPierce)
	{
		base.PerformAction(objectHit, didPierce);
	}

	public override void PerformAction(Collision collision, bool didPierce)
	{
		if (_collider == null)
		{
			return;
		}

		var velocity = _rigidbody.velocity;

		_rigidbody.velocity = Vector3.zero;
		_rigidbody.useGravity = false;
		// Moves the projectile out along the contact normal by its collider's X extent, so the
		// normal cast below starts from outside the surface.
		_transform.position += collision.contacts[0].normal * _collider.bounds.extents.x;

		var raycastNormal = GetRealNormal(collision.contacts[0].point, collision.contacts[0].normal, collision.contacts[0].otherCollider);

		// Removing the velocity component along the normal leaves the part parallel to the
		// surface; velocity (3,-4,0) against normal (0,1,0) leaves (3,0,0), so forward becomes
		// (1,0,0). The body's velocity stays zero here; only its facing changes.
		var projectionVector = Vector3.Project(velocity, raycastNormal);
		velocity = velocity - projectionVector;
		_transform.forward = velocity.normalized;
		base.PerformAction(collision, didPierce);
	}

	/// <summary>
	/// Casts from the projectile toward the contact point on the other collider's layer and returns
	/// the normal of the listed hit on that collider. It falls back to the contact normal when the
	/// ray misses that collider.
	/// </summary>
	private Vector3 GetRealNormal(Vector3 contactPoint, Vector3 contactNormal, Collider otherCollider)
	{
		float distance = Mathf.Infinity;
		Vector3 origin = _transform.position;

		var hits = Physics.RaycastAll(origin, contactPoint - origin, distance, 1 << otherCollider.gameObject.layer);

		foreach (var hit in hits)
		{
			if(hit.collider == otherCollider)
			{
				return hit.normal;
			}
		}

		return contactNormal;
	}

	#endregion private methods
}
