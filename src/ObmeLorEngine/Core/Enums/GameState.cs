namespace ObmeLorEngine.Core.Enums
{
    /// <summary>
    /// Where the game is between start-up, the menus and a match.
    /// </summary>
    public enum GameState
    {
        Connecting,
        Menu,
        MainMenu,
        MatchmakingStart,
        Loading,
        WaitingPlayer,
        Preparing,
        Start,
        StartGame,
        Spectate,
        Complete
    }
}
