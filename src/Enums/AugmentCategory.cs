namespace Enums
{
    /// <summary>
    /// Affects how an augment is displayed and which augments apply to which root stats classes
    /// </summary>
    public enum AugmentCategory
    {
        /// <summary>
        /// Only three categories; an augment's category limits which root stats class it applies
        /// to.
        /// </summary>
        General,
        Character,
        Weapon
    }
}
