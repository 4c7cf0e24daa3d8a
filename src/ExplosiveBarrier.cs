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
        // The speed is in degrees per second, so the spin rate does not depend on frame rate.
        transform.Rotate(Vector3.up * _spinSpeed * Time.deltaTime);
    }
}
