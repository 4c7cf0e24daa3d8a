/// <summary>
/// Sets up the player's achievements when the network services start.
/// </summary>
public class UserAchievementManager
{
    private static UserAchievementManager _instance;

    public static UserAchievementManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new UserAchievementManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// The game's server keeps no completed achievements (AchievementManager's server calls are
    /// empty), so there is nothing to fetch; AchievementManager creates itself when a match first
    /// counts toward an achievement.
    /// </summary>
    public void Init()
    {
    }
}
