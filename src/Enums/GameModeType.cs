namespace Enums
{
    /// <summary>
    /// Defines the different gametypes. The string names are serialized to the server and used to determine
    /// the correct castState and update programs to send to an <see cref="HostedGame"/>
    /// </summary>
    public enum GameModeType
    {
        /// <summary>
        /// The name strings are sent to the server, so renaming a value changes what the server
        /// receives; None is 0.
        /// </summary>
        None,
        DeathMatch,
        CaptureTheFlag,
        FreeForAll,
        Challenge,
        WeeklyChallenge,
        Training,
        Horde
    }
}
