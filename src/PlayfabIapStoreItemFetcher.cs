/*
 * Fetches in-app purchase store items in two steps. First, a cloud script run through
 * CloudCodeManager returns the store name; then PlayFab's GetStoreItems reads that store from the
 * InAppPurchases catalog. The cloud-script handlers are subscribed only for the first step and
 * removed once it succeeds or fails. Results arrive through StoreItemsFetchSucceeded as a list of
 * IapStoreItem, and an error from either step arrives through StoreItemsFetchFailed.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

public class PlayfabIapStoreItemFetcher : NetworkIapStoreItemFetcher 
{
    public PlayfabIapStoreItemFetcher() {}

    public override event Action<List<IapStoreItem>> StoreItemsFetchSucceeded
    {
        add => _storeItemsFetchSucceeded += value;
        remove => _storeItemsFetchSucceeded -= value;
    }
    private event Action<List<IapStoreItem>> _storeItemsFetchSucceeded;
    public override event Action<string> StoreItemsFetchFailed
    {
        add => _storeItemsFetchFailed += value;
        remove => _storeItemsFetchFailed -= value;
    }
    private event Action<string> _storeItemsFetchFailed;
    
    public override void FetchStoreItems() {
        CloudCodeManager.RunCloudScriptSucceeded += HandleRunCloudScriptSucceeded;
        CloudCodeManager.RunCloudScriptFailed += HandleRunCloudScriptFailed;
        CloudCodeManager.GetStoreName();
    }

    /// <summary>
    /// Any cloud-script failure while subscribed ends this fetch, since the failure callback
    /// carries no function name.
    /// </summary>
    private void HandleRunCloudScriptFailed(string error) {

        UnsubscribeFromCloudCodeCallbacks();
        RaiseStoreItemsFetchFailed(error);
    }

    private void HandleRunCloudScriptSucceeded(Enums.CloudCodeFunctionNames function, string results) {

        // Successes of other cloud functions are ignored and keep the handlers attached.
        if(function == Enums.CloudCodeFunctionNames.GetStoreName) {
            UnsubscribeFromCloudCodeCallbacks();
            // Every double quote is removed, so a JSON string result such as "\"Main\"" becomes
            // Main.
            string storeName = results.Replace("\"", string.Empty);
            GetStoreItems(storeName);
        }
    }

    private void GetStoreItems(string storeName) {
        
        var request = new GetStoreItemsRequest() {
            StoreId = storeName,
            CatalogVersion = "InAppPurchases"
        };

        PlayFabClientAPI.GetStoreItems(request, HandleGetStoreItemsSucceeded, HandleGetStoreItemsFailed);
    }

    private void HandleGetStoreItemsSucceeded(GetStoreItemsResult result) {

        List<IapStoreItem> storeItems = new List<IapStoreItem>();

        // Each PlayFab store entry becomes one IapStoreItem, keeping the store's order.
        foreach (var playfabStoreItem in result.Store) {

            storeItems.Add(new IapStoreItem(playfabStoreItem));
        }

        if(_storeItemsFetchSucceeded != null) {
            _storeItemsFetchSucceeded(storeItems);
        }
    }

    private void HandleGetStoreItemsFailed(PlayFabError error) {

        PlayFabLogger.LogPlayFabError(error);
        RaiseStoreItemsFetchFailed(error.ErrorMessage);
    }

    /// <summary>
    /// Removing handlers that are not attached has no effect, so repeating the unsubscribe here
    /// after an earlier one changes nothing.
    /// </summary>
    ~PlayfabIapStoreItemFetcher() {
        UnsubscribeFromCloudCodeCallbacks();
    }

    private void UnsubscribeFromCloudCodeCallbacks() {
        CloudCodeManager.RunCloudScriptSucceeded -= HandleRunCloudScriptSucceeded;
        CloudCodeManager.RunCloudScriptFailed -= HandleRunCloudScriptFailed;
    }

    #region Helper Methods

    private void RaiseStoreItemsFetchFailed(string error) {

        if(_storeItemsFetchFailed != null) {
            _storeItemsFetchFailed(error);
        }
    }
    #endregion
}
