using UnityEngine;

public class MoveForwardComponent : MonoBehaviour {
	Transform _transform;
	
	[SerializeField]
	private float _moveForwardSpeed = 10.0f;
	
	private void Awake() {
		_transform = transform;
	}
	
	
	private void Update () {
		// The step is per frame, not scaled by time. At 10 and 60 frames per second it covers 600
		// units a second.
		_transform.position = _transform.position + (_transform.forward * _moveForwardSpeed);
	}
}
