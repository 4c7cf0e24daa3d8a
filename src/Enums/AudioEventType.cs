namespace Enums
{
    /// <summary>
    /// Used as keys for a dictionary of <see cref="AudioClip"/>s, this enum specifies
    /// which gameplay event should trigger a given <see cref="AudioClip"/>
    /// </summary>
    public enum AudioEventType
    {
        /// <summary>
        /// Dictionary keys for clips; the value for each name is its position, so inserting in the
        /// middle renumbers every later value.
        /// </summary>
        Damage,
        Death,
        Attack,
        Reload,
        Hit,
        Activate,
        ReloadFinished,
        Idle,
        Deactivate,
        ReloadLoop,
        Kill,
        Overclock,
        Consumable,
        Ability,
        Taunt,
        ReloadVoice,
        SelectWeapon,
        SelectAbility,
        Battle,
        Challenge,
        TeamSpeak1,
        TeamSpeak2,
        TeamSpeak3,
        TeamSpeak4
    }
}
