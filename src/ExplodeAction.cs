/*
 * Chain link that calls the explode callback on a hit, optionally only for allowed layers, marks
 * itself satisfied and then always forwards to the next action.
 */
using UnityEngine;

public class ExplodeAction : ProjectileActionBase
{
	#region serialized fields
	
	[SerializeField]
	private bool _checkForLayer;

	[SerializeField]
	private LayerMask _layersAllowed;

	#endregion serialized fields

	#region public methods
	public override void PerformAction(GameObject objectHit, bool didPierce)
	{
		TryExplode(objectHit, didPierce);
		base.PerformAction(objectHit, didPierce);
	}

	public override void PerformAction(Collision collision, bool didPierce)
	{
		TryExplode(collision.gameObject, didPierce);
		base.PerformAction(collision, didPierce);
	}

	public override void ResetToStart()
	{
		enabled = true;
	}

	#endregion public methods

	#region private methods
	private void TryExplode(GameObject objectHit, bool didPierce)
	{
		// While this component is disabled the explosion is skipped, but the hit is still
		// forwarded; ResetToStart turns the component back on.
		if (enabled == false)
		{
			return;
		}

		// Layer test: an object on layer 8 passes only if bit 8 (value 256) is set in
		// _layersAllowed.
		if (_checkForLayer && ((1 << objectHit.layer) & _layersAllowed.value) == 0)
		{
			return;
		}

		if (_explode != null)
		{
			_explode(didPierce);
			Satisfied = true;
		}
	}
	#endregion private methods
}
