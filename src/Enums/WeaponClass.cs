namespace Enums
{
    /// <summary>
    /// The class of weapon.
    /// </summary>
    public enum WeaponClass
    {
        /// <summary>
        /// Weapon class; AssaultRifle is the default.
        /// </summary>
        AssaultRifle,
        SniperRifle,
        Smg,
        Minigun,
        Shotgun,
        Unique,
        Pistol
    }
}
