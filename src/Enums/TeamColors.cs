namespace Enums
{
    /// <summary>
    /// These are the 'real' teams corresponding to a user picking table or a 'Team Deathmatch' game.
    /// Colors of teams should match these enum values.
    /// 0 is blue, 1 is red
    /// </summary>
    public enum TeamColors
    {
        /// <summary>
        /// Blue is 0 and Red is 1, as the summary states.
        /// </summary>
        Blue,
        Red,
        Neutral,
        Solo,
        Green,
        Yellow
    }
}
