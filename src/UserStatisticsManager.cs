/*
 * Caches the signed-in player's statistics as counts per UserStat. Init wires a statistics proxy,
 * the login event and cloud script results. A login, a completed match or an unlocked chest
 * requests fresh statistics, and each reply replaces the whole cache before it is handed to
 * listeners. Readers get either a copy of the cache or single values that default to 0.
 */
using Enums;
using System;
using System.Collections.Generic;
using ObmeLor.Common;
using UnityEngine;

public static class UserStatisticsManager
{
    private static Dictionary<UserStat, int> _userStatistics;
    /// <summary>
    /// Created by the field initializer when the class is first used, so it exists before Init
    /// runs.
    /// </summary>
    private static NetworkUserStatisticsProxy _userStatisticsProxy = new PlayFabUserStatisticsProxy();

    private static event Action<Dictionary<UserStat, int>> _fetchUserStatisticsSucceeded;
    public static event Action<Dictionary<UserStat, int>> FetchUsersStatisticsSucceeded
    {
        add
        {
            _fetchUserStatisticsSucceeded += value;
        }
        remove
        {
            _fetchUserStatisticsSucceeded -= value;
        }
    }

    private static event Action<string> _fetchUsersStatisticsFailed;
    public static event Action<string> FetchUsersStatisticsFailed
    {
        add
        {
            _fetchUsersStatisticsFailed += value;
        }
        remove
        {
            _fetchUsersStatisticsFailed -= value;
        }
    }

    public static Dictionary<UserStat, int> UserStatistics
    {
        get
        {
            // Returns a copy, so callers cannot change the cache. Before Init the cache is null,
            // and the Dictionary constructor then throws ArgumentNullException.
            return new Dictionary<UserStat, int>(_userStatistics);
        }
    }

    /// <summary>
    /// Initialier.
    /// </summary>
    public static void Init()
    {
        _userStatistics = new Dictionary<UserStat, int>();

        // Handlers are removed before being added, so repeated Init calls attach each one only
        // once; Init also empties the cache.
        LoginManager.UserLoginSucceeded -= FetchUserStatistics;
        _userStatisticsProxy.FetchUserStatisticsSucceeded -= HandleFetchUserStatisticsSucceeded;
        _userStatisticsProxy.FetchUserStatisticsFailed -= RaiseFetchUserStatisticsFailed;
        CloudCodeManager.RunCloudScriptSucceeded -= HandleRunCloudScriptSucceeded;

        LoginManager.UserLoginSucceeded += FetchUserStatistics;
        _userStatisticsProxy.FetchUserStatisticsSucceeded += HandleFetchUserStatisticsSucceeded;
        _userStatisticsProxy.FetchUserStatisticsFailed += RaiseFetchUserStatisticsFailed;
        CloudCodeManager.RunCloudScriptSucceeded += HandleRunCloudScriptSucceeded;
    }

    /// <summary>
    /// Processes request to fetch user statistics.
    /// </summary>
    /// <param name="notUsed">optional, not used</param>
    public static void FetchUserStatistics(object notUsed = null)
    {
        // The object parameter lets this method subscribe directly to the login event; the user id
        // that event passes is ignored.
        _userStatisticsProxy.FetchUserStatistics();
    }

    /// <summary>
    /// Called when fetching user statistics succeeded.
    /// </summary>
    /// <param name="userStats">current user info</param>
    private static void HandleFetchUserStatisticsSucceeded(Dictionary<UserStat, int> userStats)
    {
        // The proxy's dictionary becomes the cache itself, and the same instance is passed to
        // listeners, so any change a listener makes shows up in later reads.
        _userStatistics = userStats;

        if (_fetchUserStatisticsSucceeded != null)
        {
            _fetchUserStatisticsSucceeded(_userStatistics);
        }
    }

    /// <summary>
    /// Called when fetching user statistics failed.
    /// </summary>
    /// <param name="error">failure reason</param>
    private static void RaiseFetchUserStatisticsFailed(string error)
    {
        if (_fetchUsersStatisticsFailed != null)
        {
            _fetchUsersStatisticsFailed(error);
        }
    }

    private static void HandleRunCloudScriptSucceeded(CloudCodeFunctionNames functionName, string result)
    {
        // Only these two script results trigger a re-fetch; any other function name is ignored.
        if (functionName == CloudCodeFunctionNames.MatchCompleted
            || functionName == CloudCodeFunctionNames.UnlockChest)
        {
            FetchUserStatistics();
        }
    }

    public static int GetUserStat(UserStat stat)
    {
        if (_userStatistics != null)
        {
            if (_userStatistics.ContainsKey(stat))
            {
                return _userStatistics[stat];
            }
            else
            {
                Debug.LogWarning("Failed to get user stat. Does not contain key " + stat);
            }
        }
        else
        {
            Debug.LogWarning("Failed to get user stat " + stat + " user stats is null");
        }
        // Zero is returned, after a warning, both for a missing stat and when the cache is null,
        // so callers cannot tell those cases from a real value of 0.
        return 0;
    }
}
