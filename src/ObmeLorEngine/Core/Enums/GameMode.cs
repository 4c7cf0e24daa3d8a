namespace ObmeLorEngine.Core.Enums
{
    /// <summary>
    /// The broad kind of play a match offers: players against players, against the game, or
    /// training.
    /// </summary>
    public enum GameMode
    {
        Versus,
        Adventure,
        Standard
    }
}
