namespace LanvaVia
{
    /// <summary>
    /// A SplitForce A/B test the game runs: started and ended around a session, asked for the
    /// values of the variation the player got, and told to report its goals.
    /// </summary>
    public interface ISplitForceTest
    {
        void StartVariation();

        bool HasStart();

        object GetTestValues();

        void TrackAllGoals();

        void EndVariation();
    }
}
