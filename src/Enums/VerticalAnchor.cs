namespace Enums
{
    /// <summary>
    /// Decides how an object should align itself vertically within its parent.
    /// </summary>
    public enum VerticalAnchor
    {
        /// <summary>
        /// Vertical alignment within the parent.
        /// </summary>
        Top,
        Middle,
        Bottom
    }
}
