namespace Enums
{
    /// <summary>
    /// Altering the way in which projectiles inherit movement when the player jumps.
    /// </summary>
    public enum MovementTransferOnJump
    {
        /// <summary>
        /// None is 0, so by default projectiles inherit no movement from a jump.
        /// </summary>
        None,
        InitTransfer,
        PermaTransfer,
        PermaLocked
    }
}
