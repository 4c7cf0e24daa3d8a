namespace Enums
{
    /// <summary>
    /// The list of available champions for gameplay, in the end screen ill use None to point to the
    /// final percentages
    /// </summary>
    public enum ChampionType
    {
#pragma warning disable
        /// <summary>
        /// None is -1 so it stays apart from real champions; Everyone is 0 and champions run 1 to
        /// 6.
        /// </summary>
        None = -1,
        Everyone = 0,
        oliver = 1,
        wil = 2,
        riggs = 3,
        astoria = 4,
        tillman = 5,
        graham = 6
#pragma warning restore
    }
}
