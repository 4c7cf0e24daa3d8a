namespace Enums
{
    /// <summary>
    /// Specified which group the armor belongs to. These values match up with the LocalPlayer stats
    /// groups for easy access.
    /// </summary>
    public enum ArmorSlots
    {
        /// <summary>
        /// Order must line up with the LocalPlayer stats groups, so reordering breaks that lookup.
        /// </summary>
        Head,
        Body,
        Arms,
        Legs
    }
}
