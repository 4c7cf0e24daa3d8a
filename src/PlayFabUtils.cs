using System;
using System.Collections.Generic;
using ObmeLor.Common;

/// <summary>
/// Conversions of PlayFab results into the game's own types.
/// </summary>
public static class PlayFabUtils
{
    /// <summary>
    /// The statistics keyed by the game's UserStat; statistics the game does not know are left
    /// out.
    /// </summary>
    public static Dictionary<Enums.UserStat, int> MakePlayfabUserStatsDictionaryFriendly(Dictionary<string, int> userStatistics)
    {
        Dictionary<Enums.UserStat, int> friendlyStatistics = new Dictionary<Enums.UserStat, int>();
        foreach (KeyValuePair<string, int> statistic in userStatistics)
        {
            Enums.UserStat userStat;
            if (Enum.TryParse(statistic.Key, out userStat))
            {
                friendlyStatistics[userStat] = statistic.Value;
            }
        }
        return friendlyStatistics;
    }

    /// <summary>
    /// The same for statistics read from JSON, whose values are numbers of any kind; a value that
    /// is not a whole number is left out.
    /// </summary>
    public static Dictionary<Enums.UserStat, int> MakePlayfabUserStatsDictionaryFriendly(Dictionary<string, object> userStatistics)
    {
        Dictionary<string, int> statistics = new Dictionary<string, int>();
        foreach (KeyValuePair<string, object> statistic in userStatistics)
        {
            int? value = Parsers.ParseInt(statistic.Value);
            if (value.HasValue)
            {
                statistics[statistic.Key] = value.Value;
            }
        }
        return MakePlayfabUserStatsDictionaryFriendly(statistics);
    }
}
