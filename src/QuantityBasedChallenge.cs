/*
 * Tracks remaining and total objectives; the challenge is complete at zero or below, and progress
 * reads done/total, so 3 left of 10 shows 7/10, with negative remainders clamped to zero.
 */
using System.Linq;

public class QuantityBasedChallenge : ChallengeBase
{
    #region Properties

    protected int _objectivesLeft;
    protected int _totalObjectives;

    #endregion
    #region Public Functions

    public override bool IsComplete()
    {
        return (_objectivesLeft <= 0);
    }

    public override string GetProgress()
    {
        int currentProgress = _totalObjectives - UnityEngine.Mathf.Max(0, _objectivesLeft);
        return currentProgress.ToString() + "/" + _totalObjectives.ToString() + " " + _progressDescriptionSuffix + (IsComplete() ? "\nComplete!" : string.Empty);
    }

    #endregion
}
