using System;
using System.Globalization;
using System.Linq;

/// <summary>
/// Remembers on the device when the player last bought something with real money and how much
/// was spent on such purchases, for the ad rules. It counts every in-app purchase that succeeds
/// once it exists.
/// </summary>
public class PurchaseTracker
{
    private static PurchaseTracker _instance;

    private PersistentString _lastPurchaseDateTime = new PersistentString("LastPurchaseDateTime", string.Empty);
    private PersistentFloat _purchasesTotal = new PersistentFloat("PurchasesTotal", 0f);

    private PurchaseTracker()
    {
        InAppPurchaseManager.PurchaseSucceeded += HandlePurchaseSucceeded;
    }

    public static PurchaseTracker Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PurchaseTracker();
            }
            return _instance;
        }
    }

    /// <summary>
    /// In UTC; null while no purchase was made.
    /// </summary>
    public DateTime? LastPurchaseDateTime
    {
        get
        {
            if (string.IsNullOrEmpty(_lastPurchaseDateTime.Value))
            {
                return null;
            }
            return DateTime.Parse(_lastPurchaseDateTime.Value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }
    }

    public float PurchasesTotal
    {
        get { return _purchasesTotal.Value; }
    }

    private void HandlePurchaseSucceeded(IapStoreItem storeItem)
    {
        _lastPurchaseDateTime.Value = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
        // The store's prices are in hundredths of the currency.
        _purchasesTotal.Value = _purchasesTotal.Value + storeItem.RealCurrencyPrices.Values.FirstOrDefault() / 100f;
    }
}
