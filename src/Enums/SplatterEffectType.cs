namespace Enums
{
    /// <summary>
    /// Used in splatter effects behaviors to determine the way the prefab should be visualized.
    /// </summary>
    public enum SplatterEffectType
    {
        /// <summary>
        /// None is 0 and means no splatter.
        /// </summary>
        None,
        Blood,
        Barf,
        Heal
    }
}
