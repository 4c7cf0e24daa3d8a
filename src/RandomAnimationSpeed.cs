/*
 * At start, gives every clip state of the Animation, serialized or found on this object, its own
 * random speed between the minimum and maximum.
 */
using UnityEngine;

public class RandomAnimationSpeed : MonoBehaviour {
	[SerializeField]	private float	_minimumSpeed;
	[SerializeField]	private float	_maximumSpeed;
	[SerializeField]	private Animation _animation;

	private void Start() {
		if (_animation == null) {
			_animation = GetComponent<Animation>();
		}
		
		if (_animation != null) {
			foreach (AnimationState anim in _animation) {
				anim.speed = Random.Range(_minimumSpeed, _maximumSpeed);
			}
		}
		
	}
}
