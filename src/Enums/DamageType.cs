namespace Enums
{
    /// <summary>
    /// Used in location sfx status effect to determine which damage type sound should play
    /// </summary>
    public enum DamageType
    {
        /// <summary>
        /// Source of the damage; it selects the damage sound to play.
        /// </summary>
        ByWeapon,
        ByAbility,
        BySuicide,
        ByMeleeWeapon
    }
}
