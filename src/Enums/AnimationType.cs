namespace Enums
{
    /// <summary>
    /// List of enum values to be used as keys for an <see cref="AnimationClipList"/>
    /// </summary>
    public enum AnimationType
    {
        /// <summary>
        /// None is last rather than 0, so a default-initialised value is Spawn, not None; appending
        /// new values before None shifts its number.
        /// </summary>
        Spawn,
        Idle,
        IdleAux,
        SprintForward,
        RunRight,
        RunLeft,
        RunBackwards,
        Attack,
        AttackActivation,
        Death,
        DeathAux,
        ReloadStart,
        ReloadOut,
        Jump,
        MeleeType1,
        MeleeType2,
        MeleeType3,
        RunForward,
        Drown,
        Taunt,
        Special,
        Overclock,
        ReloadLoop,
        Falling,
        Landing,
        SprintJump,
        SprintFall,
        SprintLand,
        Special2,
        Special3,
        Open,
        Close,
        MenuSpecial,
        None,
        Damage,
    }
}
