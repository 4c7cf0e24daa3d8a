namespace Enums
{
    /// <summary>
    /// Used in <see cref="CollisionTrigger"/> to determine the fashion in which a trigger should collide with
    /// a target entity.
    /// </summary>
    public enum ColliderTypes
    {
        /// <summary>
        /// Shape of trigger volume a CollisionTrigger uses.
        /// </summary>
        Box,
        Sphere,
        Capsule
    }
}
