namespace Enums
{
    /// <summary>
    /// Represents the orthogonal directions for UI navigation.
    /// </summary>
    public enum Orthagonal
    {
        /// <summary>
        /// None is 0 and means no navigation direction.
        /// </summary>
        None,
        Up,
        Right,
        Down,
        Left,
    }
}
