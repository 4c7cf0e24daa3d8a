/*
 * Static entry point to the event tracker singletons. Init connects BBLGameManager's match start
 * and match end events to the gameplay tracker.
 */
using UnityEngine;

public static class TrackingManager
{
    //Trackers with hold and categorize events
    public static EventTracking.GeneralEventTracker GeneralEventTracker
    {
        get { return EventTracking.GeneralEventTracker.Instance; }
    }
    public static EventTracking.TutorialEventTracker TutorialEventTracker
    {
        get { return EventTracking.TutorialEventTracker.Instance; }
    }
    public static EventTracking.PurchasingEventTracker PurchasingEventTracker
    {
        get { return EventTracking.PurchasingEventTracker.Instance; }
    }
    public static EventTracking.GamePlayEventTracker GamePlayEventTracker
    {
        get { return EventTracking.GamePlayEventTracker.Instance; }
    }
    public static EventTracking.UserEventTracker UserEventTracker
    {
        get { return EventTracking.UserEventTracker.Instance; }
    }

    /// <summary>
    /// BBLGameManager.Instance must exist. Each call adds another subscription, so calling Init
    /// twice tracks every match start and end twice.
    /// </summary>
    public static void Init()
    {
        BBLGameManager.Instance.OnMatchEnded += HandleOnMatchEnded;
        BBLGameManager.Instance.OnStartMatch += HandleOnStartMatch;
    }

    static void HandleOnStartMatch()
    {
        GamePlayEventTracker.TrackMatchStarted();
    }

    static void HandleOnMatchEnded(Enums.TeamNumbers winningTeam)
    {
        // The winning team enum is passed as its int value, which GamePlayEventTracker resolves
        // with GetTeam.
        GamePlayEventTracker.TrackMatchEnded((int)winningTeam);
    }
}
