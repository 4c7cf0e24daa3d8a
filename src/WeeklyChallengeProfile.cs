
public class WeeklyChallengeProfile
{
    #region Constants

    private const string WEEK_LABEL = "week";
    private const string CHALLENGE_PROPERTY_LABEL = "challenge";
    private const string LEVEL_PROPERTY_LABEL = "level";

    private const string HEADER_LABEL = "header";
    private const string NAME_LABEL = "name";

    /// <summary>
    /// Note that MAX_NUMBER_OF_LEADERBOARDS here is the max number of leaderboards we want to have to create.
    /// It is used to create the id of the leaderboard, via the remainder of this number.
    /// </summary>
    private const int MAX_NUMBER_OF_LEADERBOARDS = 10;

    private const char LOADOUT_SPLIT = ',';

    private const char OBJECT_DELIMITER = '|';
    private const char PAIR_DELIMITER = '=';

    #endregion

    /// <summary>
    /// The custom data is not read, so Week, Header, Name and ChallengeProfile keep their default
    /// values.
    /// </summary>
    public WeeklyChallengeProfile(string challengeCustomData)
    {
    }

    #region Properties

    public int Week { get; private set; }
    public string Header { get; set; }
    public string Name { get; set; }
    public ChallengeProfile ChallengeProfile { get; private set; }

    #endregion

    /// <summary>
    /// Returns the text for the weekly challenge leaderboard.
    /// </summary>
    /// <param name="weeklyId">Optionally provide the desired weekly id to get the leaderboard title.</param>
    /// <returns>The text for the weekly challenge leaderboard title.</returns>
    public static string WeeklyChallengeLeaderboardTitle(int weeklyId = -1)
    {
        // A negative weekly id, the default, means the current week from TimeManager.
        if(weeklyId < 0)
        {
            weeklyId = TimeManager.Instance.GetWeeklyId();
        }

        // Leaderboard numbers cycle from 1 to 10, so weeks ten apart share a board. For example,
        // week 23 gives 23 % 10 + 1 = 4. A negative id passed in after this check cannot occur,
        // because it is replaced above.
        int lbId = weeklyId % MAX_NUMBER_OF_LEADERBOARDS + 1;
        var id = lbId.ToString();

        return id;
    }
}
