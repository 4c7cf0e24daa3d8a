namespace Enums
{
    /// <summary>
    /// Lists the names of all the gameplay relevant values that are recorded on the config data table. This
    /// allows easier maintainability when these values change.
    /// </summary>
    public enum ConfigDataKeys
    {
#pragma warning disable 1591
        /// <summary>
        /// none is -1, so the first real key, defaultChampions, is 0. The names are lowercase and
        /// match keys in the server config table, so renaming one breaks its lookup; inserting
        /// shifts every later value's number.
        /// </summary>
        none = -1,
        defaultChampions,
        roomPointLimit,
        roomMatchLength,
        roomArenasList,
        timeToAgeRoom,
        minimumStartingPlayers,
        announcementMessage,
        feedbackURL,
        androidGameVersion,
        iosGameVersion,
        accountLevelCap,
        accountBaseXP,
        accountXPGrowthRate,
        maxArmor,
        minHealth,
        maxHealth,
        maxRegen,
        minSpeed,
        maxSpeed,
        maxClipSize,
        maxFireRate,
        minFireRate,
        maxReloadSpeed,
        minReloadSpeed,
        maxWeaponDamage,
        maxCooldown,
        matchEndAdFrequency,
        offerwallEnabled
#pragma warning restore 1591
    }


}
