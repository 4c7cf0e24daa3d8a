namespace Enums
{
    /// <summary>
    /// Represents the player's three weapon slots.
    /// </summary>
    public enum WeaponSlots
    {
        /// <summary>
        /// Three slots; Primary is 0.
        /// </summary>
        Primary,
        Secondary,
        Special
    }
}
