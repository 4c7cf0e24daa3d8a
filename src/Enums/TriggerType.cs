namespace Enums
{
    /// <summary>
    /// Used in a <see cref="CollisionTrigger"/> to determine the collision conditions that should trigger.
    /// </summary>
    public enum TriggerType
    {
        /// <summary>
        /// Both fires on a hit or on a pierce.
        /// </summary>
        Hit,
        Pierce,
        Both
    }
}
