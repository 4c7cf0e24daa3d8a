// Stand-in for Prime31's Google Play In-App Billing plug-in (GoogleIAB, GoogleIABManager, GooglePurchase,
// GoogleSkuInfo). There is no Play store here: billing is supported, the inventory holds no purchase and lists
// only SKU infos a test registered, and a purchase answers unpaid through purchaseFailedEvent. Only a test's
// own call (GoogleIAB.TestCompletePurchase) makes a purchase succeed; the PlayFab stand-in still refuses its
// receipt unless the test has also set PlayFabBackend.GooglePlayPurchasesPaid.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public class GooglePurchase
    {
        public string productId { get; set; }
    }

    public class GoogleSkuInfo
    {
        public string productId { get; set; }
        public string price { get; set; }
        public long priceAmountMicros { get; set; }
        public string priceCurrencyCode { get; set; }
    }

    public static class GoogleIABManager
    {
        public static event Action billingSupportedEvent;
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
        public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
        public static event Action<GooglePurchase> purchaseSucceededEvent;
        public static event Action<string, int> purchaseFailedEvent;

        internal static void RaiseBillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
        internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus); }
        internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(purchase); }
        internal static void RaisePurchaseCompleteAwaitingVerification(string json, string signature) { if (purchaseCompleteAwaitingVerificationEvent != null) purchaseCompleteAwaitingVerificationEvent(json, signature); }
        internal static void RaisePurchaseSucceeded(GooglePurchase purchase) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase); }
        internal static void RaisePurchaseFailed(string message, int response) { if (purchaseFailedEvent != null) purchaseFailedEvent(message, response); }
    }

    public static class GoogleIAB
    {
        /// <summary>Google Play's BILLING_RESPONSE_RESULT_USER_CANCELED: nobody paid.</summary>
        private const int RESPONSE_USER_CANCELED = 1;

        /// <summary>SKU infos the store knows; only tests add to it.</summary>
        public static readonly List<GoogleSkuInfo> TestSkuInfos = new List<GoogleSkuInfo>();

        private static readonly Dictionary<string, GooglePurchase> _ownedPurchases = new Dictionary<string, GooglePurchase>();

        public static void init(string publicKey)
        {
            GoogleIABManager.RaiseBillingSupported();
        }

        public static void unbindService()
        {
        }

        public static void setAutoVerifySignatures(bool shouldVerify)
        {
        }

        public static void queryInventory(string[] skus)
        {
            var skuInfos = TestSkuInfos.FindAll(sku => Array.IndexOf(skus, sku.productId) >= 0);
            GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(), skuInfos);
        }

        public static void purchaseProduct(string sku)
        {
            GoogleIABManager.RaisePurchaseFailed("Purchase of " + sku + " was not paid: no Google Play store on this device", RESPONSE_USER_CANCELED);
        }

        public static void consumeProduct(string sku)
        {
            GooglePurchase purchase;
            if (_ownedPurchases.TryGetValue(sku, out purchase))
            {
                _ownedPurchases.Remove(sku);
                GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase);
            }
        }

        public static void consumeProducts(string[] skus)
        {
            foreach (string sku in skus)
            {
                consumeProduct(sku);
            }
        }

        /// <summary>Tests only: completes a purchase of the product as if it had been paid.</summary>
        public static void TestCompletePurchase(string sku)
        {
            var purchase = new GooglePurchase { productId = sku };
            _ownedPurchases[sku] = purchase;
            GoogleIABManager.RaisePurchaseCompleteAwaitingVerification("{\"productId\":\"" + sku + "\"}", "test");
            GoogleIABManager.RaisePurchaseSucceeded(purchase);
        }
    }
}
