/*
 * Connects a network store-item fetcher and an in-app purchase controller and republishes their
 * results as static events. Init must run first, or nothing is relayed; it removes each handler
 * before adding it, so calling it again does not double the handlers. PopulateIapStore fetches
 * items, passes them to the controller, and lets the controller's verified list flow out through
 * VerifiedStoreItemsFetchSucceeded. MakePurchase hands a product id to the controller. A purchase
 * counts as successful only after receipt validation, while a cancellation, a store failure or a
 * failed validation all raise PurchaseFailed.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public static class InAppPurchaseManager
{
    /// <summary>
    /// Both collaborators are created by static initializers, so they exist before Init subscribes
    /// to them.
    /// </summary>
    private static ObmeLorIAPController _iapController = new ObmeLorIAPController();
    private static NetworkIapStoreItemFetcher _storeItemFetcher = new PlayfabIapStoreItemFetcher();

    /// <summary>
    /// Raised only after the receipt is validated, never on the store's own completion callback.
    /// </summary>
    public static event Action<IapStoreItem> PurchaseSucceeded;
    public static event Action PurchaseFailed;
    public static event Action<List<IapStoreItem>> VerifiedStoreItemsFetchSucceeded;
    public static event Action<string> VerifiedStoreItemsFetchFailed;

    public static void Init ()
    {
        SubscribeToStoreItemFetcher();
        SubscribeToIapController();
    }

    private static void SubscribeToStoreItemFetcher ()
    {
        _storeItemFetcher.StoreItemsFetchSucceeded -= HandleStoreItemsFetchSucceeded;
        _storeItemFetcher.StoreItemsFetchFailed -= HandleStoreItemsFetchFailed;

        _storeItemFetcher.StoreItemsFetchSucceeded += HandleStoreItemsFetchSucceeded;
        _storeItemFetcher.StoreItemsFetchFailed += HandleStoreItemsFetchFailed;
    }

    private static void SubscribeToIapController ()
    {
        _iapController.InAppPurchaseCancelled -= HandleInAppPurchaseCancelled;
        _iapController.InAppPurchaseFailed -= HandleInAppPurchaseFailed;
        _iapController.InAppPurchaseRestored -= HandleInAppPurchaseRestored;
        _iapController.InAppPurchaseCompleted -= HandleInAppPurchaseComplete;
        _iapController.VerifiedStoreItemsFetchSucceeded -= RaiseVerifiedStoreItemsFetchSucceeded;
        _iapController.VerifiedStoreItemsFetchFailed -= RaiseVerifiedStoreItemsFetchFailed;
        _iapController.ReceiptValidationCompleted -= HandleReceiptValidationCompleted;
        _iapController.ReceiptValidationFailed -= HandleReceiptValidationFailed;

        _iapController.InAppPurchaseCancelled += HandleInAppPurchaseCancelled;
        _iapController.InAppPurchaseFailed += HandleInAppPurchaseFailed;
        _iapController.InAppPurchaseRestored += HandleInAppPurchaseRestored;
        _iapController.InAppPurchaseCompleted += HandleInAppPurchaseComplete;
        _iapController.VerifiedStoreItemsFetchSucceeded += RaiseVerifiedStoreItemsFetchSucceeded;
        _iapController.VerifiedStoreItemsFetchFailed += RaiseVerifiedStoreItemsFetchFailed;
        _iapController.ReceiptValidationCompleted += HandleReceiptValidationCompleted;
        _iapController.ReceiptValidationFailed += HandleReceiptValidationFailed;
    }

    private static void HandleStoreItemsFetchSucceeded (List<IapStoreItem> storeItems)
    {
        // Fetched items are not published directly; the controller receives them and reports the
        // verified list through its own events.
        _iapController.PopulateWithStoreItems(storeItems);
    }

    /// <summary>
    /// A fetch failure is surfaced through the same VerifiedStoreItemsFetchFailed event as a
    /// failure in the controller's verification, so subscribers handle one failure path.
    /// </summary>
    private static void HandleStoreItemsFetchFailed (string error)
    {
        RaiseVerifiedStoreItemsFetchFailed(error);
        Debug.LogError("Error fetching store items from network " + error);
    }

    private static void RaiseVerifiedStoreItemsFetchFailed (string error)
    {
        if (VerifiedStoreItemsFetchFailed != null)
        {
            VerifiedStoreItemsFetchFailed(error);
        }
    }

    private static void HandleInAppPurchaseCancelled ()
    {
        // A cancellation shows no popup, unlike a store failure or a validation failure.
        RaisePurchaseFailed();
    }

    private static void HandleInAppPurchaseFailed (string productId)
    {
        UIConfirmMenu.CreateErrorPopup("The transaction has been cancelled or failed.", null, "Ok");
        RaisePurchaseFailed();
    }

    private static void RaisePurchaseFailed ()
    {
        if (PurchaseFailed != null)
        {
            PurchaseFailed();
        }
    }

    private static void HandleInAppPurchaseRestored (string productId, string json)
    {
        Logger.Debug("InAppPurchaseRestored: " + json);
    }

    /// <summary>
    /// Only logs; granting and notifying wait for HandleReceiptValidationCompleted.
    /// </summary>
    private static void HandleInAppPurchaseComplete (IapStoreItem storeItem)
    {
        Debug.Log("InAppPurchaseCompleted: " + storeItem.Profile.GameItemId);
    }
       
    private static void RaiseVerifiedStoreItemsFetchSucceeded (List<IapStoreItem> storeItems)
    {
        if (VerifiedStoreItemsFetchSucceeded != null)
        {
            VerifiedStoreItemsFetchSucceeded(storeItems);
        }
    }

    private static void HandleReceiptValidationCompleted (IapStoreItem storeItem)
    {
        // The congratulation popup is shown before subscribers hear PurchaseSucceeded.
        FinishVerifiedPurchase(storeItem);

        if (PurchaseSucceeded != null)
        {
            PurchaseSucceeded(storeItem);
        }
    }

    private static void FinishVerifiedPurchase (IapStoreItem storeItem)
    {
        UIConfirmMenu.CreateInfoPopup("Congratulations! You have received " + storeItem.Profile.Description, null, "Ok");
    }

    private static void HandleReceiptValidationFailed (string productId)
    {
        UIConfirmMenu.CreateErrorPopup("There was an issue verifying your purchase.", null, "Ok");
        RaisePurchaseFailed();
    }

    public static void PopulateIapStore ()
    {
        _storeItemFetcher.FetchStoreItems();
    }

    public static void MakePurchase (string productID)
    {
        // Purchases are refused while logged out, with only a log error and no PurchaseFailed
        // event. A null or empty product id is ignored silently.
        if (!LoginManager.IsLoggedIn)
        {
            Debug.LogError("Cannot make IAP, must be logged in!");
            return;
        }

        if (!string.IsNullOrEmpty(productID))
        {
            _iapController.PurchaseProduct(productID);
        }
    }
}
