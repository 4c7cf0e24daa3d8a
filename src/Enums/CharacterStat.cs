namespace Enums
{
    /// <summary>
    /// Defines character stat types.
    /// </summary>
    public enum CharacterStat
    {
#pragma warning disable 1591
        /// <summary>
        /// Lowercase names, matching the stat keys used for a character.
        /// </summary>
        xp,
        kills,
        deaths
#pragma warning restore 1591
    }
}
