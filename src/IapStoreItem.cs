using System.Collections.Generic;
using PlayFab.ClientModels;

/// <summary>
/// An item of the real-money store: the in-app purchase profile of the store's item and its
/// prices by currency code. The app store's own price and its display text replace these once
/// the store has confirmed the product.
/// </summary>
public class IapStoreItem
{
    public IapStoreItem(StoreItem storeItem)
    {
        Profile = ProfileManager.Instance.GetProfile<InAppPurchaseProfile>(storeItem.ItemId);
        RealCurrencyPrices = storeItem.RealCurrencyPrices != null
            ? new Dictionary<string, uint>(storeItem.RealCurrencyPrices)
            : new Dictionary<string, uint>();
    }

    public InAppPurchaseProfile Profile { get; private set; }

    public Dictionary<string, uint> RealCurrencyPrices { get; private set; }

    /// <summary>
    /// The price as the app store shows it, e.g. "$0.99".
    /// </summary>
    public string FormattedPrice { get; set; }
}
