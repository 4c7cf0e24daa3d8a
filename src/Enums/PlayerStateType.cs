namespace Enums
{
    /// <summary>
    /// List of possible states a player can be in describing the playing animation
    /// </summary>
    public enum PlayerStateType
    {
        /// <summary>
        /// None is 0, then player states, then AI-only states, then Taunt, Special and Overclock.
        /// </summary>
        None,

        // Default For Melee/Gun Builds
        Idle,
        RunningForward,
        SprintingForward,
        StrafingLeft,
        StrafingRight,
        RunningBackward,
        Dying,
        Reloading,
        Jumping,
        Meleeing,
        Firing,
        Spawning,
        WeaponSwitchNext,
        WeaponSwitchPrevious,
        Ability,

        //AI Specific
        BackAndForth,
        Patrolling,

        Taunt,
        Special,
        Overclock
    }
}
