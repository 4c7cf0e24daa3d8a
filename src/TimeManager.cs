/*
 * Lazy singleton that anchors a clock to server time. Until the server answers, CurrentTime starts
 * a single cloud request and returns the device's UTC clock. When GetServerTime succeeds, the
 * Unix-epoch milliseconds are stored along with the Time.realtimeSinceStartup reading at that
 * moment. Later calls add the seconds elapsed since then. The day and week helpers all read
 * CurrentTime, and the cloud handlers are subscribed per request and removed on either answer.
 */
using JsonFx.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

public class TimeManager
{
    private static TimeManager _instance = null;
    public static TimeManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new TimeManager();
            }

            return _instance;
        }
    }

    private const string WEEKLY_SETTING_LABEL = "wkc";
    private DateTime _realtime;
    private bool _realtimeWasSet = false;
    private bool _fetchingTimeFromServer = false;
    /// <summary>
    /// Time.realtimeSinceStartup when _realtime was stored; CurrentTime measures elapsed time from
    /// this.
    /// </summary>
    private float _timeSinceStartupThatRealtimeWasSet = 0.0f;

    public void UpdateRealtimeFromServer()
    {
        _fetchingTimeFromServer = true;
        CloudCodeManager.RunCloudScriptSucceeded += RunCloudScriptSucceeded;
        CloudCodeManager.RunCloudScriptFailed += RunCloudScriptFailed;
        CloudCodeManager.GetServerTime();
    }

    /// <summary>
    /// Results for other cloud functions are ignored, and the handlers stay subscribed until
    /// GetServerTime answers.
    /// </summary>
    private void RunCloudScriptSucceeded(Enums.CloudCodeFunctionNames functionName, string results)
    {
        if (functionName == Enums.CloudCodeFunctionNames.GetServerTime)
        {
            _fetchingTimeFromServer = false;

            CloudCodeManager.RunCloudScriptSucceeded -= RunCloudScriptSucceeded;
            CloudCodeManager.RunCloudScriptFailed -= RunCloudScriptFailed;

            Dictionary<string, object> cloudCodeReturn = JsonReader.Deserialize<Dictionary<string, object>>(results);

            double currentTime = 0f;
            if (cloudCodeReturn.ContainsKey("currentTime"))
            {
                currentTime = double.Parse(cloudCodeReturn["currentTime"].ToString());
            }

            // For example, a currentTime of 86400000 gives one day after the epoch; a missing key
            // leaves 0, which is the epoch itself.
            _realtime = new DateTime(1970, 01, 01).AddMilliseconds(currentTime);
            _timeSinceStartupThatRealtimeWasSet = Time.realtimeSinceStartup;
            _realtimeWasSet = true;
        }
    }

    /// <summary>
    /// The failure event carries no function name, so any cloud failure ends the wait, and the next
    /// CurrentTime call requests again.
    /// </summary>
    private void RunCloudScriptFailed(string error)
    {
        _fetchingTimeFromServer = false;

        CloudCodeManager.RunCloudScriptSucceeded -= RunCloudScriptSucceeded;
        CloudCodeManager.RunCloudScriptFailed -= RunCloudScriptFailed;

        Debug.LogWarning("Failed to get server time: " + error);
    }

    public DateTime CurrentTime()
    {
        if(_realtimeWasSet)
        {
            // For example, stored at 10.0 s and read at 70.5 s, 60.5 seconds are added to the
            // server time.
            float timePassedSinceRealtimeWasSet = Time.realtimeSinceStartup - _timeSinceStartupThatRealtimeWasSet;
            return _realtime.AddSeconds(timePassedSinceRealtimeWasSet);
        }
        else
        {
            if(!_fetchingTimeFromServer)
            {
                UpdateRealtimeFromServer();
            }
            // Until server time arrives, the device's clock is returned in UTC.
            return System.DateTime.UtcNow;
        }
    }

    public double GetSecondsUntilNextDay()
    {
        DateTime currentTime = CurrentTime();
        // Measures to 23:59:59 of the current day, so at 23:00:00 the result is 3599.
        DateTime nextDay = new DateTime(currentTime.Year, currentTime.Month, currentTime.Day, 23, 59, 59);
        double secondsUntilNextDay = (nextDay - currentTime).TotalSeconds;
        return secondsUntilNextDay;
    }
    public int GetWeeklyId()
    {
        GetStartDate();
        // Integer division: days 1 to 6 give 0, days 7 to 13 give 1, and day 365 gives 52.
        int weekNum = Instance.CurrentTime().DayOfYear / 7;
        return weekNum;
    }

    /// <summary>
    /// Time until GetWeeklyId changes: the next day of the year that is a multiple of 7, or the
    /// first of January, where the id starts again at 0.
    /// </summary>
    public TimeSpan GetTimeUntilNextWeek()
    {
        DateTime currentTime = Instance.CurrentTime();
        // Day 10 gives 10 % 7 = 3, so 4 days are added to reach midnight of day 14, where the id
        // becomes 2. Day 7 gives 0, so a full 7 days are added.
        DateTime nextWeek = currentTime.Date.AddDays(7 - currentTime.DayOfYear % 7);
        if (nextWeek.Year != currentTime.Year)
        {
            nextWeek = new DateTime(nextWeek.Year, 1, 1);
        }
        TimeSpan timeUntilNextWeek = nextWeek - currentTime;
        return timeUntilNextWeek;
    }

    private static DateTime _startDate = DateTime.MinValue;

    public void GetStartDate()
    {
        if (_startDate == DateTime.MinValue)
        {
            _startDate = new DateTime();
        }
    }
}
