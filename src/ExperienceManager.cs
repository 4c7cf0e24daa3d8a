using System.Collections.Generic;
using Enums;
using UnityEngine;

/// <summary>
/// The player's account level and experience. The curve comes from the config data: level 1
/// starts at 0 experience, level 2 at accountBaseXP, and each later level takes accountXPGrowthRate
/// times the experience of the one before, up to accountLevelCap. With a base of 100 and a rate
/// of 1.5, level 2 spans 100 to 250, level 3 250 to 475.
/// The experience is the xp user statistic; each fetch of the statistics keeps the value before
/// it as PreviousPlayerExperience, so a match's gain is PlayerExperience - PreviousPlayerExperience.
/// </summary>
public static class ExperienceManager
{
    private static float _baseExperience;
    private static float _growthRate;
    private static bool _hasExperience;

    public static int LevelCap { get; private set; }

    public static int PlayerExperience { get; private set; }

    public static int PreviousPlayerExperience { get; private set; }

    public static int PlayerCurrentLevel
    {
        get { return LevelForExperience(PlayerExperience); }
    }

    public static void Init()
    {
        ConfigDataManager.FetchConfigDataSucceeded -= HandleFetchConfigDataSucceeded;
        UserStatisticsManager.FetchUsersStatisticsSucceeded -= HandleFetchUsersStatisticsSucceeded;

        ConfigDataManager.FetchConfigDataSucceeded += HandleFetchConfigDataSucceeded;
        UserStatisticsManager.FetchUsersStatisticsSucceeded += HandleFetchUsersStatisticsSucceeded;
    }

    /// <summary>
    /// Total experience needed to reach the level; 0 for level 1 and below.
    /// </summary>
    public static int ExperienceForLevel(int level)
    {
        float total = 0f;
        float levelExperience = _baseExperience;
        for (int i = 2; i <= level; i++)
        {
            total += levelExperience;
            levelExperience *= _growthRate;
        }
        return Mathf.RoundToInt(total);
    }

    /// <summary>
    /// The level reached with the experience, from 1 to the level cap.
    /// </summary>
    public static int LevelForExperience(int experience)
    {
        int level = 1;
        while (level < LevelCap && ExperienceForLevel(level + 1) <= experience)
        {
            level++;
        }
        return level;
    }

    public static int StartingExperienceForLevelOfExperience(int experience)
    {
        return ExperienceForLevel(LevelForExperience(experience));
    }

    public static int EndExperienceForLevelOfExperience(int experience)
    {
        return ExperienceForLevel(LevelForExperience(experience) + 1);
    }

    private static void HandleFetchConfigDataSucceeded()
    {
        LevelCap = (int)ConfigDataManager.GetConfigDataValue(ConfigDataKeys.accountLevelCap);
        _baseExperience = ConfigDataManager.GetConfigDataValue(ConfigDataKeys.accountBaseXP);
        _growthRate = ConfigDataManager.GetConfigDataValue(ConfigDataKeys.accountXPGrowthRate);
    }

    private static void HandleFetchUsersStatisticsSucceeded(Dictionary<UserStat, int> userStats)
    {
        int experience;
        if (!userStats.TryGetValue(UserStat.xp, out experience))
        {
            return;
        }

        // The first fetch has no earlier value, so nothing counts as gained.
        PreviousPlayerExperience = _hasExperience ? PlayerExperience : experience;
        PlayerExperience = experience;
        _hasExperience = true;
    }
}
