namespace Enums
{
    /// <summary>
    /// Defines the abilities the player has
    /// </summary>
    public enum AbilitySlot
    {
        /// <summary>
        /// Numbering starts at 1, so Slot1..Slot3 are 1..3 and Jump is 4; zero is not a named slot.
        /// </summary>
        Slot1 = 1,
        Slot2,
        Slot3,
        Jump
    }
}
