namespace Enums
{
    /// <summary>
    /// Used in the <see cref="ClanPanel"/> to determine which panel to display
    /// </summary>
    public enum ClanPanelState
    {
        /// <summary>
        /// None comes last, so a default value is InClan, not None.
        /// </summary>
        InClan,
        NotInClan,
        None
    }
}
