namespace Enums
{
    /// <summary>
    /// Used in ModifyStatFunction to specify which value beneath the modifying entity's hierarchy to apply
    /// the modification value onto. The values should match up with the AugmentType enum
    /// </summary>
    public enum ModifiableTypes
    {
        /// <summary>
        /// Meant to match AugmentType, but the order differs and BurstCount has no augment
        /// counterpart.
        /// </summary>
        FireRate,
        Health,
        MoveSpeed,
        Damage,
        ReloadSpeed,
        BurstCount
    }
}
