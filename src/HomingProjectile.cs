/*
 * Projectile that steers its rigidbody toward a target while it is not triggered. The target is
 * looked up by ID from the profile on enable. Each physics step it turns by a bounded angle, then
 * resets its speed along the new heading.
 */
using UnityEngine;

public class HomingProjectile : Projectile
{
	private const float MAX_MAGNITUDE_DELTA = 0.1f;

	private Rigidbody _rigidbody;
	private Transform _target;
	private Health _targetHealth;

	[SerializeField]
	private float _turnSpeed = 1;

	protected override void Awake()
	{
		base.Awake();
		_rigidbody = GetComponent<Rigidbody>();
	}

	public override void EnableLocally()
	{
		base.EnableLocally();
		// The target is cleared on every enable, so a reused projectile never keeps a previous
		// target; an ID of -1 means no target.
		_target = null;
        _targetHealth = null;

		if (Profile.ProjectileTargetId != -1)
		{
			var target = IdManager.Instance.GetId(Profile.ProjectileTargetId);
			if (target != null && target.OwnerGameObject != null)
			{
				_target = target.OwnerGameObject.transform;
                _targetHealth = _target.GetComponent<Health>();
			}
		}
	}

	protected override void FixedUpdate()
	{
		if (Triggered)
		{
			return;
		}
		base.FixedUpdate();

		// Once the target's Health reports it dead, steering stops and the projectile keeps its
		// last velocity.
		if (_targetHealth != null && !_targetHealth.IsAlive)
		{
			return;
		}

		// When AlmostEquals reports the target close to the projectile (tolerance argument 2),
		// steering stops so the projectile does not circle the target's position.
		if (_target != null && _target.position.AlmostEquals(_rigidbody.transform.position, 2))
		{
			return;
		}

		RotateTowardTarget();
		_rigidbody.velocity = transform.forward * Profile.ProjectileSpeed;
	}

	private void RotateTowardTarget()
	{
		if (_target == null)
		{
			return;
		}
		var desiredForwardVector = _target.position - transform.position + (Vector3.up * 0.5f); // Aim at chest
		// The turn rate is scaled to one physics step; with _turnSpeed 1 and a 0.02 s step, the
		// heading turns at most 0.02 radians per step.
		var rotateAmount = _turnSpeed * Time.fixedDeltaTime;

		var newDirection = Vector3.RotateTowards(transform.forward, desiredForwardVector, rotateAmount, MAX_MAGNITUDE_DELTA);
		transform.rotation = Quaternion.LookRotation(newDirection);
	}
}
