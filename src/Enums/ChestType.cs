namespace Enums
{
    /// <summary>
    /// Used to determine what type of chest to display.
    /// </summary>
    public enum ChestType
    {
        /// <summary>
        /// Chest display type; Common is 0 and is the default.
        /// </summary>
        Common,
        Premium
    }
}
