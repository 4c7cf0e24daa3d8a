/*
 * Four challenge kinds; Survival is zero and so is the default.
 */
namespace Enums
{
    public enum ChallengeType
    {
        Survival,
        Target,
        HighValue,
        CongaLine
    }
}
