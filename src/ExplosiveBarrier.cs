using UnityEngine;

/// <summary>
/// Spins the barrier around the vertical axis.
/// </summary>
public class ExplosiveBarrier : MonoBehaviour
{
    [SerializeField]
    private float _spinSpeed = 5;

    private void Update()
    {
        // The speed is added per frame, not per second, so the spin rate depends on frame rate.
        transform.Rotate(Vector3.up * _spinSpeed);
    }
}
