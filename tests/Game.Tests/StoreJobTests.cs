using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PlayFab.Internal;
using UnityEngine;
using UnityEngine.UI;
using ObmeLor.Common;
using Xunit;

/// <summary>
/// The store jobs through the game's own code after a guest login: currency balances (E1), buying with
/// virtual currency through the purchase popup (E2), the chest store page's free chest (E5), buying a
/// chest (E6), opening one (E7), using a consumable (E9), the analytics events (L1) and the chest
/// reminders (L5). The UI is built as the game's prefabs held it: plain placeholders with the components
/// and references the scripts look up.
/// </summary>
public class StoreJobTests
{
    private const float TIMEOUT = TestGame.TIMEOUT_SECONDS;

    #region Placeholders and helpers

    private static T GetField<T>(object target, string name)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null)
            {
                return (T)f.GetValue(target);
            }
        }
        throw new MissingFieldException(target.GetType().Name, name);
    }

    private static T Child<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go.AddComponent<T>();
    }

    /// <summary>A script on a new object in the scene, its references set before it wakes.</summary>
    private static T SceneObject<T>(string name, Action<GameObject, T> wire) where T : MonoBehaviour
    {
        var go = new GameObject(name);
        go.SetActive(false);
        T script = go.AddComponent<T>();
        wire(go, script);
        go.SetActive(true);
        return script;
    }

    /// <summary>A prefab under Resources: the object leaves the scene, then gets its script and references.</summary>
    private static T Prefab<T>(string path, Action<GameObject, T> wire) where T : MonoBehaviour
    {
        var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
        EngineHost.AddResource(path, go);
        T script = go.AddComponent<T>();
        wire(go, script);
        return script;
    }

    /// <summary>The generic error and info popups UIConfirmMenu shows: a message and an accept button.</summary>
    private static void AddConfirmPopupPrefabs()
    {
        foreach (string path in new[] { "GUI/UI_GenericErrorPopup", "GUI/UI_GenericInfoPopup" })
        {
            Prefab<UIConfirmMenu>(path, (go, menu) =>
            {
                TestGame.SetField(menu, "_messageText", Child<Text>(go, "Message"));
                TestGame.SetField(menu, "_acceptButton", Child<Button>(go, "Accept"));
            });
        }
    }

    /// <summary>The chest popup with its buttons and labels, the chest models and the gold bag model.</summary>
    private static void AddOpenChestPrefabs()
    {
        Prefab<UIOpenChestPopup>("GUI/UI_OpenChestPopup", (go, popup) =>
        {
            TestGame.SetField(popup, "_2dImage", Child<Image>(go, "Reward2D"));
            TestGame.SetField(popup, "_3dAnchor", Child<Transform>(go, "Anchor3D"));
            TestGame.SetField(popup, "_okayButton", Child<Button>(go, "Okay"));
            TestGame.SetField(popup, "_openButton", Child<Button>(go, "Open"));
            TestGame.SetField(popup, "_rewardDescription", Child<Text>(go, "RewardDescription"));
            TestGame.SetField(popup, "_tapToOpen", Child<Transform>(go, "TapToOpen").gameObject);
            TestGame.SetField(popup, "_glow", Child<Transform>(go, "Glow"));
            // Hidden until the chest is opened.
            foreach (string hidden in new[] { "Reward2D", "Okay", "RewardDescription", "Glow" })
            {
                go.transform.Find(hidden).gameObject.SetActive(false);
            }
        });
        foreach (string chest in Enum.GetNames(typeof(Enums.ChestType)))
        {
            var model = new GameObject(chest);
            model.AddComponent<Animation>();
            EngineHost.AddResource("MenuObjects/Chest/" + chest, model);
        }
        EngineHost.AddResource("MenuObjects/CurrencyBagMed", new GameObject("CurrencyBagMed"));
    }

    /// <summary>The purchase confirmation popup and the cost button it makes one of per currency.</summary>
    private static void AddPurchasePopupPrefabs()
    {
        UIBuyPopupButton buyButton = Prefab<UIBuyPopupButton>("GUI/UI_BuyPopupButton", (go, button) =>
        {
            TestGame.SetField(button, "_button", go.AddComponent<Button>());
            TestGame.SetField(button, "_costText", Child<Text>(go, "Cost"));
            TestGame.SetField(button, "_currencyIcon", Child<Image>(go, "Icon"));
        });
        Prefab<UIPurchaseConfirmationPopup>("GUI/UI_PurchaseConfirmationPopup", (go, popup) =>
        {
            TestGame.SetField(popup, "_itemName", Child<Text>(go, "Name"));
            TestGame.SetField(popup, "_description", Child<Text>(go, "Description"));
            TestGame.SetField(popup, "_itemIcon", Child<Image>(go, "Icon"));
            TestGame.SetField(popup, "_buyButtonPrefab", buyButton);
            TestGame.SetField(popup, "_buyButtonParent", Child<Transform>(go, "Buttons"));
        });
    }

    /// <summary>The store page of one chest type as the IAP menu held it.</summary>
    private static UIChestIAPPage ChestPage(Enums.ChestType type)
    {
        return SceneObject<UIChestIAPPage>(type + "ChestPage", (go, page) =>
        {
            TestGame.SetField(page, "_chestType", type);
            TestGame.SetField(page, "_defaultTimerTitle", "Next free chest in");
            TestGame.SetField(page, "_availableChestTitle", "Chest available!");
            TestGame.SetField(page, "_buyButton", Child<Button>(go, "Buy"));
            TestGame.SetField(page, "_priceText", Child<Text>(go, "Price"));
            TestGame.SetField(page, "_titleText", Child<Text>(go, "Title"));
            TestGame.SetField(page, "_descriptionText", Child<Text>(go, "Description"));
            TestGame.SetField(page, "_timerTitleText", Child<Text>(go, "TimerTitle"));
            var timer = new GameObject("Timer");
            timer.transform.SetParent(go.transform);
            TestGame.SetField(page, "_timerText", Child<Text>(timer, "TimerText"));
            TestGame.SetField(page, "_timer", timer);
        });
    }

    private static string Text(object script, string field)
    {
        return GetField<Text>(script, field).text;
    }

    private static void Press(object script, string buttonField)
    {
        GetField<Button>(script, buttonField).onClick.Invoke();
    }

    private static List<UIConfirmMenu> Popups()
    {
        return UnityEngine.Object.FindObjectsOfType<UIConfirmMenu>().ToList();
    }

    private static UIConfirmMenu PopupSaying(string message)
    {
        return Popups().FirstOrDefault(p => Text(p, "_messageText") == message);
    }

    /// <summary>The title grants the logged-in player some of a virtual currency (server-side setup).</summary>
    private static void GrantOnServer(string currencyCode, int amount)
    {
        const BindingFlags flags = BindingFlags.Static | BindingFlags.NonPublic;
        object account = typeof(PlayFabBackend).GetMethod("GetAccount", flags).Invoke(null, new object[] { UserManager.CurrentUser.UserId });
        typeof(PlayFabBackend).GetMethod("AddCurrency", flags).Invoke(null, new[] { account, currencyCode, (object)amount });
    }

    private static void LogIn()
    {
        TestGame.LogInAsGuest();
        AddConfirmPopupPrefabs();
        AddOpenChestPrefabs();
        AddPurchasePopupPrefabs();
        // Lets the fetches the login set off finish.
        EngineHost.RunFor(2f);
    }

    /// <summary>Claims the page's free chest and closes the chest popup once its reward shows.</summary>
    private static void ClaimFreeChest(UIChestIAPPage page, string reward)
    {
        Press(page, "_buyButton");
        UIOpenChestPopup popup = null;
        Assert.True(EngineHost.RunUntil(() => (popup = UnityEngine.Object.FindObjectOfType<UIOpenChestPopup>()) != null
            && Text(popup, "_rewardDescription") == reward, TIMEOUT), "the free chest was not opened");
        Press(popup, "_okayButton");
        EngineHost.Step(2);
    }

    /// <summary>What the game wrote to the log (the GameAnalytics stand-in logs each event) while the action ran.</summary>
    private static string Log(Action action)
    {
        System.IO.TextWriter console = Console.Out;
        var log = new System.IO.StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }

    private static int Count(string text, string part)
    {
        return text.Split('\n').Count(line => line.TrimEnd() == part);
    }

    #endregion

    [Fact]
    public void CurrencyBarShowsBalancesAndOnlyChangedCurrenciesAreReported()
    {
        LogIn();
        UICurrencyBar bar = SceneObject<UICurrencyBar>("CurrencyBar", (go, b) =>
        {
            TestGame.SetField(b, "_hardCurrencyText", Child<Text>(go, "Gems"));
            TestGame.SetField(b, "_softCurrencyText", Child<Text>(go, "Gold"));
        });
        Assert.Equal("50", Text(bar, "_hardCurrencyText"));
        Assert.Equal("2000", Text(bar, "_softCurrencyText"));

        var updates = new List<string>();
        Action<Enums.CurrencyType, int> onUpdated = (type, amount) => updates.Add(type + "=" + amount);
        CurrencyManager.CurrencyUpdated += onUpdated;
        try
        {
            // The purchase is followed by an inventory fetch that brings every balance; only gold changed.
            PurchasingManager.PurchaseGameItem("commonChest", Enums.CurrencyType.SoftCurrency);
            Assert.True(EngineHost.RunUntil(() => updates.Count > 0, TIMEOUT), "no balance update");
            EngineHost.RunFor(1f);
        }
        finally
        {
            CurrencyManager.CurrencyUpdated -= onUpdated;
        }

        Assert.Equal(new[] { "SoftCurrency=1500" }, updates);
        Assert.Equal("1500", Text(bar, "_softCurrencyText"));
        Assert.Equal("50", Text(bar, "_hardCurrencyText"));
    }

    [Fact]
    public void FreeChestIsClaimedOpenedAndItsTimerRestarts()
    {
        LogIn();
        UIChestIAPPage page = ChestPage(Enums.ChestType.Common);
        Assert.Equal("FREE", Text(page, "_priceText"));
        Assert.Equal("Chest available!", Text(page, "_timerTitleText"));
        Assert.Equal("Common Chest", Text(page, "_titleText"));
        Assert.False(GetField<GameObject>(page, "_timer").activeSelf);

        Press(page, "_buyButton");
        UIOpenChestPopup popup = null;
        Assert.True(EngineHost.RunUntil(() => (popup = UnityEngine.Object.FindObjectOfType<UIOpenChestPopup>()) != null
            && Text(popup, "_rewardDescription") == "You got 500 gold!", TIMEOUT), "the free chest was not opened");
        Assert.True(EngineHost.RunUntil(() => CurrencyManager.AmountOfCurrency(Enums.CurrencyType.SoftCurrency) == 2500, TIMEOUT));
        Assert.False(UserInventoryManager.HasGameItem("commonChest"));

        // Claimed: the next free chest is a day away, the page shows the price and counts down.
        Assert.True(EngineHost.RunUntil(() => Text(page, "_priceText") == "500", TIMEOUT), "the page still offers a free chest");
        EngineHost.RunFor(1.5f);
        Assert.Matches(@"^23 : 59 : [0-5]\d$", Text(page, "_timerText"));
        Assert.Equal("Next free chest in", Text(page, "_timerTitleText"));
        Assert.True(GetField<GameObject>(page, "_timer").activeSelf);
        // The reminder for the next free chest is scheduled, its id kept in the prefs.
        Assert.Matches(@"^\d+,$", PlayerPrefs.GetString("NotificationIds", ""));

        // A day later the page offers the free chest again (a day of game time in quarter-hour frames).
        EngineHost.FrameStep = 900f;
        Time.fixedDeltaTime = 900f;
        EngineHost.RunFor(23 * 3600f);
        Assert.Equal("500", Text(page, "_priceText"));
        Assert.StartsWith("00 : ", Text(page, "_timerText"));
        EngineHost.RunFor(3600f);
        Assert.Equal("FREE", Text(page, "_priceText"));
        Assert.False(GetField<GameObject>(page, "_timer").activeSelf);
    }

    [Fact]
    public void BoughtChestIsOpened()
    {
        LogIn();
        UIChestIAPPage page = ChestPage(Enums.ChestType.Common);
        ClaimFreeChest(page, "You got 500 gold!");
        Assert.True(EngineHost.RunUntil(() => Text(page, "_priceText") == "500", TIMEOUT));

        var gold = new List<int>();
        Action<Enums.CurrencyType, int> onUpdated = (type, amount) => gold.Add(amount);
        CurrencyManager.CurrencyUpdated += onUpdated;
        try
        {
            Press(page, "_buyButton");
            UIPurchaseConfirmationPopup confirmation = UnityEngine.Object.FindObjectOfType<UIPurchaseConfirmationPopup>();
            Assert.NotNull(confirmation);
            UIBuyPopupButton[] buttons = confirmation.GetComponentsInChildren<UIBuyPopupButton>();
            Assert.Equal(new[] { "500" }, buttons.Select(b => Text(b, "_costText")));
            Press(buttons[0], "_button");

            UIOpenChestPopup popup = null;
            Assert.True(EngineHost.RunUntil(() => (popup = UnityEngine.Object.FindObjectOfType<UIOpenChestPopup>()) != null
                && Text(popup, "_rewardDescription") == "You got 500 gold!", TIMEOUT), "the bought chest was not opened");
            Assert.True(EngineHost.RunUntil(() => gold.Count == 2, TIMEOUT));
        }
        finally
        {
            CurrencyManager.CurrencyUpdated -= onUpdated;
        }

        // Paid 500 for the chest, then got the 500 gold inside it.
        Assert.Equal(new[] { 2000, 2500 }, gold);
        Assert.Null(UnityEngine.Object.FindObjectOfType<UIPurchaseConfirmationPopup>());
        Assert.False(UserInventoryManager.HasGameItem("commonChest"));
    }

    [Fact]
    public void OpenedChestShowsItsRewardAndOpensOnTap()
    {
        LogIn();
        UIChestIAPPage page = ChestPage(Enums.ChestType.Premium);
        Press(page, "_buyButton");
        UIOpenChestPopup popup = null;
        Assert.True(EngineHost.RunUntil(() => (popup = UnityEngine.Object.FindObjectOfType<UIOpenChestPopup>()) != null
            && Text(popup, "_rewardDescription") == "You got 3 Oliver Armor Pieces!", TIMEOUT), "the premium chest was not opened");
        Assert.True(EngineHost.RunUntil(() => CurrencyManager.AmountOfCurrency(Enums.CurrencyType.OliverArmorPiece) == 3, TIMEOUT));
        Assert.False(UIRoot.MainCanvas.gameObject.activeSelf);
        Assert.True(GetField<GameObject>(popup, "_tapToOpen").activeSelf);
        Assert.False(GetField<Button>(popup, "_okayButton").gameObject.activeSelf);

        Press(popup, "_openButton");
        EngineHost.RunFor(1.5f);
        Assert.False(GetField<GameObject>(popup, "_tapToOpen").activeSelf);
        Assert.True(GetField<Text>(popup, "_rewardDescription").gameObject.activeSelf);
        Assert.True(GetField<Image>(popup, "_2dImage").gameObject.activeSelf);
        Assert.True(GetField<Button>(popup, "_okayButton").gameObject.activeSelf);

        Press(popup, "_okayButton");
        EngineHost.Step(2);
        Assert.Null(UnityEngine.Object.FindObjectOfType<UIOpenChestPopup>());
        Assert.True(UIRoot.MainCanvas.gameObject.activeSelf);
    }

    [Fact]
    public void ChestRewardsOfEachKindAreDescribed()
    {
        LogIn();
        Func<string, string, int, string> describe = (type, item, amount) =>
        {
            UIOpenChestPopup popup = UIOpenChestPopup.CreatePopup(Enums.ChestType.Common);
            // As the title's UnlockChest answers.
            popup.Populate(new Dictionary<string, object>
            {
                { "rewardType", type }, { "rewardItem", item }, { "rewardAmount", amount }, { "freeChest", "false" }
            });
            return Text(popup, "_rewardDescription");
        };

        Assert.Equal("You got a Oliver icon!", describe("Icon", "oliverStareIcon", 1));
        Assert.Equal("You got Oliver Oliver Helmet Armor!", describe("Armor", "ar0OliverHead", 1));
        Assert.Equal("You got 1 Titanium Piece!", describe("TitaniumPiece", "08", 1));
    }

    [Fact]
    public void ArmorIsBoughtThroughThePurchasePopupRolledAndEquipped()
    {
        LogIn();
        UIBuyButton buyButton = SceneObject<UIBuyButton>("BuyButton", (go, b) => TestGame.SetField(b, "_button", go.AddComponent<Button>()));
        ArmorProfile helmet = ProfileManager.Instance.GetArmorProfile("ar0OliverHead");
        var armorSelected = (Action<ArmorProfile>)typeof(UIEquipMenuArmorGridController)
            .GetField("_armorSelected", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        armorSelected(helmet);

        Press(buyButton, "_button");
        UIPurchaseConfirmationPopup confirmation = UnityEngine.Object.FindObjectOfType<UIPurchaseConfirmationPopup>();
        Assert.NotNull(confirmation);
        Assert.Equal("Oliver Helmet", Text(confirmation, "_itemName"));
        UIBuyPopupButton[] buttons = confirmation.GetComponentsInChildren<UIBuyPopupButton>();
        Assert.Equal(new[] { "10" }, buttons.Select(b => Text(b, "_costText")));

        // No armor pieces yet: the title refuses, an error popup says why and the purchase popup stays.
        Press(buttons[0], "_button");
        Assert.True(NetworkProgressIndicator.IsShowing);
        Assert.True(EngineHost.RunUntil(() => PopupSaying("Insufficient funds") != null, TIMEOUT), "no error popup");
        Assert.False(NetworkProgressIndicator.IsShowing);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<UIPurchaseConfirmationPopup>());
        Press(PopupSaying("Insufficient funds"), "_acceptButton");

        var calls = new List<string>();
        Action<Enums.CloudCodeFunctionNames, string> onScript = (name, result) => calls.Add(name.ToString());
        Action<string, Enums.CurrencyType> onBought = (id, currency) => calls.Add("bought " + id + " with " + currency);
        CloudCodeManager.RunCloudScriptSucceeded += onScript;
        PurchasingManager.PurchaseGameItemSucceeded += onBought;
        try
        {
            GrantOnServer("03", 10);
            Press(buttons[0], "_button");
            Assert.True(EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<UIPurchaseConfirmationPopup>() == null, TIMEOUT),
                "the purchase popup did not close");
        }
        finally
        {
            CloudCodeManager.RunCloudScriptSucceeded -= onScript;
            PurchasingManager.PurchaseGameItemSucceeded -= onBought;
        }

        // The new armor's stats are rolled before the purchase counts as done.
        Assert.Equal(new[] { "RollNewArmorStats", "bought ar0OliverHead with OliverArmorPiece" }, calls.Where(c => c != "GetServerTime"));
        Assert.False(NetworkProgressIndicator.IsShowing);
        Assert.True(UserInventoryManager.HasGameItem("ar0OliverHead"));
        Assert.Equal(0, CurrencyManager.AmountOfCurrency(Enums.CurrencyType.OliverArmorPiece));
        Assert.Equal("ar0OliverHead", LoadoutManager.Instance.GetArmorAtSlot(Enums.ArmorSlots.Head).GameItemId);

        // Owned now: the buy button opens nothing.
        Press(buyButton, "_button");
        Assert.Null(UnityEngine.Object.FindObjectOfType<UIPurchaseConfirmationPopup>());
    }

    [Fact]
    public void BoughtChampionIsInitializedAndSwitchedTo()
    {
        LogIn();
        GrantOnServer("01", 150);
        PurchasingManager.PurchaseGameItem("astoria", Enums.CurrencyType.HardCurrency);

        Assert.True(EngineHost.RunUntil(() => CharacterManager.HasCharacter(Enums.ChampionType.astoria), TIMEOUT),
            "no astoria character was made");
        Assert.Equal("astoria", LoadoutManager.Instance.GetCurrentPlayerProfile().GameItemId);
        Assert.True(UserInventoryManager.HasGameItem("astoria"));
        Assert.Equal(0, CurrencyManager.AmountOfCurrency(Enums.CurrencyType.HardCurrency));
    }

    [Fact]
    public void UsingAConsumableTakesOneUse()
    {
        LogIn();
        PurchasingManager.PurchaseGameItem("commonChest", Enums.CurrencyType.SoftCurrency);
        Assert.True(EngineHost.RunUntil(() => UserInventoryManager.AmountOfConsumable("commonChest") == 1, TIMEOUT));

        UserInventoryManager.UseConsumable("commonChest");
        Assert.True(EngineHost.RunUntil(() => UserInventoryManager.AmountOfConsumable("commonChest") == 0, TIMEOUT),
            "the use was not taken");
        Assert.False(UserInventoryManager.HasGameItem("commonChest"));
    }

    [Fact]
    public void ThirdFailedInventoryFetchOffersAReturnToLogin()
    {
        LogIn();
        int failures = 0;
        Action onFailed = () => failures++;
        UserInventoryManager.FetchInventoryFailed += onFailed;
        try
        {
            // The title loses the session; the next inventory fetch fails and is tried again twice.
            PlayFabBackend.Reset();
            PlayFabInventoryProxy.Instance.FetchInventory();
            Assert.True(EngineHost.RunUntil(() => failures == 3, TIMEOUT), "the fetch was not retried");
            EngineHost.RunFor(1f);
        }
        finally
        {
            UserInventoryManager.FetchInventoryFailed -= onFailed;
        }

        Assert.Equal(3, failures);
        UIConfirmMenu popup = PopupSaying("Must be logged in to call this method");
        Assert.NotNull(popup);
        Assert.NotEqual("Login", Application.loadedLevelName);
        Press(popup, "_acceptButton");
        Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Login", TIMEOUT), "the login scene was not loaded");
    }

    [Fact]
    public void FirstActionIsReportedOnceAndPurchasesAsSinks()
    {
        LogIn();
        UIEquipButton equip = SceneObject<UIEquipButton>("Equip", (go, b) => TestGame.SetField(b, "_equipButton", go.AddComponent<Button>()));

        string clicks = Log(() =>
        {
            Press(equip, "_equipButton");
            Press(equip, "_equipButton");
            // A later start reads the stored flag.
            EventTrackingManager.Init();
            Press(equip, "_equipButton");
        });
        Assert.Equal(1, Count(clicks, "GameAnalytics: design FirstAction:Equip"));
        Assert.Equal(3, Count(clicks, "GameAnalytics: design UIClicks:Equip"));
        Assert.Equal(1, PlayerPrefs.GetInt("FirstActionSent"));

        string purchase = Log(() =>
        {
            PurchasingManager.PurchaseGameItem("commonChest", Enums.CurrencyType.SoftCurrency);
            Assert.True(EngineHost.RunUntil(() => UserInventoryManager.HasGameItem("commonChest"), TIMEOUT));
        });
        Assert.Equal(1, Count(purchase, "GameAnalytics: resource GAResourceFlowTypeSink SoftCurrency 500 Consumable commonChest"));
    }

    [Fact]
    public void ChestRemindersKeepEveryScheduledId()
    {
        TestGame.Reset();
        LocalNotificationManager.ScheduleLocalChestNotification(Enums.ChestType.Common);
        string first = PlayerPrefs.GetString("NotificationIds", "");
        Assert.Matches(@"^\d+,$", first);

        LocalNotificationManager.ScheduleLocalChestNotification(Enums.ChestType.Premium);
        LocalNotificationManager.CancelLocalNotifications();
        string both = PlayerPrefs.GetString("NotificationIds", "");
        Assert.Matches(@"^\d+,\d+,$", both);
        Assert.StartsWith(first, both);
        Assert.NotEqual(first + first, both);
    }
}
