namespace Enums
{
    /// <summary>
    /// Lists the patrol states available for computer representatives of a player.
    /// </summary>
    public enum PathType
    {
        /// <summary>
        /// Whether an AI paths toward a target or toward an enemy.
        /// </summary>
        Target,
        Enemy
    }
}
