namespace Enums
{
    /// <summary>
    /// Used to specify where a weapon should be mounted in the player's hierarchy
    /// </summary>
    public enum MountType
    {
        /// <summary>
        /// Where in the hierarchy a weapon gets attached.
        /// </summary>
        World,
        Player,
        AngleTransform,
        RightHand,
        LeftHand
    }
}
