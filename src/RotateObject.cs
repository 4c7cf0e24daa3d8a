using UnityEngine;

/// <summary>
/// Spins around a fixed, normalized axis.
/// </summary>
public class RotateObject : MonoBehaviour {

    [SerializeField]
    private float _spinSpeed;
    [SerializeField]
    private Vector3 _rotationDirection;

    void Awake()
    {
        // Normalizing means the spin rate depends only on the spin speed, never on the length of
        // the axis vector.
        _rotationDirection.Normalize();
    }

	void Update ()
    {
        // Scaled by frame time, so the spin speed is in degrees per second.
        transform.Rotate(_rotationDirection * _spinSpeed * Time.deltaTime);
	}
}
