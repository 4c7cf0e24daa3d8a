namespace Enums
{
    /// <summary>
    /// Used in onboding and tutorial navigation prerequisites to decipher if all, or any, conditions need be true
    /// </summary>
    public enum CompareType
    {
        /// <summary>
        /// AllTrue is the default, so a prerequisite needs every condition unless it is set to
        /// AnyTrue.
        /// </summary>
        AllTrue,
        AnyTrue
    }
}
