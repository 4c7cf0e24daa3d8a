using System;
using UnityEngine;

/// <summary>
/// The beam of a beam weapon. It starts at the weapon's spawn point, points at the aimed target and
/// is stretched along its forward axis to reach it. It shows only while the weapon is firing.
/// </summary>
public class BeamLogic : MonoBehaviour
{
    private Transform _spawnPoint;
    private Func<LayerMask?, Vector3> _getAimingTarget;

    public void Initialize(Transform spawnPoint, Func<LayerMask?, Vector3> getAimingTarget, int playerId)
    {
        _spawnPoint = spawnPoint;
        _getAimingTarget = getAimingTarget;

        DamageDealer damageDealer = GetComponent<DamageDealer>();
        if (damageDealer != null)
        {
            damageDealer.OwnerId = playerId;
        }

        FollowSpawnPoint();
    }

    /// <summary>
    /// Handler for the weapon's OnChangeState: the beam is active only in the Firing state.
    /// </summary>
    public void WeaponStateChange(Enums.WeaponStateType state)
    {
        gameObject.SetActive(state == Enums.WeaponStateType.Firing);
    }

    private void LateUpdate()
    {
        if (_spawnPoint != null)
        {
            FollowSpawnPoint();
        }
    }

    private void FollowSpawnPoint()
    {
        Vector3 toTarget = _getAimingTarget(null) - _spawnPoint.position;

        transform.position = _spawnPoint.position;
        if (toTarget != Vector3.zero)
        {
            transform.rotation = Quaternion.LookRotation(toTarget);
        }

        Vector3 scale = transform.localScale;
        scale.z = toTarget.magnitude;
        transform.localScale = scale;
    }
}
