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
        // Applied per frame, so the rate varies with frame rate.
        transform.Rotate(_rotationDirection * _spinSpeed);
	}
}
