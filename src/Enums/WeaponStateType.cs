namespace Enums
{
    /// <summary>
    /// The player's weapon uses these states to determine its behavior.
    /// </summary>
    public enum WeaponStateType
    {
        /// <summary>
        /// None is 0, before any state is set.
        /// </summary>
        None,
        Reloading,
        Ready,
        Firing,
        SwitchNext,
        SwitchPrevious,
        Activating,
        Waiting,
        Aiming
    }
}
