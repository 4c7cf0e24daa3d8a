/*
 * On start, throws each listed rigidbody once with a push impulse and a spin impulse, so the
 * pieces move in differing random ways.
 */
using UnityEngine;

/// <summary>
/// <si>Common component for applying a random amount of explosion force.</si>
/// </summary>
public class RandomForce : MonoBehaviour {
	[SerializeField] private Rigidbody[] _rigidbodies;
	[SerializeField] private float	_explosionForceAmount = 150;
	[SerializeField] private float	_upwardsForce = 100;
	[SerializeField] private float	_spinForceAmount = 250;

	// Use this for initialization
	private void Start () {
		
		for (int i = 0; i < _rigidbodies.Length; i++) {
			// The horizontal axes are random within plus or minus _explosionForceAmount while the
			// upward part is fixed. With defaults, x and z fall in -150 to 150 and y is 100.
			_rigidbodies[i].AddForce(new Vector3(Random.Range(-_explosionForceAmount,_explosionForceAmount), _upwardsForce, Random.Range(-_explosionForceAmount,_explosionForceAmount)), ForceMode.Impulse);
			_rigidbodies[i].AddTorque(new Vector3(Random.Range(-_spinForceAmount,_spinForceAmount),
				                                      Random.Range(-_spinForceAmount,_spinForceAmount),
				                                      Random.Range(-_spinForceAmount,_spinForceAmount)), ForceMode.Impulse);
		}
	}
}
