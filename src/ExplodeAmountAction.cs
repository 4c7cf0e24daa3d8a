/*
 * Counts down explosions starting from the profile's PenetrationAmount; each hit decrements the
 * count and calls explode, reporting a pierce while any explosions remain.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class ExplodeAmountAction : ProjectileActionBase
{
	#region public properties
	
	public int NumberOfExplosions
	{
		get;
		set;
	}
	#endregion public properties

	#region public methods

	public override void SetWeaponProfile (WeaponProfile profile)
	{	
		NumberOfExplosions = profile.PenetrationAmount;
		base.SetWeaponProfile (profile);
	}
	#endregion public methods

	#region public methods

	public override void PerformAction(GameObject objectHit, bool didPierce)
	{
		NumberOfExplosions--;
		if (_explode != null)
		{
			// With a count of 3, successive hits leave 2, 1 and 0, passing true, true and then
			// false.
			_explode(NumberOfExplosions > 0);
		}
	}

	public override void PerformAction(Collision collision, bool didPierce)
	{
		PerformAction(collision.gameObject, didPierce);
	}
	#endregion public methods
}
