namespace Enums
{
    /// <summary>
    /// Used in match announcer to determine which events should be played. Values match up to <see cref="MatchAnnouncerEvents"/>
    /// </summary>
    public enum AnnouncerEvents
    {
#pragma warning disable 1591
        /// <summary>
        /// Values are grouped by thousands: 0-5 kill streaks, 1000s flag events, 2000s match
        /// events, 3000s kills remaining, 4000s time and result, 5000s start and team, 6000s team
        /// colours, 7000s spoken numbers.
        /// </summary>
        Denied = 0,
        KillStreak3 = 1,
        KillStreak4 = 2,
        KillStreak5 = 3,
        KillStreak8 = 4,
        KillStreak10 = 5,
        FlagPickedUp = 1000,
        FlagCaptured = 1001,
        FlagReturned = 1002,
        TakeTheLead = 2000,
        Overclock = 2001,
        EventSpawn = 2002,
        KillsRemaining = 3000,
        OneKillRemains = 3001,
        OneMinuteRemains = 4000,
        ThirtySecondsRemains = 4001,
        Victory = 4002,
        Loss = 4003,
        Tied = 4004,
        //5 500X matches up with Constants.AudioKeys.matchBegin
        MatchStart = 5000,
        TeamID = 5001,
        RedTeam = 6000,
        BlueTeam = 6001,

        //7 700X offsets the names of the numbers in the scene. This will be used for kills required to win under a minute remaining.
        One = 7000,
        /// <summary>
        /// Sequential from One = 7000, so number n maps to 7000 + n - 1; for example Five is 7004.
        /// </summary>
        Two = 7001,
        Three = 7002,
        Four = 7003,
        Five = 7004,
        Six = 7005,
        Seven = 7006,
        Eight = 7007,
        Nine = 7008,
        Ten = 7009,
        Eleven = 7010,
        Twelve = 7011,
        Thirteen = 7012,
        Fourteen = 7013,
        Fifteen = 7014,
        Sixteen = 7015,
        Seventeen = 7016,
        Eighteen = 7017,
        Nineteen = 7018,
        Twenty = 7019,
#pragma warning restore 1591
    }
}
