/*
 * Reads the player's PlayFab inventory and consumes item uses, reporting through events. One
 * FetchInventory request yields two results. The first is the item list, converted item by item
 * into InventoryItem models. The second is the virtual currency balances. They are raised on two
 * separate events in that order. ConsumeItem sends one request and maps its answer to a success or
 * failure event; both failure handlers log before notifying. A lazily created static Instance sits
 * alongside ordinary construction.
 */
using System;
using System.Collections.Generic;

using PlayFab;
using PlayFab.ClientModels;

using UnityEngine;

public class PlayFabInventoryProxy : NetworkInventoryProxy {

    private event Action<List<InventoryItem>> _fetchInventorySucceeded = null;
    public override event Action<List<InventoryItem>> FetchInventorySucceeded {
        add {
            this._fetchInventorySucceeded += value;
        }
        remove {
            this._fetchInventorySucceeded -= value;
        }
    }

    private event Action<string> _fetchInventoryFailed = null;
    public override event Action<string> FetchInventoryFailed {
        add {
            this._fetchInventoryFailed += value;
        }
        remove {
            this._fetchInventoryFailed -= value;
        }
    }

    private event Action<Dictionary<string, int>> _fetchCurrencySucceeded = null;
    public override event Action<Dictionary<string, int>> FetchCurrencySucceeded {
        add {
            this._fetchCurrencySucceeded += value;
        }
        remove {
            this._fetchCurrencySucceeded -= value;
        }
    }
    

    private event Action _consumeItemSucceeded = null;
    public override event Action ConsumeItemSucceeded {
        add {
            this._consumeItemSucceeded += value;
        }
        remove {
            this._consumeItemSucceeded -= value;
        }
    }
    
    private event Action<string> _consumeItemFailed = null;
    public override event Action<string> ConsumeItemFailed {
        add {
            this._consumeItemFailed += value;
        }
        remove {
            this._consumeItemFailed -= value;
        }
    }

    /// <summary>
    /// Created on first read of Instance. No constructor is declared, so the default public one
    /// still allows other instances to be made with new.
    /// </summary>
    private static PlayFabInventoryProxy _instance;
    public static PlayFabInventoryProxy Instance {
        get {
            _instance = _instance ?? new PlayFabInventoryProxy();
            return _instance;
        }
    }

    public override void FetchInventory() {

        GetUserInventoryRequest request = new GetUserInventoryRequest();

        PlayFabClientAPI.GetUserInventory(request, this.HandleFetchInventorySucceeded, this.HandleFetchInventoryFailed);

    }

    private void HandleFetchInventorySucceeded(GetUserInventoryResult result) {

        //Create an empty tracker for the result set
        List<InventoryItem> inventoryList = new List<InventoryItem>();

        //Cycle through the results
        foreach (ItemInstance item in result.Inventory)
        {
            // Conversion keeps the server's order, so list positions match result.Inventory.
            inventoryList.Add(this.ConvertToInventoryItem(item));
        }
        
        // Items are raised before currencies, so FetchCurrencySucceeded handlers run after the
        // inventory handlers for the same response.
        if (this._fetchInventorySucceeded != null)
        {
            this._fetchInventorySucceeded.Invoke(inventoryList);
        }

        if (this._fetchCurrencySucceeded != null)
        {
            // The currency map is passed through exactly as the library returns it, keyed by
            // currency code.
            this._fetchCurrencySucceeded.Invoke(result.VirtualCurrency);  
        }
        
    }

    private InventoryItem ConvertToInventoryItem(ItemInstance item) {

        //Create an object to contain the results
        var retVal = new InventoryItem();

        //Add all of the properties
        retVal.GameItemId = item.ItemId;
        retVal.ItemType = item.ItemClass;
        retVal.RemainingUses = item.RemainingUses;
        retVal.Expiration = item.Expiration;
        retVal.ItemInstanceId = item.ItemInstanceId;

        //Custom data is optional
        if (item.CustomData != null)
        {
            // When CustomData is null, Data keeps whatever value InventoryItem starts with.
            retVal.Data = item.CustomData;
        }

        return retVal;
    }

    private void HandleFetchInventoryFailed(PlayFabError error) {

        // Here the error is logged before subscribers run, the reverse of the order used by the
        // cloud code and config proxies' failure handlers.
        PlayFabLogger.LogPlayFabError(error);

        if (this._fetchInventoryFailed != null)
        {
            this._fetchInventoryFailed.Invoke(error.ErrorMessage);
        }
    }


    /// <summary>
    /// usesToConsume defaults to 1 and is sent as ConsumeCount. No local check is made on its range
    /// or on the instance id.
    /// </summary>
    public override void ConsumeItem(string itemInstanceId, int usesToConsume = 1) {

        //Create the request
        PlayFabClientAPI.ConsumeItem(new ConsumeItemRequest(){ItemInstanceId = itemInstanceId, ConsumeCount = usesToConsume}, 
                                    this.HandleConsumeItemSucceeded, 
                                    this.HandleConsumeItemFailed);
    }

    private void HandleConsumeItemSucceeded(ConsumeItemResult result) {

        if (this._consumeItemSucceeded != null)
        {
            // The success event carries no data, so a subscriber that needs the new remaining-use
            // count must call FetchInventory again.
            this._consumeItemSucceeded.Invoke();
        }
    }

    private void HandleConsumeItemFailed(PlayFabError error) {

        PlayFabLogger.LogPlayFabError(error);

        if (this._consumeItemFailed != null)
        {
            this._consumeItemFailed.Invoke(error.ErrorMessage);
        }

    }
}
