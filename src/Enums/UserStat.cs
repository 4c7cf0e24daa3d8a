namespace Enums
{
    /// <summary>
    /// Defines all user stat config table values available on the server database .
    /// </summary>
    public enum UserStat
    {
        /// <summary>
        /// Lowercase names match the server's stat table keys, so renaming breaks the lookup.
        /// </summary>
        xp,
        totalKills,
        totalDeaths,
        gamesWon,
        gamesLost,
        highestKillStreak,
        minutesPlayed
    }
}
