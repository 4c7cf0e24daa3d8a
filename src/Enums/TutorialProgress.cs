namespace Enums
{
    /// <summary>
    /// Used to determine a player's progress in all the onboarding/tutorial stuff. This value will
    /// be persisted on the server.
    /// </summary>
    public enum TutorialProgress
    {
        /// <summary>
        /// Saved on the server, so the numbers must not change; the gap from 1 to 100 separates the
        /// play tutorial from the later steps.
        /// </summary>
        None = 0,
        PlayTutorialFinished = 1,
        MatchTutorialFinised = 100,
        AwardedCurrency = 101,
        PurchaseTutorialFinished = 102
    }
}
