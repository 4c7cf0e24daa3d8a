/*
 * Buys game items through PlayFab's PurchaseItem and reports the outcome through
 * PurchaseGameItemSucceeded and PurchaseGameItemFailed. Purchased items from the Armor or
 * Champions catalogs first run a cloud script through CloudCodeManager, and their success is
 * reported only when that script's success callback arrives. Other items are reported at once. The
 * pending item is kept in _lastPurchasedItem, and the cloud-script handlers are subscribed per
 * purchase and removed on either outcome.
 */
using System;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

public class PlayFabPurchasingProxy : NetworkPurchasingProxy
{
    /// <summary>
    /// Holds the last item waiting on a cloud script; each such item in a result overwrites it.
    /// </summary>
    private ItemInstance _lastPurchasedItem;

    public PlayFabPurchasingProxy() {}

    public override event Action<string, Enums.CurrencyType> PurchaseGameItemSucceeded
    {
        add => _purchaseGameItemSucceeded += value;
        remove => _purchaseGameItemSucceeded -= value;
    }
    private event Action<string, Enums.CurrencyType> _purchaseGameItemSucceeded;

    public override event Action<string> PurchaseGameItemFailed
    {
        add => _purchaseGameItemFailed += value;
        remove => _purchaseGameItemFailed -= value;
    }
    private event Action<string> _purchaseGameItemFailed;

    public override void PurchaseGameItem(string gameItemId, Enums.CurrencyType currency) {
        // An unknown id only logs, and neither event is raised.
        var gameItem = GameItemManager.Instance.GetGameItem(gameItemId);
        if (gameItem != null) {
            var request = new PurchaseItemRequest {
                ItemId = gameItem.GameItemId,
                VirtualCurrency = ((int)currency).ToString().PadLeft(2,'0'),
                Price =  (int)GameItemCostForCurrencyType(gameItem, currency),
                CatalogVersion = gameItem.CatalogName
            };

            PlayFabClientAPI.PurchaseItem(request, HandlePurchaseItemSucceeded, HandlePurchaseItemFailed);
        }
        else {
            Debug.Log("Failed to Purchase Game Item. Game Item Not Found.");
        }
    }

    private uint GameItemCostForCurrencyType(GameItem gameItem, Enums.CurrencyType currency) {

        // Cost is looked up by currency; with no entry the method warns and returns 0, which is
        // then sent as the price.
        if (gameItem.Cost.ContainsKey(currency)) {
            return gameItem.Cost[currency];
        }
        
        Debug.LogWarning("No case for finding a cost for currency type " + currency.ToString() + ".  Please add one!");
        return 0;
    }

    private void HandlePurchaseItemSucceeded(PurchaseItemResult result) {

        foreach (var item in result.Items) {

            if(HasAdditionalCloudCode(item)) {

                // Handlers are attached before the script runs, so a callback raised during that
                // call is still received.
                CloudCodeManager.RunCloudScriptSucceeded += HandleCloudCodeSucceeded;
                CloudCodeManager.RunCloudScriptFailed += HandleCloudCodeFailed;

                _lastPurchasedItem = item;

                ExecuteAdditionalCloudCode(item);
            }
            else {

                if(_purchaseGameItemSucceeded != null) {
                        // Enum.Parse reads UnitCurrency as a member name or a numeric string, and
                        // throws ArgumentException when it matches neither.
                        _purchaseGameItemSucceeded(item.ItemId, (Enums.CurrencyType)Enum.Parse(typeof(Enums.CurrencyType), item.UnitCurrency));
            }
        }
    }
}

    private void ExecuteAdditionalCloudCode(ItemInstance item) {
        
        if(item.CatalogVersion == "Armor") {
            CloudCodeManager.RollNewArmorStats(item.ItemInstanceId);
        }
        else if(item.CatalogVersion == "Champions") {
            CloudCodeManager.InitializeCharacter(item.ItemId);
        }
    }

    private bool HasAdditionalCloudCode(ItemInstance item) {
        return (item.CatalogVersion == "Armor" || item.CatalogVersion == "Champions");
    }

    private void HandleCloudCodeSucceeded(Enums.CloudCodeFunctionNames functionName, string results) {
        
        //additional Cloud Code function names we can respond to...
        if(functionName == Enums.CloudCodeFunctionNames.RollNewArmorStats || functionName == Enums.CloudCodeFunctionNames.InitializeCharacter) {

            CloudCodeManager.RunCloudScriptFailed -= HandleCloudCodeFailed;
            CloudCodeManager.RunCloudScriptSucceeded -= HandleCloudCodeSucceeded;

            if(_purchaseGameItemSucceeded != null && _lastPurchasedItem != null) {
                _purchaseGameItemSucceeded(_lastPurchasedItem.ItemId, (Enums.CurrencyType)Enum.Parse(typeof(Enums.CurrencyType), _lastPurchasedItem.UnitCurrency));
            }
        }
    }

    private void HandleCloudCodeFailed(string error) {

        // A cloud-script failure only unsubscribes and logs; PurchaseGameItemFailed is not raised
        // for it.
        CloudCodeManager.RunCloudScriptFailed -= HandleCloudCodeFailed;
        CloudCodeManager.RunCloudScriptSucceeded -= HandleCloudCodeSucceeded;

        Debug.LogWarning(error);
    }

    private void HandlePurchaseItemFailed(PlayFabError error) {

        if(_purchaseGameItemFailed != null) {
            _purchaseGameItemFailed(error.ErrorMessage);
        }

        PlayFabLogger.LogPlayFabError(error);
    }
}
