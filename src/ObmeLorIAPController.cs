/*
 * Wraps Google Play billing through the Prime31 plugin for the game's store items. The constructor
 * wires up the receipt validator and the billing callbacks, then starts billing.
 * PopulateWithStoreItems indexes the items by game item id and queries the inventory. The
 * inventory callback fills in local prices, drops items it cannot price, consumes leftover
 * consumable purchases and raises the fetch event. PurchaseProduct records the item in
 * _currentPurchase before it buys; the purchase callbacks then consume the product or raise
 * completion, and receipts are checked by a PlayFab validator whose result handlers clear
 * _currentPurchase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ObmeLorIAPController
{
    public event Action<IapStoreItem> InAppPurchaseCompleted;
    public event Action<string> InAppPurchaseFailed;
    public event Action<string, string> InAppPurchaseRestored;
    public event Action InAppPurchaseCancelled;

    public event Action<IapStoreItem> ReceiptValidationCompleted;
    public event Action<string> ReceiptValidationFailed;

    public event Action<List<IapStoreItem>> VerifiedStoreItemsFetchSucceeded;
    public event Action<string> VerifiedStoreItemsFetchFailed;

    private bool _initialized = false;
    private bool _canMakePurchases = false;
    /// <summary>
    /// Ids sent to the inventory query, rebuilt in store item order on each PopulateWithStoreItems
    /// call.
    /// </summary>
    private string[] _productIds;
    /// <summary>
    /// Server-side receipt check; its success and failure events are hooked in the constructor.
    /// </summary>
    private NetworkReceiptValidator _receiptValidator = new PlayFabReceiptValidator();

    private bool _waitingForStoreKit = false;
    private bool _waitingForVerification = false;

    /// <summary>
    /// SKU details from the last successful inventory query, assigned only there; PurchaseProduct
    /// checks product ids against it.
    /// </summary>
    private List<Prime31.GoogleSkuInfo> _googleProductInfoList;
    /// <summary>
    /// Item of the purchase in progress. PurchaseProduct sets it, the receipt, purchase and consume
    /// callbacks read it, and only the validator result handlers clear it.
    /// </summary>
    private IapStoreItem _currentPurchase;

    /// <summary>
    /// Store items keyed by game item id, which is also used as the Google product id. Items the
    /// inventory query could not price are removed.
    /// </summary>
    private Dictionary<string, IapStoreItem> _storeItemsById = new Dictionary<string, IapStoreItem>();

    /// <summary>
    /// Both flags become true only in the billing-supported callback; a failed inventory query
    /// clears _canMakePurchases alone, which blocks purchases again.
    /// </summary>
    bool CanMakePurchase
    {
        get
        {
            return _canMakePurchases && _initialized;
        }
    }

    #region Private internal event raising methods
    /// <summary>
    /// Each Raise method checks for subscribers first, because invoking an event that has none
    /// throws NullReferenceException.
    /// </summary>
    private void RaiseInAppPurchaseCompleted(IapStoreItem storeItem)
    {
        if(InAppPurchaseCompleted != null)
        {
            InAppPurchaseCompleted(storeItem);
        }
    }

    private void RaiseInAppPurchaseFailed(string response)
    {
        if (InAppPurchaseFailed != null)
        {
            InAppPurchaseFailed(response);
        }
    }

    private void RaiseInAppPurchaseRestored(string productId, string json)
    {
        if (InAppPurchaseRestored != null)
        {
            InAppPurchaseRestored(productId, json);
        }
    }

    private void RaiseInAppPurchaseCancelled()
    {
        if (InAppPurchaseCancelled != null)
        {
            InAppPurchaseCancelled();
        }
    }

    private void RaiseReceiptValidationCompleted(IapStoreItem storeItem)
    {
        if (ReceiptValidationCompleted != null)
        {
            ReceiptValidationCompleted(storeItem);
        }
    }

    private void RaiseReceiptValidationFailed(string error)
    {
        if (ReceiptValidationFailed != null)
        {
            ReceiptValidationFailed(error);
        }
    }

    private void RaiseVerifiedStoreItemsFetchSucceeded(List<IapStoreItem> storeItems)
    {
        if (VerifiedStoreItemsFetchSucceeded != null)
        {
            VerifiedStoreItemsFetchSucceeded(storeItems);
        }
    }
    private void RaiseVerifiedStoreItemsFetchFailed(string error)
    {
        if (VerifiedStoreItemsFetchFailed != null)
        {
            VerifiedStoreItemsFetchFailed(error);
        }
    }
    #endregion

    #region Handlers
    /// <summary>
    /// Validator outcomes report on _currentPurchase and then clear it, which ends the purchase.
    /// </summary>
    private void HandleReceiptVerificationCompleted()
    {
        RaiseReceiptValidationCompleted(_currentPurchase);
        _currentPurchase = null;
    }

    private void HandleReceiptVerificationFailed(string error)
    {
        RaiseReceiptValidationFailed(error);
        _currentPurchase = null;
    }
    #endregion

    public ObmeLorIAPController()
    {
        _receiptValidator.ReceiptValidationSucceeded += HandleReceiptVerificationCompleted;
        _receiptValidator.ReceiptValidationFailed += HandleReceiptVerificationFailed;

        // Callbacks are subscribed before init, so the billing-supported event that sets the
        // readiness flags has a handler when init reports back.
        SubscribeToGoogleCallbacks();
        InitializeGoogleIAB();
    }
    #region subscribe/init
    private void SubscribeToIosCallbacks()
    {
    }

    private void SubscribeToGoogleCallbacks()
    {
        Prime31.GoogleIABManager.billingSupportedEvent += HandleGoogleBillingSupportedEvent;
        Prime31.GoogleIABManager.queryInventorySucceededEvent += HandleGoogleQueryInventorySucceededEvent;
        Prime31.GoogleIABManager.queryInventoryFailedEvent += HandleGoogleQueryInventoryFailedEvent;
        Prime31.GoogleIABManager.consumePurchaseSucceededEvent += HandleGoogleConsumePurchaseSucceededEvent;

        // Receipts that await verification go to VerifyReceipt, which logs analytics and then
        // hands them to the network validator.
        Prime31.GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += VerifyReceipt;
        Prime31.GoogleIABManager.purchaseSucceededEvent += HandleGooglePurchaseSucceeded;
        Prime31.GoogleIABManager.purchaseFailedEvent += HandleGooglePurchaseFailed;
    }

    private void InitializeGoogleIAB()
    {
        Prime31.GoogleIAB.init(GenerateAndroidPublicLicenseKey());
    }

    /// <summary>
    /// Releases the billing service binding when the garbage collector finalizes the controller.
    /// </summary>
    ~ObmeLorIAPController()
    {
        Prime31.GoogleIAB.unbindService();
    }
    #endregion

    /// <summary>
    /// Call this when setting the similar settings to start the initialization for the IAPManager.
    /// For google play, this funciton can be called before asking for the public key, which will delay the inventory list to be fetched
    /// </summary>
    public void PopulateWithStoreItems(List<IapStoreItem> storeItems)
    {   
        // An empty list is only warned about; the inventory query still runs, with no ids.
        if(storeItems.Count == 0)
        {
            Debug.LogWarning("Store items count is 0. ObmeLorIAPController will not have any available products");
        }

        // Two items that share a GameItemId make Dictionary.Add throw. The catch then logs and
        // returns before querying, leaving _productIds partly filled and the dictionary holding
        // only the items added so far.
        try
        {
            _productIds = new string[storeItems.Count];
            _storeItemsById.Clear();
            for (int i = 0; i < storeItems.Count; i++)
            {
                _productIds[i] = storeItems[i].Profile.GameItemId;
                _storeItemsById.Add(storeItems[i].Profile.GameItemId, storeItems[i]);
            }
        }
        catch(Exception e)
        {
            Debug.LogError("Trying to populate ObmeLorIAPController encountered an exception");
            Debug.LogException(e);
            return;
        }
        
        // Prices arrive later in HandleGoogleQueryInventorySucceededEvent, or an error arrives in
        // the failed handler.
        Prime31.GoogleIAB.queryInventory(_productIds);
    }

    public void PurchaseProduct(string productId)
    {
        // When billing is not ready, failure is raised with the product id as its message.
        if (!CanMakePurchase)
        {
            Logger.Error("Cannot make purchases.");
            RaiseInAppPurchaseFailed(productId);
            return;
        }

        // An unknown id returns without raising an event and leaves _currentPurchase unchanged.
        if (_storeItemsById.ContainsKey(productId))
        {
            _currentPurchase = _storeItemsById[productId];
        }
        else
        {
            Debug.LogError("Could not find IapStoreItem for product id " + productId + " Cancelling purchase.");
            return;
        }

        Debug.Log("Purchasing product from IAPController for " + productId);

        // The id must also be in the SKU list from the last query; if it is not, the method
        // returns with _currentPurchase already set and raises no event.
        if(!_googleProductInfoList.Cast<Prime31.GoogleSkuInfo>().Any(x => x.productId == productId))
        {
            Debug.LogError(productId + " not found in local cache of Google Products. Aborting.");
            return;
        }
        
        Prime31.GoogleIAB.purchaseProduct(productId);
    }

    /// <summary>
    /// Takes the first real-currency price, which after an inventory query is the single Google
    /// price in hundredths; with no prices, FirstOrDefault gives a null key and a zero amount.
    /// </summary>
    private void VerifyReceipt(string JsonReceipt, string signature)
    {
        //send an analytics event ahead of time to inform GA what device this item was purchased on.
        //that way if Google cannot handle one of our payment methods, but we can, we can figure out which methods
        //those are. This is similar to HandleConsumablePurchaseRequest from PlayFabIAPController.
        KeyValuePair<string, uint> purchaseItem = _currentPurchase.RealCurrencyPrices.FirstOrDefault();
        GameAnalyticsSDK.GameAnalytics.NewBusinessEventGooglePlay(purchaseItem.Key, (int)purchaseItem.Value, _currentPurchase.Profile.Type.ToString(),
                                                                  _currentPurchase.Profile.GameItemId, "IAPMenu", JsonReceipt, signature);

        // The validator's result events lead back to HandleReceiptVerificationCompleted or
        // HandleReceiptVerificationFailed.
        _receiptValidator.ValidateReceipt(JsonReceipt, signature);
    }

    #region Google methods
    private string GenerateAndroidPublicLicenseKey()
    {
        string base64EncodedPublicKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
        return base64EncodedPublicKey;
    }

    private void HandleGoogleBillingSupportedEvent()
    {
        // The plugin's own signature check is turned off; receipts and signatures go to the
        // network validator through VerifyReceipt.
        Prime31.GoogleIAB.setAutoVerifySignatures(false);

        _initialized = true;
        _canMakePurchases = true;
    }

    private void HandleGoogleQueryInventorySucceededEvent(List<Prime31.GooglePurchase> purchases, List<Prime31.GoogleSkuInfo> skus)
    {
        // Cached for PurchaseProduct's check that a product id is sold on Google.
        _googleProductInfoList = skus;
        
        List<string> removeStoreItemById = new List<string>();

        foreach(string key in _storeItemsById.Keys)
        {
            // Any exception while pricing an item queues its key for removal. Keys are removed
            // after the loop because a Dictionary cannot change while its Keys are being
            // enumerated.
            try
            {
                Prime31.GoogleSkuInfo skuInfo = skus.Find(delegate(Prime31.GoogleSkuInfo x) { return x.productId == key; });
                _storeItemsById[key].RealCurrencyPrices.Clear();
                // Micros are millionths of the currency unit, so multiplying by 0.0001 gives
                // hundredths: 4990000 micros becomes 499. The cast to uint drops any fraction.
                uint convertedGooglePriceMicros = (uint)(skuInfo.priceAmountMicros*0.0001);
                // Prices are replaced so each item holds only the Google currency code and amount.
                _storeItemsById[key].RealCurrencyPrices.Add(skuInfo.priceCurrencyCode, convertedGooglePriceMicros);
                _storeItemsById[key].FormattedPrice = skuInfo.price;
            }
            catch(Exception e)
            {
                Debug.LogException(e);
                removeStoreItemById.Add(key);
            }
        }
        //clear any items we couldnt parse from the web/ our own IAP data
        for (int i = 0; i < removeStoreItemById.Count; i++)
        {
            _storeItemsById.Remove(removeStoreItemById[i]);
        }

        //Consume all remaining purchases (e.g. app doesnt have playerdata or something)
        if(LoginManager.IsLoggedIn)
        {
            List<string> productIdToConsume = new List<string>();

            for (int i = 0; i < purchases.Count; i++)
            {
                //this throws an exception when we have extra purchases that arent registered in our profiles, which we do have from the json..
                //it can safely be caught and ignored.
                try
                {
                    InAppPurchaseProfile purchaseProfile = ProfileManager.Instance.InAppPurchases[purchases[i].productId];
                    if (purchaseProfile.IsConsumable)
                    {
                        productIdToConsume.Add(purchases[i].productId);
                    }
                }
                catch
                {

                }
            }

            if(productIdToConsume.Count > 0)
            {
                Prime31.GoogleIAB.consumeProducts(productIdToConsume.ToArray());
            }

        }

        // Listeners receive a new list of the remaining items, so changing it does not touch the
        // dictionary.
        RaiseVerifiedStoreItemsFetchSucceeded(new List<IapStoreItem>(_storeItemsById.Values));
    }

    private void HandleGoogleQueryInventoryFailedEvent(string error)
    {
        // Only _canMakePurchases is cleared; _initialized stays true.
        _canMakePurchases = false;
        RaiseVerifiedStoreItemsFetchFailed(error);
        Debug.LogError("Querying inventory failed with error " + error);
    }

    private void HandleGoogleConsumePurchaseSucceededEvent(Prime31.GooglePurchase googlePurchase)
    {
        // Completion is reported for _currentPurchase; the googlePurchase argument is not used.
        RaiseInAppPurchaseCompleted(_currentPurchase);
    }

    private void HandleGooglePurchaseSucceeded(Prime31.GooglePurchase googlePurchase)
    {
        try
        {
            // Consumables are consumed first, and their completion comes from the consume
            // callback. Non-consumables complete at once. A lookup exception, such as an id
            // missing from InAppPurchases, still raises completion.
            InAppPurchaseProfile purchaseProfile = ProfileManager.Instance.InAppPurchases[googlePurchase.productId];

            if (purchaseProfile.IsConsumable)
            {
                Prime31.GoogleIAB.consumeProduct(googlePurchase.productId);
            }
            else
            {
                RaiseInAppPurchaseCompleted(_currentPurchase);
            }
        }
        catch(Exception e)
        {
            Debug.LogError("The following exception happened when trying to consume product " + googlePurchase.productId + " ");
            Debug.LogException(e);
            RaiseInAppPurchaseCompleted(_currentPurchase);
        }
    }

    private void HandleGooglePurchaseFailed(string result, int response)
    {
        // Only the result text is passed on; the numeric response code is dropped.
        RaiseInAppPurchaseFailed(result);
    }
    #endregion
}
