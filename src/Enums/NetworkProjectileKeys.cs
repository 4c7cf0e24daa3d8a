namespace Enums
{
    /// <summary>
    /// Byte keys of the projectile data that WeaponProfile.SerializeProjectile writes; keys 0 to 5
    /// hold the other projectile settings.
    /// </summary>
    public enum NetworkProjectileKeys
    {
        TargetId = 6
    }
}
