namespace Enums
{
    /// <summary>
    /// Used in onboading and tutorial nagivation prerequisites
    /// </summary>
    public enum RetentionDay
    {
        /// <summary>
        /// None is 0, and DayOne to DayFive are 1 to 5.
        /// </summary>
        None,
        DayOne,
        DayTwo,
        DayThree,
        DayFour,
        DayFive
    }
}
