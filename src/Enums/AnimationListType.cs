namespace Enums
{
    /// <summary>
    /// Used to describe where in an <see cref="AnimationClipList"/> an animation clip should
    /// be stored.
    /// </summary>
    public enum AnimationListType
    {
        /// <summary>
        /// Picks the sub-list of an animation clip list that a clip goes into.
        /// </summary>
        FullBody,
        UpperBody,
        LowerBody
    }
}
