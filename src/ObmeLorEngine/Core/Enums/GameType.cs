namespace ObmeLorEngine.Core.Enums
{
    /// <summary>
    /// Whether a game is played over the network; None when no game runs.
    /// </summary>
    public enum GameType
    {
        None,
        Unknown,
        MultiPlayer
    }
}
