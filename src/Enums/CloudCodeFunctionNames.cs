namespace Enums
{
    /// <summary>
    /// The name of the cloud code function on the server
    /// </summary>
    public enum CloudCodeFunctionNames
    {
        /// <summary>
        /// Names of server cloud code functions; the text of each name is what gets called, so
        /// renaming one breaks the call.
        /// </summary>
        SetupNewUser,
        InitializeCharacter,
        GetAllUsersCharacters,
        MatchCompleted,
        UpdateForNewVersion,
        PlayerLeveledUp,
        FetchUserStatistics,
        RollNewArmorStats,
        UnlockChest,
        GetServerTime,
        CheckForFreeChest,
        RerollArmorStats,
        GetStoreName,
        GrantNativeXReward
    }
}
