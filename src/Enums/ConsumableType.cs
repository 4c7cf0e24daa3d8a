using System;

namespace Enums
{
    /// <summary>
    /// Enum used to index ConsumableIcons and ConsumableGameObjects arrays.
    /// </summary>
    public enum ConsumableType
    {
        /// <summary>
        /// Used as an index into arrays, so order must match the ConsumableIcons and
        /// ConsumableGameObjects arrays; insert only at the end.
        /// </summary>
        Heal,
        Shield,
        DamageBoost,
        ExplosiveBarrier,
        FireRateBoost,
        AmmoCapacityBoost,
        TeamHeal,
        SandbagDrop,
        Nuke,
        SpeedBoost,
        Overclock,
        Satellite,
        FakeCoin
    }
}
