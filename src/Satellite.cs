using UnityEngine;

/// <summary>
/// A satellite that copies the player's shots: each time the player's weapon fires, it fires the
/// same projectile from its own spawn point at the point the player aims at.
/// </summary>
public class Satellite : MonoBehaviour
{
    /// <summary>
    /// Where the satellite's projectiles leave from. Defaults to the satellite itself.
    /// </summary>
    [SerializeField]
    private Transform _projectileSpawnPoint;

    public WeaponController PlayerWeaponController { get; set; }

    /// <summary>
    /// Handler for the weapon's OnProjectileFired. The shot is created directly, so it costs the
    /// player no ammo and raises no weapon events.
    /// </summary>
    public void Fire(GameObject playerProjectile)
    {
        if (PlayerWeaponController == null || PlayerWeaponController.Profile == null)
        {
            return;
        }

        Transform spawnPoint = _projectileSpawnPoint != null ? _projectileSpawnPoint : transform;
        Vector3 direction = (PlayerWeaponController.GetAimingTarget() - spawnPoint.position).normalized;
        Vector3 rotation = direction != Vector3.zero ? Quaternion.LookRotation(direction).eulerAngles : spawnPoint.eulerAngles;

        GameObjectManager.Instance.CreateProjectile(
            PlayerWeaponController.Profile,
            spawnPoint.position,
            rotation,
            direction,
            PlayerWeaponController.Profile.SerializeProjectile(),
            PlayerWeaponController.PlayerId,
            PlayerWeaponController.Damage.ModifiedMultiplier);
    }
}
