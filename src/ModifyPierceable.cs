/*
 * Chain link that, on a hit, overwrites the sibling Pierceable's layers and pierce count with
 * serialized values before forwarding. Later pierce checks on this projectile then use the new
 * settings.
 */
using UnityEngine;

public class ModifyPierceable : ProjectileActionBase
{
	#region serialized fields

	[SerializeField]
	private LayerMask _pierceableLayers;

	[SerializeField]
	private int _pierceAmount;
	#endregion serialized fields

	#region private fields

	private Pierceable _pierceable;
	#endregion private fields

	#region public methods

	private void Awake()
	{
		_pierceable = GetComponent<Pierceable>();
	}

	public override void PerformAction(GameObject objectHit, bool didPierce)
	{
		// This runs before forwarding, so later links act after the change; the didPierce flag
		// they receive was computed earlier and is not updated.
		TryModifyPieceable();
		base.PerformAction(objectHit, didPierce);
	}

	public override void PerformAction(Collision collision, bool didPierce)
	{
		TryModifyPieceable();
		base.PerformAction(collision, didPierce);
	}

	#endregion public methods

	#region private methods

	private void TryModifyPieceable()
	{
		if (_pierceable != null)
		{
			_pierceable.PierceableLayers = _pierceableLayers;
			_pierceable.PierceAmount = _pierceAmount;
		}
	}
	#endregion private methods
}
