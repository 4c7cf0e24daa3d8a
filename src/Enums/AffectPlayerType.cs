namespace Enums
{
    /// <summary>
    /// Used in <see cref="CollisionTrigger"/> to set triggers that only affect enemies, friendly players, or both.
    /// </summary>
    public enum AffectPlayerType
    {
        /// <summary>
        /// Signed values, so Positive and Negative are opposites (1 and -1) with Neutral as zero.
        /// </summary>
        Neutral = 0,
        Positive = 1,
        Negative = -1
    }
}
