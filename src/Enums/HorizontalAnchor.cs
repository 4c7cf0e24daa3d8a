namespace Enums
{
    /// <summary>
    /// Decides how an object should align itself horizontably with it's parent.
    /// </summary>
    public enum HorizontalAnchor
    {
        /// <summary>
        /// Horizontal alignment relative to the parent.
        /// </summary>
        Left,
        Middle,
        Right
    }
}
