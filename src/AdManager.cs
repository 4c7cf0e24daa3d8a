using UnityEngine;
using NativeX.UnityPlugin;

/// <summary>
/// Static wrapper around the NativeX plugin. It tracks the launch ad, the match-end ad frequency
/// and reward collection.
/// </summary>
public static class AdManager
{
    //native x ids
    private const int NATIVEX_ANDROID_ID = 0;
    private const int NATIVEX_IOS_ID = 0;
    
    //ad placements
    private const string OFFERWALL_APPS_PLACEMENT = "offerwallapps";
    private const string OFFERWALL_VIDEOS_PLACEMENT = "offerwallvideos";
    private const string GAMELAUNCH_PLACEMENT = "gamelaunch";
    private const string MATCHEND_PLACEMENT = "level-completed";

    private static int _matchCount;

    private static bool _triedToShowGameLaunchAd = false;

    /// <summary>
    /// Initializes this manager with the native x ids and sets callbacks
    /// </summary>
    public static void Init()
    {
        // Resetting here means a fresh Init shows the game-launch ad again on the next menu load.
        _triedToShowGameLaunchAd = false;
        _matchCount = 0;
        NativeXAndroid androidAppID = new NativeXAndroid(NATIVEX_ANDROID_ID, null);
        NativeXiOS iosAppID = new NativeXiOS(NATIVEX_IOS_ID, null);

        NativeXPlugin.Initialize(androidAppID, iosAppID);
        RegisterEvents();
    }

    private static void RegisterEvents()
    {
        // Removes the handlers before adding them, so a repeated Init does not subscribe twice.
        // Removing a handler that is not subscribed does nothing.
        NativeXPlugin.SDKInitialized   -= SDKInitialized;
        NativeXPlugin.AdConverted      -= CheckForRewards;
        NativeXPlugin.AdDismissed      -= AdDismissed;
        BBLGameManager.Instance.OnResumed -= CheckForRewards;
        ConfigDataManager.FetchConfigDataSucceeded -= FetchConfigDataSucceeded;
        
        NativeXPlugin.SDKInitialized   += SDKInitialized;
        NativeXPlugin.AdConverted      += CheckForRewards;
        NativeXPlugin.AdDismissed      += AdDismissed;
        BBLGameManager.Instance.OnResumed += CheckForRewards;
        ConfigDataManager.FetchConfigDataSucceeded += FetchConfigDataSucceeded;
    }

    /// <summary>
    /// Called when the native x sdk has been initialized
    /// </summary>
    private static void SDKInitialized()
    {
        // Pre-fetches every placement used here so that each one is ready when ShowAd is called.
        string[] autoFetch = { OFFERWALL_APPS_PLACEMENT, OFFERWALL_VIDEOS_PLACEMENT, GAMELAUNCH_PLACEMENT, MATCHEND_PLACEMENT };
        NativeXPlugin.FetchAdsAutomatically(autoFetch);

        // Collects any rewards still pending from before initialization.
        CheckForRewards();
    }

    /// <summary>
    /// Called when an ad is dismissed - checks for rewards if an ad converts
    /// </summary>
    /// <param name="placement">Placement the ad was called from</param>
    /// <param name="converted">Did the player convert the ad?  aka did they get rewarded. True/False</param>
    private static void AdDismissed(string placement, bool converted)
    {
        if (converted == true)
        {
            CheckForRewards();
        }
    }

    private static void FetchConfigDataSucceeded()
    {
        // One-shot handler: it removes itself on its first call.
        ConfigDataManager.FetchConfigDataSucceeded -= FetchConfigDataSucceeded;
    }

    /// <summary>
    /// Shows an app ad to the player
    /// </summary>
    public static void ShowAppOffer()
    {
        NativeXPlugin.ShowAd(OFFERWALL_APPS_PLACEMENT, true, ShowAdCallback);
    }

    /// <summary>
    /// Shows a video ad to the player
    /// </summary>
    public static void ShowVideoOffer()
    {
        NativeXPlugin.ShowAd(OFFERWALL_VIDEOS_PLACEMENT, true, ShowAdCallback);
    }

    /// <summary>
    /// Tries to show ads when the main menu is loaded
    /// </summary>
    public static void TryShowMenuAd()
    {
        // The first call after Init shows the launch ad. Later calls count matches, so with a
        // frequency of 3 the 4th, 7th and so on show the match-end ad.
        if (!_triedToShowGameLaunchAd)
        {
            _triedToShowGameLaunchAd = true;
            NativeXPlugin.ShowAd(GAMELAUNCH_PLACEMENT, true);
        }
        else
        {
            // int.Parse throws FormatException if the config value is missing or not an integer.
            int matchEndAdFrequency = int.Parse(ConfigDataManager.GetConfigData(Enums.ConfigDataKeys.matchEndAdFrequency));
            _matchCount++;
            if (_matchCount >= matchEndAdFrequency)
            {
                _matchCount = 0;
                NativeXPlugin.ShowAd(MATCHEND_PLACEMENT, true);
            }
        }

        CheckForRewards();
    }

    /// <summary>
    /// Checks to see if conditions are good to show an ad.
    /// </summary>
    public static bool ShouldShowAd()
    {
        // Predicts whether the next counted call would reach the frequency, without changing
        // _matchCount. A frequency of 1 or less is always true.
        int matchEndAdFrequency = int.Parse(ConfigDataManager.GetConfigData(Enums.ConfigDataKeys.matchEndAdFrequency));
        return _matchCount + 1 >= matchEndAdFrequency;
    }

    #region Native X Callbacks

    /// <summary>
    /// Callback for how NativeX handled the ad display
    /// </summary>
    /// <param name="placementName">PlacementName associated with the call</param>
    /// <param name="adState">Represents the different states an ad call can return</param>
    private static void ShowAdCallback(string placementName, NativeXAdInfo.AdInfoState adState)
    {
        Debug.Log(string.Format("NativeX: Show Callback Delegate, placement:'{0}', state:'{1}'", placementName, adState.ToString()));

        // These states all mean nothing was shown; they are only logged.
        if (adState == NativeXAdInfo.AdInfoState.Ad_Status_Not_Fetched || adState == NativeXAdInfo.AdInfoState.No_Ad_Available
           || adState == NativeXAdInfo.AdInfoState.Invalid_Int || adState == NativeXAdInfo.AdInfoState.Error_Fetching)
        {
            Debug.Log("No Ads Availible");
        }
    }

    /// <summary>
    /// A call with no arguments binds to this overload rather than to the overload with the
    /// optional parameter.
    /// </summary>
    public static void CheckForRewards()
    {
        CheckForRewards(null);
    }

    /// <summary>
    /// Checks for rewards the player may receive.
    /// </summary>
    public static void CheckForRewards(object notUsed = null)
    {
        Debug.Log("NativeX: Checking for Rewards");
        if (NativeXPlugin.IsRewardAvailable())
        {
            var rewards = NativeXPlugin.GetRewards();
            foreach (var r in rewards)
            {
                Debug.Log("NativeX: Reward received: " + r.RewardId + " Amount: " + r.Amount + " Recipet: " + r.ReceiptId);
                // Each reward is reported to event tracking as hard currency from an ad, then
                // granted through cloud code.
                EventTrackingManager.SendResourceGainEvent((int)r.Amount, Enums.CurrencyType.HardCurrency, EventTrackingManager.ResourceItemTypes.Ad, r.RewardName);
                CloudCodeManager.GrantNativeXReward(r);
            }
        }
        else
        {
            Debug.Log("NativeX: There are no rewards");
        }
    }

    #endregion
}
