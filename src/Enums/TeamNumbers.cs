namespace Enums
{
    /// <summary>
    /// These available team numbers are used to represent the teams in server matches.
    /// These are not team colors directly like red and blue, but can be treated as the TeamColor in-game.
    /// </summary>
    public enum TeamNumbers
    {
        /// <summary>
        /// Team ids only, not colours; Spectator is 2.
        /// </summary>
        One,    //NOT red, just team id 1.
        Two,    //NOT blue, just team id 2.
        Spectator
    }
}
