/*
 * Static bridge to GameAnalytics. Init creates two first-time flags and subscribes to purchase and
 * match-start events; after that, resource, design and progression events are sent from those
 * handlers and from the public calls. Design event names are built by joining up to five segments
 * with ":", skipping empty ones. Init must run before SendUIButtonEvent or
 * SendProgressionCompletedEvent, because both read the flags it creates.
 */
using GameAnalyticsSDK;
using ObmeLor.Common;
using System;
using System.Text;

public static class EventTrackingManager
{
    /// <summary>
    /// Each name is passed to GameAnalytics as the resource item type string via ToString.
    /// </summary>
    public enum ResourceItemTypes
    {
        Reward,
        Chest,
        Ad,
    }

    static PersistentBool _firstActionSent;
    static PersistentBool _firstMatchSent;

    static string FIRST_ACTION_SENT_KEY = "FirstActionSent";
    static string FIRST_MATCH_SENT_KEY = "FirstMatchSent";

    static readonly string DELIMITER = ":";

    public static void Init()
    {
        _firstActionSent = new PersistentBool(FIRST_ACTION_SENT_KEY, false);
        _firstMatchSent = new PersistentBool(FIRST_MATCH_SENT_KEY, false);

        // Handlers are removed before they are added, so calling Init more than once still leaves
        // exactly one subscription each.
        PurchasingManager.PurchaseGameItemSucceeded -= SendPurchaseItemEvent;
        InAppPurchaseManager.PurchaseSucceeded -= TrackIapResouceGain;
        BBLGameManager.Instance.OnStartMatch -= SendProgressionStartEvent;

        PurchasingManager.PurchaseGameItemSucceeded += SendPurchaseItemEvent;
        InAppPurchaseManager.PurchaseSucceeded += TrackIapResouceGain;
        BBLGameManager.Instance.OnStartMatch += SendProgressionStartEvent;
    }

    public static void SendResourceGainEvent(int amount, Enums.CurrencyType currencyType, ResourceItemTypes itemType, string itemId)
    {
        GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSource, currencyType.ToString(), amount, itemType.ToString(), itemId);
    }

    public static void SendDesignEvent(string segment1, float value, string segment2 = "", string segment3 = "", string segment4 = "", string segment5 = "")
    {
        // segment1 goes first with no delimiter. Each later non-empty segment adds ":" plus
        // itself, so ("UIClicks","Play") gives "UIClicks:Play". ("A","","C") gives "A:C", which
        // moves C into the second position.
        StringBuilder segmentBuilder = new StringBuilder(segment1);
        segmentBuilder.Append(TryAppendSegment(segment2));
        segmentBuilder.Append(TryAppendSegment(segment3));
        segmentBuilder.Append(TryAppendSegment(segment4));
        segmentBuilder.Append(TryAppendSegment(segment5));

        GameAnalytics.NewDesignEvent(segmentBuilder.ToString(), value);
    }

    public static void SendDesignEvent(string segment1, string segment2 = "", string segment3 = "", string segment4 = "", string segment5 = "")
    {
        StringBuilder segmentBuilder = new StringBuilder(segment1);
        segmentBuilder.Append(TryAppendSegment(segment2));
        segmentBuilder.Append(TryAppendSegment(segment3));
        segmentBuilder.Append(TryAppendSegment(segment4));
        segmentBuilder.Append(TryAppendSegment(segment5));

        GameAnalytics.NewDesignEvent(segmentBuilder.ToString());
    }

    /// <summary>
    /// Sends a UI button click event to Game Analytics.  Checks for first button action and handles accordingly.
    /// </summary>
    public static void SendUIButtonEvent(string buttonName, bool checkForFirstClick = false)
    {
        // check for the first action.  If its the first action, send to GA
        if (checkForFirstClick && !_firstActionSent.Value)
        {
            // The first qualifying click sends FirstAction before the usual UIClicks event, so
            // that click yields two events. After that the flag is true and only UIClicks is sent.
            SendDesignEvent("FirstAction", buttonName, string.Empty, string.Empty, string.Empty);
            _firstActionSent.Value = true;
        }

        // send to GA
        SendDesignEvent("UIClicks", buttonName, string.Empty, string.Empty, string.Empty);
    }

    static string TryAppendSegment(string segment)
    {
        // Null and empty segments both yield an empty string.
        return !ObmeLorStringUtils.IsNullOrEmpty(segment) ? DELIMITER + segment : string.Empty;
    }

    /// <summary>
    /// Sends one source event per currency in the bundle, so a two-currency bundle sends two
    /// events, each tagged with the profile type and game item id.
    /// </summary>
    static void TrackIapResouceGain(IapStoreItem storeItem)
    {
        foreach (var currencyGain in storeItem.Profile.CurrencyBundle)
        {
            GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSource, currencyGain.Key.ToString(), (float)currencyGain.Value,
                storeItem.Profile.Type.ToString(), storeItem.Profile.GameItemId);
        }
    }

    static void SendPurchaseItemEvent(string gameItemId, Enums.CurrencyType currencyType)
    {
        BaseProfile profile = ProfileManager.Instance.GetUnknownProfile(gameItemId);
        // Sends a sink event whose amount is the item's cost in the currency actually paid, read
        // from profile.Cost by that currency.
        GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSink, currencyType.ToString(), (float)profile.Cost[currencyType], profile.Type.ToString(), profile.GameItemId);
    }

    static void SendProgressionStartEvent()
    {
        // Any failure, such as having no current room or no "Level" room property, is logged and
        // not rethrown to the OnStartMatch caller.
        try
        {
            GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusStart, PhotonNetwork.room.customProperties["Level"].ToString());
        }
        catch(Exception e)
        {
            UnityEngine.Debug.LogError("Failed to send Progression Start event");
            UnityEngine.Debug.LogException(e);
        }
    }

    public static void SendProgressionCompletedEvent()
    {
        try
        {
            // The score sent with completion is the local player's kill count, looked up by player
            // name.
            GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusComplete, PhotonNetwork.room.customProperties["Level"].ToString(), PlayerInfoManager.Instance.Kills(PhotonNetwork.playerName));

            // FirstMatch goes out only while the flag is false, with the kill count as its value
            // and the level as its second segment; the flag is then set.
            if (!_firstMatchSent.Value)
            {
                SendDesignEvent("FirstMatch", PlayerInfoManager.Instance.Kills(PhotonNetwork.playerName),
                    PhotonNetwork.room.customProperties["Level"].ToString(), string.Empty, string.Empty, string.Empty);

                _firstMatchSent.Value = true;
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError("Failed to send Progression Completed event");
            UnityEngine.Debug.LogException(e);
        }
    }
}
