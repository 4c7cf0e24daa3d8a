namespace Enums
{
    /// <summary>
    /// defines which local players we support in the game
    /// postfixes for in case multi mode is returns, based on order of player rejoining
    /// </summary>
    public enum LocalPlayerType
    {
        /// <summary>
        /// Local player slots, ordered by the order in which players join.
        /// </summary>
        PlayerOne,
        PlayerTwo,
        PlayerThree,
        PlayerFour
    }
}
