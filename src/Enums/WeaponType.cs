namespace Enums
{
    /// <summary>
    /// Used to determine the type of weapon to equip.
    /// </summary>
    public enum WeaponType
    {
        /// <summary>
        /// None is 0 and means no weapon.
        /// </summary>
        None,
        Melee,
        MachineGun,
        Heavy,
        Rifle,
        Pistol,
        Sniper,
        Rocket,
        Shotgun
    }
}
