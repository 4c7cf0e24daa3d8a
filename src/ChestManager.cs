/*
 * Manages one chest type, common or premium: it decides whether to open a chest the user owns or
 * claim a timed free one, runs the opening through cloud code, and shows the result in a popup.
 * The constructor picks the item id, data labels and cooldown for the type, and subscribes to
 * read-only data fetches, which feed UpdateData with the time of the last free chest. BuyChest
 * shows a purchase popup and waits for the next inventory fetch to call GetChest. GetChest opens
 * an owned chest or, once the cooldown has passed, asks cloud code for a free chest and opens the
 * instance id it returns. Each step adds its handlers to the shared cloud code events and removes
 * them on the matching success or failure.
 */
using System;
using System.Collections.Generic;

public class ChestManager
{
    /// <summary>
    /// Game item ids of the two chest types in the inventory and profiles.
    /// </summary>
    private const string COMMON_CHEST_ID = "commonChest";
    private const string PREMIUM_CHEST_ID = "premiumChest";

    /// <summary>
    /// Keys in custom read-only data that hold the last free chest time as milliseconds since the
    /// Unix epoch.
    /// </summary>
    private const string LAST_FREE_COMMON_CHEST_LABEL = "lastFreecommonChest";
    private const string LAST_FREE_PREMIUM_CHEST_LABEL = "lastFreepremiumChest";

    /// <summary>
    /// Keys in the cloud code result that hold the granted chest's instance id.
    /// </summary>
    private const string COMMON_CHEST_ID_LABEL = "commonChestId";
    private const string PREMIUM_CHEST_ID_LABEL = "premiumChestId";

    private const int HOURS_UNTIL_NEXT_COMMON_CHEST = 24;
    private const int HOURS_UNTIL_NEXT_PREMIUM_CHEST = 48;

    public const string REWARD_ITEM_LABEL = "rewardItem";
    public const string REWARD_AMOUNT_LABEL = "rewardAmount";
    public const string REWARD_ITEM_TYPE_LABEL = "rewardType";
    public const string REWARD_ITEM_WAS_FREE_LABEL = "freeChest";

    private Enums.ChestType _chestType;
    private BaseProfile _profile;

    private string _chestItemIdLabel;
    private string _lastFreeChestLabel;
    private string _chestInstanceIdLabel;

    /// <summary>
    /// Stays at DateTime.MinValue until UpdateData reads a value, so ShouldGetFreeChest is true
    /// before any data arrives.
    /// </summary>
    private DateTime _lastFreeChest;

    /// <summary>
    /// Starts at the common cooldown; any type other than common or premium keeps 24 hours, a null
    /// item id and no profile.
    /// </summary>
    private int _hoursUntilNextChest = HOURS_UNTIL_NEXT_COMMON_CHEST;

    private UIOpenChestPopup _chestPopup;

    public ChestManager(Enums.ChestType type)
    {
        _chestType = type;
        switch (_chestType)
        {
            case Enums.ChestType.Common:
                _chestItemIdLabel = COMMON_CHEST_ID;
                _lastFreeChestLabel = LAST_FREE_COMMON_CHEST_LABEL;
                _hoursUntilNextChest = HOURS_UNTIL_NEXT_COMMON_CHEST;
                _chestInstanceIdLabel = COMMON_CHEST_ID_LABEL;
                break;
            case Enums.ChestType.Premium:
                _chestItemIdLabel = PREMIUM_CHEST_ID;
                _lastFreeChestLabel = LAST_FREE_PREMIUM_CHEST_LABEL;
                _hoursUntilNextChest = HOURS_UNTIL_NEXT_PREMIUM_CHEST;
                _chestInstanceIdLabel = PREMIUM_CHEST_ID_LABEL;
                break;
            default:
                _chestItemIdLabel = null;
                break;
        }

        if (!string.IsNullOrEmpty(_chestItemIdLabel))
        {
            _profile = ProfileManager.Instance.GetConsumableProfile(_chestItemIdLabel);
        }

        // Stays subscribed until UnsubscribeToEvents removes it.
        UserManager.CustomReadOnlyDataFetchSucceeded += HandleCustomReadOnlyDataSucceeded;
    }

    public bool HasChestInInventory
    {
        get
        {
            return UserInventoryManager.HasGameItem(_chestItemIdLabel);
        }
    }

    public bool ShouldGetFreeChest
    {
        get
        {
            // True at or after the cooldown ends; for example, a common chest last claimed at
            // 08:00 is due again at 08:00 the next day.
            return (TimeManager.Instance.CurrentTime() >= NextChestTime);
        }
    }

    public DateTime NextChestTime
    {
        get
        {
            return _lastFreeChest.AddHours(_hoursUntilNextChest);
        }
    }

    public BaseProfile ChestProfile
    {
        get
        {
            return _profile;
        }
    }

    #region General Methods

    public void UpdateData()
    {
        // Example custom read only data from PlayFab:
        //  "lastFreecommonChest": "1444335985300"
        string millisecondsString = UserManager.CustomReadOnlyDataValue(_lastFreeChestLabel);
        // An empty value means no record, and the previous _lastFreeChest is kept; double.Parse
        // throws FormatException on a non-numeric value.
        if (millisecondsString != string.Empty)
        {
            double millisecondsSinceEpoch = double.Parse(millisecondsString);
            // The milliseconds are added to midnight of 1970-01-01 to get the timestamp.
            _lastFreeChest = new DateTime(1970, 1, 1).AddMilliseconds(millisecondsSinceEpoch);
        }
    }

    public void BuyChest()
    {
        var popup = UIPurchaseConfirmationPopup.CreatePopup(_profile, false, null);

        // When no popup is created, nothing is subscribed and the purchase flow ends here.
        if (popup != null)
        {
            // Closing the popup removes every subscription, including the read-only data one, so
            // UpdateData no longer follows data fetches after that.
            popup.PopupDestroyed += UnsubscribeToEvents;
            UserInventoryManager.FetchInventorySucceeded += GetChest;
            PurchasingManager.PurchaseGameItemFailed += RaiseBuyChestError;
        }
    }

    public void GetChest()
    {
        // Detaching first makes each purchase trigger GetChest only once; GetChest can also be
        // called directly.
        UserInventoryManager.FetchInventorySucceeded -= GetChest;
        PurchasingManager.PurchaseGameItemFailed -= RaiseBuyChestError;

        // An owned chest is opened before any free chest is considered; when neither applies,
        // nothing happens.
        if (HasChestInInventory)
        {
            OpenChest(UserInventoryManager.GetInventoryItemInstanceId(_chestItemIdLabel));
        }
        else if (ShouldGetFreeChest)
        {
            TryToGetFreeChest();
        }
    }

    public void UnsubscribeToEvents()
    {
        UserManager.CustomReadOnlyDataFetchSucceeded -= HandleCustomReadOnlyDataSucceeded;
        UserInventoryManager.FetchInventorySucceeded -= GetChest;
        PurchasingManager.PurchaseGameItemFailed -= RaiseBuyChestError;
    }

    #endregion

    private void TryToGetFreeChest()
    {
        // The handlers are attached before the request so a reply cannot arrive with no handler
        // listening.
        CloudCodeManager.RunCloudScriptSucceeded += HandleChestRequest;
        CloudCodeManager.RunCloudScriptFailed += RaiseChestRequestError;

        CloudCodeManager.CheckForFreeChest();
    }

    private void OpenChest(string chestId)
    {
        CloudCodeManager.RunCloudScriptSucceeded += HandleOpenChest;
        CloudCodeManager.RunCloudScriptFailed += RaiseOpenChestError;

        // The popup is created before the unlock call so HandleOpenChest has a target to fill.
        _chestPopup = UIOpenChestPopup.CreatePopup(_chestType);

        CloudCodeManager.UnlockChest(chestId);
    }

    #region Event Handlers

    private void HandleChestRequest(Enums.CloudCodeFunctionNames functionName, string results)
    {
        // The cloud code events are shared by every function, so replies for other functions are
        // ignored and the handler stays subscribed until its own reply arrives.
        if (functionName == Enums.CloudCodeFunctionNames.CheckForFreeChest)
        {
            CloudCodeManager.RunCloudScriptSucceeded -= HandleChestRequest;
            CloudCodeManager.RunCloudScriptFailed -= RaiseChestRequestError;

            var jsonResults = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>>(results);

            if (jsonResults.ContainsKey(_chestInstanceIdLabel))
            {
                // The next free-chest notification is scheduled as soon as a free chest is
                // granted, before it is opened.
                LocalNotificationManager.ScheduleLocalChestNotification(_chestType);
                var chestId = jsonResults[_chestInstanceIdLabel].ToString();
                OpenChest(chestId);
            }
            else
            {
                UnityEngine.Debug.LogWarning("Timer went out but user can't get free chest from cloud code");
            }
        }
    }

    private void HandleOpenChest(Enums.CloudCodeFunctionNames functionName, string results)
    {
        if (functionName == Enums.CloudCodeFunctionNames.UnlockChest)
        {
            CloudCodeManager.RunCloudScriptSucceeded -= HandleOpenChest;
            CloudCodeManager.RunCloudScriptFailed -= RaiseOpenChestError;

            var jsonResults = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>>(results);
             
            // The popup is filled from the parsed unlock reply.
            _chestPopup.Populate(jsonResults);
        }
    }

    private void HandleCustomReadOnlyDataSucceeded(Dictionary<string, string> results)
    {
        UpdateData();
    }

    #endregion
    #region Error Handlers
    private void RaiseBuyChestError(string error)
    {
        // A failed purchase removes only the purchase handlers; the popup's PopupDestroyed
        // subscription stays.
        UserInventoryManager.FetchInventorySucceeded -= GetChest;
        PurchasingManager.PurchaseGameItemFailed -= RaiseBuyChestError;
    }

    private void RaiseChestRequestError(string error)
    {
        CloudCodeManager.RunCloudScriptSucceeded -= HandleChestRequest;
        CloudCodeManager.RunCloudScriptFailed -= RaiseChestRequestError;

        UnityEngine.Debug.LogWarning("Error trying to request " + _chestType + " chest: " + error);
    }

    private void RaiseOpenChestError(string error)
    {
        CloudCodeManager.RunCloudScriptSucceeded -= HandleOpenChest;
        CloudCodeManager.RunCloudScriptFailed -= RaiseOpenChestError;

        UnityEngine.Debug.LogWarning("Error trying to open " + _chestType + " chest: " + error);

        if (_chestPopup != null)
        {
            UnityEngine.Object.Destroy(_chestPopup);
        }
    }

    #endregion
}
