using System.Reflection;
using PlayFab.Internal;
using UnityEngine;
using Xunit;

/// <summary>
/// The PlayFab side of the game through its own managers: device-id login (LoginManager/PlayFabLogin),
/// the catalog loaded into ProfileManager through GameItemManager, and virtual-currency purchases
/// through PurchasingManager, all answered by the in-process title backend.
/// </summary>
public class PlayFabTests
{
    private const float TIMEOUT_SECONDS = TestGame.TIMEOUT_SECONDS;

    /// <summary>
    /// Starts the managers the login and purchase path uses, logs in with the device id and runs
    /// frames until the catalog has reached the profiles and the currency balances are known.
    /// </summary>
    private static void LogInAndLoadCatalog()
    {
        TestGame.Reset();

        CloudCodeManager.Init();
        LoginManager.Init();
        UserManager.Init();
        NewUserSetupManager.Init();
        GameItemManager.Instance.Init();
        UserInventoryManager.Init();
        CurrencyManager.Init();
        PurchasingManager.Init();

        bool loggedIn = false;
        System.Action<string> onLogin = id => loggedIn = true;
        LoginManager.UserLoginSucceeded += onLogin;
        LoginManager.LoginSeamlessly();

        bool loaded = EngineHost.RunUntil(() => loggedIn
            && GameItemManager.Instance.AllGameItems.Count > 0
            && ProfileManager.Instance.GetWeaponProfile("wp0Shotgun") != null
            && CurrencyManager.AmountOfCurrency(Enums.CurrencyType.SoftCurrency) > 0, TIMEOUT_SECONDS);
        LoginManager.UserLoginSucceeded -= onLogin;

        Assert.True(loaded, "login, catalog and balances did not all arrive");
        Assert.True(LoginManager.IsLoggedIn);
    }

    [Fact]
    public void BuyingWithVirtualCurrencyTakesThePriceAndGrantsTheItem()
    {
        LogInAndLoadCatalog();
        Assert.NotNull(ProfileManager.Instance.GetPlayerProfile("oliver"));
        uint price = ProfileManager.Instance.GetWeaponProfile("wp0Shotgun").Cost[Enums.CurrencyType.SoftCurrency];
        int before = CurrencyManager.AmountOfCurrency(Enums.CurrencyType.SoftCurrency);
        Assert.False(UserInventoryManager.HasGameItem("wp0Shotgun"));

        string bought = null;
        System.Action<string, Enums.CurrencyType> onBought = (id, currency) => bought = id;
        PurchasingManager.PurchaseGameItemSucceeded += onBought;
        PurchasingManager.PurchaseGameItem("wp0Shotgun", Enums.CurrencyType.SoftCurrency);
        bool done = EngineHost.RunUntil(() => bought != null
            && CurrencyManager.AmountOfCurrency(Enums.CurrencyType.SoftCurrency) != before, TIMEOUT_SECONDS);
        PurchasingManager.PurchaseGameItemSucceeded -= onBought;

        Assert.True(done, "the purchase was not confirmed");
        Assert.Equal("wp0Shotgun", bought);
        Assert.Equal(before - (int)price, CurrencyManager.AmountOfCurrency(Enums.CurrencyType.SoftCurrency));
        Assert.True(UserInventoryManager.HasGameItem("wp0Shotgun"));
    }

    [Fact]
    public void PurchaseIsRefusedWhenTheBalanceFallsShort()
    {
        LogInAndLoadCatalog();
        uint price = ProfileManager.Instance.GetPlayerProfile("astoria").Cost[Enums.CurrencyType.SoftCurrency];
        int before = CurrencyManager.AmountOfCurrency(Enums.CurrencyType.SoftCurrency);
        Assert.True(before < price);

        string error = null;
        System.Action<string> onFailed = message => error = message;
        PurchasingManager.PurchaseGameItemFailed += onFailed;
        PurchasingManager.PurchaseGameItem("astoria", Enums.CurrencyType.SoftCurrency);
        bool refused = EngineHost.RunUntil(() => error != null, TIMEOUT_SECONDS);
        PurchasingManager.PurchaseGameItemFailed -= onFailed;

        Assert.True(refused, "the purchase was not refused");
        Assert.Equal("Insufficient funds", error);
        EngineHost.Step(5);
        Assert.Equal(before, CurrencyManager.AmountOfCurrency(Enums.CurrencyType.SoftCurrency));
        Assert.False(UserInventoryManager.HasGameItem("astoria"));
    }
}
