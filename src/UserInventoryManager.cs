/*
 * Keeps a local copy of the player's inventory. Init resets the list and wires handlers so that a
 * fetch through the network proxy follows a catalog load, a purchase, a successful consume, or any
 * listed cloud function. A successful fetch replaces the list, appends one entry per ArmorLoadout
 * armor and raises FetchInventorySucceeded. A failed fetch is retried until three failures in a
 * row, and then an error popup leads back to the login scene. Queries read only the cached list.
 */
using System.Collections.Generic;
using System.Linq;
using System;

public static class UserInventoryManager
{
    private static event Action _fetchInventorySucceeded;
    public static event Action FetchInventorySucceeded
    {
        add
        {
            _fetchInventorySucceeded += value;
        }
        remove
        {
            _fetchInventorySucceeded -= value;
        }
    }
    private static event Action _fetchInventoryFailed;
    public static event Action FetchInventoryFailed
    {
        add
        {
            _fetchInventoryFailed += value;
        }
        remove
        {
            _fetchInventoryFailed -= value;
        }
    }

    private static event Action<string> _consumeItemFailed;
    public static event Action<string> ConsumeItemFailed
    {
        add
        {
            _consumeItemFailed += value;
        }
        remove
        {
            _consumeItemFailed -= value;
        }
    }

    /// <summary>
    /// Null before Init; every query guards through HasGameItem.
    /// </summary>
    private static List<InventoryItem> _usersInventory;
    private static NetworkInventoryProxy _inventoryProxy = PlayFabInventoryProxy.Instance;

    private static readonly int NUMBER_OF_RETRYS = 3;
    /// <summary>
    /// Cloud functions whose success may change the inventory; each one triggers a new fetch.
    /// </summary>
    private static readonly List<Enums.CloudCodeFunctionNames> _functionsToFetch = new List<Enums.CloudCodeFunctionNames>()
    {
        Enums.CloudCodeFunctionNames.MatchCompleted,
        Enums.CloudCodeFunctionNames.PlayerLeveledUp,
        Enums.CloudCodeFunctionNames.UnlockChest,
        Enums.CloudCodeFunctionNames.UpdateForNewVersion,
        Enums.CloudCodeFunctionNames.RerollArmorStats,
        Enums.CloudCodeFunctionNames.RollNewArmorStats,
        Enums.CloudCodeFunctionNames.GrantNativeXReward
    };

    private static int _fetchAttempts = 0;

    public static void Init()
    {
        _fetchAttempts = 0;
        // Emptied here, so queries answer false or 0 until the first fetch succeeds.
        _usersInventory = new List<InventoryItem>();

        // Handlers are removed before being added, so calling Init again leaves each one
        // subscribed exactly once.
        GameItemManager.Instance.GameItemsPopulated -= FetchUserInventory;
        PurchasingManager.PurchaseGameItemSucceeded -= PurchaseSuccessful;
        InAppPurchaseManager.PurchaseSucceeded -= FetchUserInventory;

        CloudCodeManager.RunCloudScriptSucceeded -= HandleRunCloudScriptSucceeded;

        _inventoryProxy.FetchInventorySucceeded -= HandleFetchInventorySucceeded;
        _inventoryProxy.FetchInventoryFailed -= HandleFetchInventoryFailed;
        _inventoryProxy.ConsumeItemSucceeded -= FetchUserInventory;
        _inventoryProxy.ConsumeItemFailed -= HandleConsumeItemFailed;


        GameItemManager.Instance.GameItemsPopulated += FetchUserInventory;
        PurchasingManager.PurchaseGameItemSucceeded += PurchaseSuccessful;
        InAppPurchaseManager.PurchaseSucceeded += FetchUserInventory;

        CloudCodeManager.RunCloudScriptSucceeded += HandleRunCloudScriptSucceeded;

        _inventoryProxy.FetchInventorySucceeded += HandleFetchInventorySucceeded;
        _inventoryProxy.FetchInventoryFailed += HandleFetchInventoryFailed;
        _inventoryProxy.ConsumeItemSucceeded += FetchUserInventory;
        _inventoryProxy.ConsumeItemFailed += HandleConsumeItemFailed;

    }

    private static void HandleConsumeItemFailed(string error)
    {
        if (_consumeItemFailed != null)
        {
            _consumeItemFailed(error);
        }
    }

    private static void PurchaseSuccessful(string itemId, Enums.CurrencyType currency)
    {
        FetchUserInventory();
    }

    private static void FetchUserInventory()
    {
        // Passing null explicitly selects the object overload; a bare call here would bind back to
        // this same parameterless method.
        FetchUserInventory(null);
    }

    private static void FetchUserInventory(object notUsed = null)
    {
        _inventoryProxy.FetchInventory();
    }

    private static void HandleFetchInventorySucceeded(List<InventoryItem> inventoryItems)
    {
        _fetchAttempts = 0;
        // The fetched list replaces the local one wholesale, so nothing from earlier fetches
        // survives.
        _usersInventory = inventoryItems;

        AddHardCodedProfiles();

        if (_fetchInventorySucceeded != null)
        {
            _fetchInventorySucceeded();
        }
    }

    /// <summary>
    /// Each added entry has only GameItemId set, so HasGameItem is true for every armor in
    /// ArmorLoadout. An armor that was also fetched then appears twice.
    /// </summary>
    private static void AddHardCodedProfiles()
    {
        List<ArmorProfile> all = new ArmorLoadout().AllArmor;

        foreach (ArmorProfile armor in all)
        {
            InventoryItem item = new InventoryItem();
            item.GameItemId = armor.GameItemId;
            _usersInventory.Add(item);
        }
    }

    private static void HandleFetchInventoryFailed(string error)
    {
        // First failure: 1, retry. Second: 2, retry. Third: 3, popup and reset to 0.
        // FetchInventoryFailed is raised on every failure, including those that are retried.
        _fetchAttempts++;
        if (_fetchAttempts >= NUMBER_OF_RETRYS)
        {
            _fetchAttempts = 0;
            UIConfirmMenu.CreateErrorPopup(error, ReloadLogin, "Ok");
        }
        else
        {
            FetchUserInventory();
        }

        if (_fetchInventoryFailed != null)
        {
            _fetchInventoryFailed();
        }
    }

    private static void HandleRunCloudScriptSucceeded(Enums.CloudCodeFunctionNames functionName, string result)
    {
        if (_functionsToFetch.Contains(functionName))
        {
            FetchUserInventory();
        }
    }

    private static void ReloadLogin()
    {
        SceneLoader.LoadLogin();
    }

    public static bool HasGameItem(string gameItemId)
    { 
        // A null or empty id returns false, as does any call before Init.
        return _usersInventory != null && (!string.IsNullOrEmpty(gameItemId) && _usersInventory.Any(p => p.GameItemId == gameItemId));
    }

    public static string GetInventoryItemInstanceId(string gameItemId)
    {
        if (HasGameItem(gameItemId))
        {
            // Takes the first match in list order, so a fetched item comes before the appended
            // armor entries.
            return _usersInventory.Where(item => item.GameItemId == gameItemId).Select(item => item.ItemInstanceId).FirstOrDefault();
        }
        return string.Empty;
    }

    public static Dictionary<string, string> GetInventoryItemData(string gameItemId)
    {
        if (HasGameItem(gameItemId))
        {
            return _usersInventory.Where(item => item.GameItemId == gameItemId).Select(item => item.Data).FirstOrDefault();
        }

        return null;
    }

    public static int AmountOfConsumable(string gameItemId)
    {
        if (HasGameItem(gameItemId))
        {
            // RemainingUses is nullable; Sum skips nulls and never returns null, so uses of 2,
            // null and 3 give 5.
            return _usersInventory.Where(item => item.GameItemId == gameItemId).Select(item => item.RemainingUses).Sum().Value;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Consumes one use from the first instance that has uses left. The local count changes only
    /// when the refetch after ConsumeItemSucceeded arrives, and a failure is passed on through
    /// ConsumeItemFailed.
    /// </summary>
    public static void UseConsumable(string gameItemId)
    {
        if (AmountOfConsumable(gameItemId) > 0)
        {
            _inventoryProxy.ConsumeItem(_usersInventory.FirstOrDefault(p => p.GameItemId == gameItemId && p.RemainingUses > 0).ItemInstanceId, 1);
        }

    }
}
