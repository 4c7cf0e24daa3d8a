/*
 * Numbers every tutorial step explicitly: the first group runs 1 to 34 and the match group 200 to
 * 215, so a value's range shows which group it belongs to.
 */
namespace Enums
{
    /// <summary>
    /// Used in tutorial navigation
    /// IMPORTANT Keep MatchTutorial start at 200 and increment by 1
    /// </summary>
    public enum TutorialState
    {
#pragma warning disable 1591
        /// <summary>
        /// None is 0, so a default or unset value means no step.
        /// </summary>
        None = 0,
        WaitForMatchEnd = 1,
        WaitForMainMenu = 2,
        PressShopButton = 3,
        PressKeyButton = 4,
        PressUnlockChestButton = 5,
        WaitForPopupClose = 6,
        PressBuyKeyButton = 7,
        AwardCurrency = 8,
        WaitForWalletToClose = 9,
        ShowBoosts = 10,
        ShowKeys = 11,
        WalletMenu = 12,
        Ending = 13,
        Congrats = 14,
        WaitForFight = 15,
        FightPressed = 16,
        ShowFreeBattle = 17,
        ShowCreateGames = 18,
        CreateGame = 19,
        FreeBattle = 20,
        RankPlay = 21,
        RankPlay2 = 22,
        Seasons = 23,
        WaitForMatchBegin = 24,
        WaitForPlayersToJoinMatch = 25,
        WaitForMessageToClose = 26,
        WaitForShopMenu = 27,
        WaitForPrimaryWeaponMenu = 28,
        WaitForWackyWeaponMenu = 29,
        WaitForDaisyCutterMenu = 30,
        WaitForEquipDaisyCutter = 31,
        WaitToCloseWalletMenu = 32,
        PressUnlockCommonChestButton = 33,
        /// <summary>
        /// Last value of the first group; the match group starts at 200, so this group can grow up
        /// to 199 without clashing.
        /// </summary>
        CloseChestUnlockMenu = 34,

        //Match tutorial starts here!
        WaitForIntro = 200,
        GameIntro = 201,
        Movement = 202,
        SwipeToLook = 203,
        Jump = 204,
        Shooting = 205,
        Reload = 206,
        SwitchWeapons = 207,
        UseAbility = 208,
        Melee = 209,
        KillTokenBank = 210,
        Health = 211,
        GearSelect = 212,
        Respawn = 213,
        UseConsumable = 214,
        /// <summary>
        /// HudEnding at 215 closes the match group, sixteen values counting from 200.
        /// </summary>
        HudEnding = 215
#pragma warning restore 1591
    }
}
