/*
 * Fetches the player's statistics from PlayFab with an empty GetUserStatisticsRequest. The result
 * is reported as a dictionary keyed by Enums.UserStat, or, on failure, as the error message.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

public class PlayFabUserStatisticsProxy : NetworkUserStatisticsProxy
{
    public PlayFabUserStatisticsProxy() {}

    private event Action<Dictionary<Enums.UserStat, int>> _fetchUserStatisticsSucceeded;
    public override event Action<Dictionary<Enums.UserStat, int>> FetchUserStatisticsSucceeded
    {
        add => _fetchUserStatisticsSucceeded += value;
        remove => _fetchUserStatisticsSucceeded -= value;
    }

    private event Action<string> _fetchUserStatisticsFailed;
    public override event Action<string> FetchUserStatisticsFailed
    {
        add => _fetchUserStatisticsFailed += value;
        remove => _fetchUserStatisticsFailed -= value;
    }
    
    public override void FetchUserStatistics()
    {
        var request = new GetUserStatisticsRequest();
        // Each call issues a new request, and every response reaches all current subscribers, so
        // overlapping fetches raise the event once per response.
        PlayFabClientAPI.GetUserStatistics(request, HandleFetchUserStatisticsSucceeded, RaiseFetchUserStatisticsFailed);
    }

    private void HandleFetchUserStatisticsSucceeded(GetUserStatisticsResult result)
    {
        // PlayFabUtils converts PlayFab's statistics into the UserStat-keyed form that subscribers
        // receive.
        var userStatisticsDictionary = PlayFabUtils.MakePlayfabUserStatsDictionaryFriendly(result.UserStatistics);

        // With no subscriber, the fetched statistics are dropped.
        if(_fetchUserStatisticsSucceeded != null) {
            _fetchUserStatisticsSucceeded(userStatisticsDictionary);
        }
    }

    private void RaiseFetchUserStatisticsFailed(PlayFabError error)
    {
        // Subscribers are told first, then the error is logged.
        if(_fetchUserStatisticsFailed != null) {
            _fetchUserStatisticsFailed(error.ErrorMessage);
        }

        PlayFabLogger.LogPlayFabError(error);
    }
}
