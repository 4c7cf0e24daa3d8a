/*
 * Chain link that waits a serialized number of seconds before handing the hit to the next action,
 * running the wait as a coroutine so PerformAction returns at once.
 */
using System.Collections;
using UnityEngine;

public class DelayAction : ProjectileActionBase
{
	#region serialized fields
	
	[SerializeField]
	private float _delayDuration;
	#endregion serialized fields

	#region public methods
	public override void PerformAction(GameObject objectHit, bool didPierce)
	{
		StartCoroutine(Delay(objectHit, didPierce));
	}

	public override void PerformAction(Collision collision, bool didPierce)
	{
		StartCoroutine(Delay(collision, didPierce));
	}

	#endregion public methods

	#region private methods

	private IEnumerator Delay(GameObject objectHit, bool didPierce)
	{
		yield return StartCoroutine(Delay());

		if (_nextAction != null)
		{
			_nextAction.PerformAction(objectHit, didPierce);
		}
	}

	private IEnumerator Delay(Collision collision, bool didPierce)
	{
		yield return StartCoroutine(Delay());

		// When the wait ends, the collision, this component or its object may already be gone or
		// inactive, so the hit is not forwarded in those cases.
		if (_nextAction != null && collision != null && this != null && gameObject != null && gameObject.activeInHierarchy)
		{
			_nextAction.PerformAction(collision, didPierce);
		}
	}

	private IEnumerator Delay()
	{
		yield return new WaitForSeconds(_delayDuration);
		// Satisfied becomes true only after the full wait has passed, not when the action starts.
		Satisfied = true;
	}
	#endregion private methods
}
