using System;

namespace Enums
{
    /// <summary>
    /// Used in WeaponFire to determine which behavior to use
    /// </summary>
    public enum WeaponFireType
    {
        /// <summary>
        /// Selects the WeaponFire behaviour; Single is the default.
        /// </summary>
        Single,
        Burst,
        Automatic,
        Melee,
        HoldRelease,
        Beam,
        AllSpawnPoints
    }
}
