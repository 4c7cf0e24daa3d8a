namespace Enums
{
    /// <summary>
    /// Enumerating the status effects and their associated return on client side.
    /// </summary>
    public enum StatusEffectTypes
    {
        /// <summary>
        /// None is 0 and means no status effect.
        /// </summary>
        None,
        Explosive,
        SpeedModifier,
        ExplosiveHarpoon
    }
}
