namespace Enums
{
    /// <summary>
    /// List of the possible augment types. These enum values should match up to the values in
    /// ModifiableTypes
    /// </summary>
    public enum AugmentType
    {
        /// <summary>
        /// Meant to match ModifiableTypes, but the two lists differ in order and in what they
        /// contain, so converting one to the other by number does not give the same stat.
        /// </summary>
        Health,
        Damage,
        FireRate,
        AmmoAmount,
        CriticalStrike,
        MoveSpeed,
        KillCoinsPerMinute,
        InitialKillCoinAmount,
        DeathTimeReduction,
        HealthRegen,
        HealthRegenAfterKill,
        AbilityPotency,
        AbilityDuration,
        AbilityCooldown,
        ReloadSpeed,
    }
}
