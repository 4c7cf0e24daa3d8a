/*
 * Sphere-trigger damage dealer whose damage falls off linearly with distance from its centre. It
 * drops to zero one world unit beyond the radius minus _distanceOffset.
 */
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
public class RadialDamageDealer : DamageDealer
{
	[SerializeField]
	private SphereCollider _sphereCollider;

	[SerializeField]
	private float _distanceOffset = 0.5f;

	private void Start()
	{
		if(_sphereCollider == null)
		{
			_sphereCollider = GetComponent<SphereCollider>();
		}
	}

	protected override float CalculateDamage(Collider other)
	{
		// The largest axis scale turns the local radius into world units; for example, radius 1 at
		// scale (2,1,3) gives 3.
		float radius = _sphereCollider.radius * Mathf.Max(transform.localScale.x, transform.localScale.y, transform.localScale.z);

		float distance = Vector3.Distance(other.bounds.center, transform.position);


		// Example: radius 2, offset 0.5, Damage 10, distance 1.8 gives falloff 3, so 7 is dealt.
		// At distance 2.5 or more, nothing is dealt.
		float damageFalloff = (distance > radius - _distanceOffset) ? Mathf.Min((distance - (radius - _distanceOffset)) * Damage, Damage) : 0f;

		return Damage - damageFalloff;
	}
}
