using System.Collections.Generic;
using PlayFab.ClientModels;
using Prime31;
using UnityEngine;
using Xunit;

/// <summary>
/// The plug-in stand-ins as the game's own code meets them: the Google Play billing stand-in answering
/// unpaid to ObmeLorIAPController's purchase, and the bad-word list refusing a name in NameChecker.
/// </summary>
public class PluginTests
{
    private const string PRODUCT_ID = "iapGemsSmall";

    [Fact]
    public void BillingAnswersUnpaidToTheIapControllersPurchase()
    {
        // The in-app purchase profile comes from the catalog, loaded at the login.
        TestGame.LogInAsGuest();
        Assert.NotNull(ProfileManager.Instance.GetProfile<InAppPurchaseProfile>(PRODUCT_ID));

        GoogleIAB.TestSkuInfos.Clear();
        GoogleIAB.TestSkuInfos.Add(new GoogleSkuInfo { productId = PRODUCT_ID, price = "$0.99", priceAmountMicros = 990000, priceCurrencyCode = "USD" });

        var controller = new ObmeLorIAPController();
        List<IapStoreItem> verified = null;
        string failed = null;
        bool completed = false;
        controller.VerifiedStoreItemsFetchSucceeded += items => verified = items;
        controller.InAppPurchaseFailed += result => failed = result;
        controller.InAppPurchaseCompleted += item => completed = true;

        controller.PopulateWithStoreItems(new List<IapStoreItem> { new IapStoreItem(new StoreItem { ItemId = PRODUCT_ID }) });
        Assert.NotNull(verified);
        Assert.Equal("$0.99", Assert.Single(verified).FormattedPrice);

        controller.PurchaseProduct(PRODUCT_ID);
        EngineHost.Step(5);

        Assert.NotNull(failed);
        Assert.Contains("not paid", failed);
        Assert.False(completed);
        GoogleIAB.TestSkuInfos.Clear();
    }

    [Fact]
    public void NameCheckerRefusesANameTheWordListHolds()
    {
        Assert.True(NameChecker.UsernameFailsChecks("Big  Shit", true));
        Assert.Equal("Inapproprate Username.", NameChecker.NameError);

        Assert.False(NameChecker.UsernameFailsChecks("Big Ship", true));
        Assert.Equal(string.Empty, NameChecker.NameError);
    }
}
