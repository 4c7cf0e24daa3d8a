using UnityEngine;

public class MoveForwardComponent : MonoBehaviour {
	Transform _transform;
	
	[SerializeField]
	private float _moveForwardSpeed = 10.0f;
	
	private void Awake() {
		_transform = transform;
	}
	
	
	private void Update () {
		// The step is scaled by frame time. At 10 it covers 10 units a second at any frame
		// rate.
		_transform.position = _transform.position + (_transform.forward * _moveForwardSpeed * Time.deltaTime);
	}
}
