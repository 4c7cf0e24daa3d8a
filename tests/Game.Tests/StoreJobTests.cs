/*
 * Runs the store flows against the test backend after a guest login and checks what the game code
 * leaves behind: balances, inventory, loadout, popups, analytics log lines and prefs. LogIn logs
 * in, registers the confirm, chest and purchase popup prefabs under Resources, and runs two
 * seconds so the login's fetches settle; every test except the reminder one starts with it. Popups
 * are found with FindObjectOfType and driven through their private button fields with Press. Each
 * asynchronous result is awaited with EngineHost.RunUntil, bounded by TIMEOUT. Handlers added to
 * static events for counting are removed again so later tests do not see them.
 */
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
/// The store through the game's own code after a guest login: currency balances, buying with virtual currency
/// through the purchase popup, also an ability listed for the champion and an armor reroll token, a paid gem pack,
/// the chest store page's free chest, buying a chest, opening one, using a consumable, the analytics events, ad
/// rewards and the chest reminders. The UI is built as
/// the game's prefabs held it: plain placeholders with the components and references the scripts look up.
/// </summary>
public class StoreJobTests
{
    /// <summary>
    /// The timeout is shared with TestGame, so every wait in these tests uses the same upper bound.
    /// </summary>
    private const float TIMEOUT = TestGame.TIMEOUT_SECONDS;

    #region Placeholders and helpers

    /// <summary>A prefab under Resources with its script and references (TestGame.AddPrefab).</summary>
    private static T Prefab<T>(string path, Action<GameObject, T> wire) where T : MonoBehaviour
    {
        T script = null;
        TestGame.AddPrefab(path, go =>
        {
            script = go.AddComponent<T>();
            wire(go, script);
        });
        // The returned component is non-null only if AddPrefab runs the callback before returning.
        // AddPurchasePopupPrefabs relies on this to hand the button prefab to the popup.
        return script;
    }

    /// <summary>The chest popup with its buttons and labels, the chest models and the gold bag model.</summary>
    private static void AddOpenChestPrefabs()
    {
        Prefab<UIOpenChestPopup>("GUI/UI_OpenChestPopup", (go, popup) =>
        {
            TestGame.SetField(popup, "_2dImage", TestGame.AddChild<Image>(go, "Reward2D"));
            TestGame.SetField(popup, "_3dAnchor", TestGame.AddChild<Transform>(go, "Anchor3D"));
            TestGame.SetField(popup, "_okayButton", TestGame.AddChild<Button>(go, "Okay"));
            TestGame.SetField(popup, "_openButton", TestGame.AddChild<Button>(go, "Open"));
            TestGame.SetField(popup, "_rewardDescription", TestGame.AddChild<Text>(go, "RewardDescription"));
            TestGame.SetField(popup, "_tapToOpen", TestGame.AddChild<Transform>(go, "TapToOpen").gameObject);
            TestGame.SetField(popup, "_glow", TestGame.AddChild<Transform>(go, "Glow"));
            // Hidden until the chest is opened.
            foreach (string hidden in new[] { "Reward2D", "Okay", "RewardDescription", "Glow" })
            {
                // Reward2D, Okay, RewardDescription and Glow start inactive while TapToOpen stays
                // active. This matches the unopened state that
                // OpenedChestShowsItsRewardAndOpensOnTap asserts before pressing Open.
                go.transform.Find(hidden).gameObject.SetActive(false);
            }
        });
        // Adds one model per ChestType name, each with an Animation component, so a resource
        // lookup for any chest type finds an object.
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
        // The button prefab is registered first because the popup below needs it in
        // _buyButtonPrefab. The tests later find the popup's copies with GetComponentsInChildren,
        // one per listed cost.
        UIBuyPopupButton buyButton = Prefab<UIBuyPopupButton>("GUI/UI_BuyPopupButton", (go, button) =>
        {
            TestGame.SetField(button, "_button", go.AddComponent<Button>());
            TestGame.SetField(button, "_costText", TestGame.AddChild<Text>(go, "Cost"));
            TestGame.SetField(button, "_currencyIcon", TestGame.AddChild<Image>(go, "Icon"));
        });
        Prefab<UIPurchaseConfirmationPopup>("GUI/UI_PurchaseConfirmationPopup", (go, popup) =>
        {
            TestGame.SetField(popup, "_itemName", TestGame.AddChild<Text>(go, "Name"));
            TestGame.SetField(popup, "_description", TestGame.AddChild<Text>(go, "Description"));
            TestGame.SetField(popup, "_itemIcon", TestGame.AddChild<Image>(go, "Icon"));
            TestGame.SetField(popup, "_buyButtonPrefab", buyButton);
            TestGame.SetField(popup, "_buyButtonParent", TestGame.AddChild<Transform>(go, "Buttons"));
        });
    }

    /// <summary>The store page of one chest type as the IAP menu held it.</summary>
    private static UIChestIAPPage ChestPage(Enums.ChestType type)
    {
        return TestGame.CreateSceneObject<UIChestIAPPage>(type + "ChestPage", page =>
        {
            GameObject go = page.gameObject;
            TestGame.SetField(page, "_chestType", type);
            // The two title strings are set here because the tests compare the page's timer title
            // against exactly these texts.
            TestGame.SetField(page, "_defaultTimerTitle", "Next free chest in");
            TestGame.SetField(page, "_availableChestTitle", "Chest available!");
            TestGame.SetField(page, "_buyButton", TestGame.AddChild<Button>(go, "Buy"));
            TestGame.SetField(page, "_priceText", TestGame.AddChild<Text>(go, "Price"));
            TestGame.SetField(page, "_titleText", TestGame.AddChild<Text>(go, "Title"));
            TestGame.SetField(page, "_descriptionText", TestGame.AddChild<Text>(go, "Description"));
            TestGame.SetField(page, "_timerTitleText", TestGame.AddChild<Text>(go, "TimerTitle"));
            // The timer is a separate parent, so its activeSelf shows whether the countdown is
            // visible while its child text holds the digits.
            GameObject timer = TestGame.AddChild(go, "Timer");
            TestGame.SetField(page, "_timerText", TestGame.AddChild<Text>(timer, "TimerText"));
            TestGame.SetField(page, "_timer", timer);
        });
    }

    private static string Text(object script, string field)
    {
        return TestGame.GetField<Text>(script, field).text;
    }

    private static void Press(object script, string buttonField)
    {
        // onClick.Invoke calls the listeners directly, regardless of the button's interactable
        // state or whether it is visible.
        TestGame.GetField<Button>(script, buttonField).onClick.Invoke();
    }

    private static List<UIConfirmMenu> Popups()
    {
        // FindObjectsOfType returns only active objects, so a dismissed or deactivated confirm
        // popup is not in this list.
        return UnityEngine.Object.FindObjectsOfType<UIConfirmMenu>().ToList();
    }

    private static UIConfirmMenu PopupSaying(string message)
    {
        // Returns null when no popup has this exact message, which lets RunUntil poll until the
        // popup appears.
        return Popups().FirstOrDefault(p => Text(p, "_messageText") == message);
    }

    private static void LogIn()
    {
        TestGame.LogInAsGuest();
        TestGame.AddConfirmPopupPrefabs();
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
        // The popup is assigned inside the condition, so it holds the found instance after the
        // wait. The reward text is also required because the popup may exist before its
        // description is filled.
        Assert.True(EngineHost.RunUntil(() => (popup = UnityEngine.Object.FindObjectOfType<UIOpenChestPopup>()) != null
            && Text(popup, "_rewardDescription") == reward, TIMEOUT), "the free chest was not opened");
        Press(popup, "_okayButton");
        // Two frames let the closing popup's destruction, which Unity carries out at the end of a
        // frame, take effect before the caller continues.
        EngineHost.Step(2);
    }

    private static int Count(string text, string part)
    {
        // Compares whole lines with trailing whitespace trimmed, so CRLF endings still match and a
        // longer line containing the text does not count. Example: "a\r\nb\na" with part "a" gives
        // 2.
        return text.Split('\n').Count(line => line.TrimEnd() == part);
    }

    #endregion

    [Fact]
    public void CurrencyBarShowsBalancesAndOnlyChangedCurrenciesAreReported()
    {
        LogIn();
        UICurrencyBar bar = TestGame.CreateSceneObject<UICurrencyBar>("CurrencyBar", b =>
        {
            TestGame.SetField(b, "_hardCurrencyText", TestGame.AddChild<Text>(b.gameObject, "Gems"));
            TestGame.SetField(b, "_softCurrencyText", TestGame.AddChild<Text>(b.gameObject, "Gold"));
        });
        // Created after login, so the bar shows the guest account's starting balances: 50 gems and
        // 2000 gold.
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
            // After the first update the test runs one more second, so any further or duplicate
            // updates would also be recorded before the exact assert below.
            EngineHost.RunFor(1f);
        }
        finally
        {
            CurrencyManager.CurrencyUpdated -= onUpdated;
        }

        // Only gold is reported: 2000 minus the chest's price of 500 gives 1500. The unchanged gem
        // balance raises no event.
        Assert.Equal(new[] { "SoftCurrency=1500" }, updates);
        Assert.Equal("1500", Text(bar, "_softCurrencyText"));
        Assert.Equal("50", Text(bar, "_hardCurrencyText"));
    }

    [Fact]
    public void FreeChestIsClaimedOpenedAndItsTimerRestarts()
    {
        LogIn();
        UIChestIAPPage page = ChestPage(Enums.ChestType.Common);
        // A fresh account has its free chest ready, so the page shows FREE and hides the
        // countdown.
        Assert.Equal("FREE", Text(page, "_priceText"));
        Assert.Equal("Chest available!", Text(page, "_timerTitleText"));
        Assert.Equal("Common Chest", Text(page, "_titleText"));
        Assert.False(TestGame.GetField<GameObject>(page, "_timer").activeSelf);

        Press(page, "_buyButton");
        UIOpenChestPopup popup = null;
        Assert.True(EngineHost.RunUntil(() => (popup = UnityEngine.Object.FindObjectOfType<UIOpenChestPopup>()) != null
            && Text(popup, "_rewardDescription") == "You got 500 gold!", TIMEOUT), "the free chest was not opened");
        // The popup's reward is 500 gold, so the balance goes from 2000 to 2500. The claimed chest
        // is then expected to be gone from the inventory.
        Assert.True(EngineHost.RunUntil(() => CurrencyManager.AmountOfCurrency(Enums.CurrencyType.SoftCurrency) == 2500, TIMEOUT));
        Assert.False(UserInventoryManager.HasGameItem("commonChest"));

        // Claimed: the next free chest is a day away, the page shows the price and counts down.
        Assert.True(EngineHost.RunUntil(() => Text(page, "_priceText") == "500", TIMEOUT), "the page still offers a free chest");
        // Running 1.5 seconds lets the countdown tick at least once, so the timer reads a day
        // minus the few elapsed seconds, 23 : 59 : ss.
        EngineHost.RunFor(1.5f);
        Assert.Matches(@"^23 : 59 : [0-5]\d$", Text(page, "_timerText"));
        Assert.Equal("Next free chest in", Text(page, "_timerTitleText"));
        Assert.True(TestGame.GetField<GameObject>(page, "_timer").activeSelf);
        // The reminder for the next free chest is scheduled, its id kept in the prefs.
        Assert.Matches(@"^\d+,$", PlayerPrefs.GetString("NotificationIds", ""));

        // A day later the page offers the free chest again (a day of game time in quarter-hour frames).
        EngineHost.FrameStep = 900f;
        // With 900-second frames, 23 hours take 92 frames. The page still shows a price with under
        // an hour left, and one more hour makes it FREE again.
        Time.fixedDeltaTime = 900f;
        EngineHost.RunFor(23 * 3600f);
        Assert.Equal("500", Text(page, "_priceText"));
        Assert.StartsWith("00 : ", Text(page, "_timerText"));
        EngineHost.RunFor(3600f);
        Assert.Equal("FREE", Text(page, "_priceText"));
        Assert.False(TestGame.GetField<GameObject>(page, "_timer").activeSelf);
    }

    [Fact]
    public void BoughtChestIsOpened()
    {
        LogIn();
        UIChestIAPPage page = ChestPage(Enums.ChestType.Common);
        // Claiming the free chest first moves the page to its paid price of 500, so the next press
        // goes through the purchase popup.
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
            // The chest lists a single cost, so the popup makes exactly one button.
            Assert.Equal(new[] { "500" }, buttons.Select(b => Text(b, "_costText")));
            Press(buttons[0], "_button");

            UIOpenChestPopup popup = null;
            Assert.True(EngineHost.RunUntil(() => (popup = UnityEngine.Object.FindObjectOfType<UIOpenChestPopup>()) != null
                && Text(popup, "_rewardDescription") == "You got 500 gold!", TIMEOUT), "the bought chest was not opened");
            // Two updates are expected: the payment and the reward. Gold goes 2500 to 2000 to
            // 2500.
            Assert.True(EngineHost.RunUntil(() => gold.Count == 2, TIMEOUT));
        }
        finally
        {
            CurrencyManager.CurrencyUpdated -= onUpdated;
        }

        // Paid 500 for the chest, then got the 500 gold inside it.
        Assert.Equal(new[] { 2000, 2500 }, gold);
        // The confirmation popup closes once the purchase goes through.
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
        // The Premium page opens its chest on the first press, and the popup's reward of 3 armor
        // pieces reaches the balance.
        Assert.True(EngineHost.RunUntil(() => CurrencyManager.AmountOfCurrency(Enums.CurrencyType.OliverArmorPiece) == 3, TIMEOUT));
        // The main canvas is hidden while the chest popup is up; the test expects it back after
        // Okay.
        Assert.False(UIRoot.MainCanvas.gameObject.activeSelf);
        Assert.True(TestGame.GetField<GameObject>(popup, "_tapToOpen").activeSelf);
        Assert.False(TestGame.GetField<Button>(popup, "_okayButton").gameObject.activeSelf);

        Press(popup, "_openButton");
        // Running 1.5 seconds lets the opening finish before the revealed reward, image and Okay
        // button are checked.
        EngineHost.RunFor(1.5f);
        Assert.False(TestGame.GetField<GameObject>(popup, "_tapToOpen").activeSelf);
        Assert.True(TestGame.GetField<Text>(popup, "_rewardDescription").gameObject.activeSelf);
        Assert.True(TestGame.GetField<Image>(popup, "_2dImage").gameObject.activeSelf);
        Assert.True(TestGame.GetField<Button>(popup, "_okayButton").gameObject.activeSelf);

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
            // Each call makes a new popup that is never closed. Only the description text it fills
            // is read.
            UIOpenChestPopup popup = UIOpenChestPopup.CreatePopup(Enums.ChestType.Common);
            // As the title's UnlockChest answers.
            popup.Populate(new Dictionary<string, object>
            {
                { "rewardType", type }, { "rewardItem", item }, { "rewardAmount", amount }, { "freeChest", "false" }
            });
            return Text(popup, "_rewardDescription");
        };

        // The wording depends on rewardType: an icon gets "a", armor combines the names, and a
        // counted piece includes its amount.
        Assert.Equal("You got a Oliver icon!", describe("Icon", "oliverStareIcon", 1));
        Assert.Equal("You got Oliver Oliver Helmet Armor!", describe("Armor", "ar0OliverHead", 1));
        Assert.Equal("You got 1 Titanium Piece!", describe("TitaniumPiece", "08", 1));
    }

    [Fact]
    public void ArmorIsBoughtThroughThePurchasePopupRolledAndEquipped()
    {
        LogIn();
        UIBuyButton buyButton = TestGame.CreateSceneObject<UIBuyButton>("BuyButton", b => TestGame.SetField(b, "_button", b.gameObject.AddComponent<Button>()));
        ArmorProfile helmet = ProfileManager.Instance.GetArmorProfile("ar0OliverHead");
        // The grid's private static selection delegate is invoked as if the player had picked the
        // helmet, which gives the buy button an item.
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
        // The progress indicator shows while the request is pending. After the refusal the error
        // popup appears, the indicator hides, and the purchase popup stays for a retry.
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
            // Grants exactly the helmet's cost of 10, so the piece balance is expected to be 0
            // after buying.
            TestGame.GrantCurrency("03", 10);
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
        // The helmet is owned, the balance is spent, and the helmet is equipped in the head slot
        // without a separate equip step.
        Assert.False(NetworkProgressIndicator.IsShowing);
        Assert.True(UserInventoryManager.HasGameItem("ar0OliverHead"));
        Assert.Equal(0, CurrencyManager.AmountOfCurrency(Enums.CurrencyType.OliverArmorPiece));
        Assert.Equal("ar0OliverHead", LoadoutManager.Instance.GetArmorAtSlot(Enums.ArmorSlots.Head).GameItemId);

        // Owned now: the buy button opens nothing.
        Press(buyButton, "_button");
        // For an owned item, pressing buy is expected to open no confirmation popup.
        Assert.Null(UnityEngine.Object.FindObjectOfType<UIPurchaseConfirmationPopup>());
    }

    [Fact]
    public void DashIsListedForOliverBoughtThroughThePurchasePopupAndEquipped()
    {
        LogIn();
        var loader = new GameObject("Slot1Abilities").AddComponent<AbilityProfileLoaderForChampion>();
        TestGame.SetField(loader, "_slot", Enums.AbilitySlot.Slot1);
        AbilityProfile dash = ProfileManager.Instance.GetAbilityProfile("ab1Dash");
        // The Slot1 loader's list for Oliver must contain Dash before the purchase is tried.
        Assert.Contains(dash, loader.ProfilesForChampion(Enums.ChampionType.oliver));

        UIBuyButton buyButton = TestGame.CreateSceneObject<UIBuyButton>("BuyButton", b => TestGame.SetField(b, "_button", b.gameObject.AddComponent<Button>()));
        ((Action<AbilityProfile>)typeof(UIEquipMenuAbilityGridController).GetField("_abilitySelected", BindingFlags.Static | BindingFlags.NonPublic)
            .GetValue(null))(dash); // picked in the grid
        Press(buyButton, "_button");
        UIPurchaseConfirmationPopup confirmation = UnityEngine.Object.FindObjectOfType<UIPurchaseConfirmationPopup>();
        Assert.Equal("Dash", Text(confirmation, "_itemName"));
        // GetComponentInChildren takes the first cost button; Dash lists a single one here.
        Press(confirmation.GetComponentInChildren<UIBuyPopupButton>(), "_button");
        Assert.True(EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<UIPurchaseConfirmationPopup>() == null, TIMEOUT), "not bought");
        Assert.True(UserInventoryManager.HasGameItem("ab1Dash"));
        Assert.Equal("ab1Dash", LoadoutManager.Instance.GetEquippedAbility(Enums.AbilitySlot.Slot1).GameItemId);
    }

    [Fact]
    public void ModifyArmorButtonBuysATokenInTheChampionsPiecesThatTheRerollSpends()
    {
        LogIn();
        // 15 covers the helmet's 10 and the token's 5, so the balance ends at 0.
        TestGame.GrantCurrency("03", 15);
        PurchasingManager.PurchaseGameItem("ar0OliverHead", Enums.CurrencyType.OliverArmorPiece);
        Assert.True(EngineHost.RunUntil(() => UserInventoryManager.HasGameItem("ar0OliverHead"), TIMEOUT), "no armor");
        UIModifyArmorButton modify = TestGame.CreateSceneObject<UIModifyArmorButton>("Modify", b => TestGame.SetField(b, "_button", b.gameObject.AddComponent<Button>()));
        // The champion and armor picked in their grids.
        ((Action<ChampionProfile>)typeof(UIEquipMenuChampionGridController).GetField("_championSelected", BindingFlags.Static | BindingFlags.NonPublic)
            .GetValue(null))(ProfileManager.Instance.GetPlayerProfile("oliver"));
        ((Action<ArmorProfile>)typeof(UIEquipMenuArmorGridController).GetField("_armorSelected", BindingFlags.Static | BindingFlags.NonPublic)
            .GetValue(null))(ProfileManager.Instance.GetArmorProfile("ar0OliverHead"));

        Press(modify, "_button");
        UIBuyPopupButton[] buttons = UnityEngine.Object.FindObjectOfType<UIPurchaseConfirmationPopup>().GetComponentsInChildren<UIBuyPopupButton>();
        Assert.Equal(new[] { "5" }, buttons.Select(b => Text(b, "_costText")));
        var scripts = new List<Enums.CloudCodeFunctionNames>();
        Action<Enums.CloudCodeFunctionNames, string> onScript = (name, result) => scripts.Add(name);
        CloudCodeManager.RunCloudScriptSucceeded += onScript;
        Press(buttons[0], "_button");
        // The wait ends only once the reroll script has run and the token has left the inventory,
        // which shows the reroll spent it.
        bool done = EngineHost.RunUntil(() => scripts.Contains(Enums.CloudCodeFunctionNames.RerollArmorStats) && !UserInventoryManager.HasGameItem("modifyToken"), TIMEOUT);
        // The handler is removed before the assert, so a failed wait does not leave it attached.
        CloudCodeManager.RunCloudScriptSucceeded -= onScript;
        Assert.True(done, "no reroll, or the token was not spent");
        Assert.Equal(0, CurrencyManager.AmountOfCurrency(Enums.CurrencyType.OliverArmorPiece));
    }

    [Fact]
    public void PaidGemPackFromTheCurrencyTabIsGrantedAndCongratulated()
    {
        LogIn();
        Prefab<UIIapStoreItemDisplayer>("GUI/UI_IapStoreItem", (go, item) =>
        {
            foreach (string text in new[] { "_title", "_rewardAmount", "_price", "_bonusAmount" })
                TestGame.SetField(item, text, TestGame.AddChild<Text>(go, text));
            TestGame.SetField(item, "_icon", TestGame.AddChild<Image>(go, "Icon"));
            TestGame.SetField(item, "_buyButton", TestGame.AddChild<Button>(go, "Buy"));
            TestGame.SetField(item, "_bonusAmountObject", TestGame.AddChild(go, "Bonus"));
        });
        // Google Play lists the pack.
        Prime31.GoogleIAB.TestSkuInfos.Add(new Prime31.GoogleSkuInfo { productId = "iapGemsSmall", price = "$0.99", priceAmountMicros = 990000, priceCurrencyCode = "USD" });
        try
        {
            TestGame.CreateSceneObject<UICurrencyIapTab>("CurrencyTab", tab =>
            {
                // The tab is parented under the main canvas, and its grid is a child of the tab.
                tab.transform.SetParent(UIRoot.MainCanvas);
                var grid = new GameObject("IapGrid", typeof(RectTransform));
                grid.transform.SetParent(tab.transform);
                TestGame.SetField(tab, "_grid", grid.AddComponent<UIAutoScalingGrid>());
            });
            UIIapStoreItemDisplayer pack = null;
            Assert.True(EngineHost.RunUntil(() => (pack = UnityEngine.Object.FindObjectOfType<UIIapStoreItemDisplayer>()) != null, TIMEOUT), "no pack listed");
            Assert.Equal("$0.99", Text(pack, "_price"));

            // The player buys it; Google Play's answer is the test's own: paid, with a receipt the title accepts.
            Press(pack, "_buyButton");
            // The paid flag is set before the store completes the purchase, so the receipt the
            // game sends is accepted.
            PlayFabBackend.GooglePlayPurchasesPaid = true;
            Prime31.GoogleIAB.TestCompletePurchase("iapGemsSmall");
            Assert.True(EngineHost.RunUntil(() => PopupSaying("Congratulations! You have received 100 gems.") != null, TIMEOUT), "no congratulations");
            // The balance reaches 50 + 100 = 150. The extra ten frames and the exact check catch a
            // second grant.
            Assert.True(EngineHost.RunUntil(() => CurrencyManager.AmountOfCurrency(Enums.CurrencyType.HardCurrency) >= 150, TIMEOUT), "no gems");
            EngineHost.Step(10);
            Assert.Equal(150, CurrencyManager.AmountOfCurrency(Enums.CurrencyType.HardCurrency));
        }
        finally
        {
            // Cleared in finally so later tests do not list the pack.
            Prime31.GoogleIAB.TestSkuInfos.Clear();
        }
    }

    [Fact]
    public void BoughtChampionIsInitializedAndSwitchedTo()
    {
        LogIn();
        TestGame.GrantCurrency("01", 150);
        PurchasingManager.PurchaseGameItem("astoria", Enums.CurrencyType.HardCurrency);

        // The purchase should also create the Astoria character, make it the current loadout
        // profile and leave the gems at 0.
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
        // One bought chest is one use. UseConsumable takes it, and at zero uses the item no longer
        // counts as held.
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
            // After the backend reset the session is gone, so this fetch fails. Three failures
            // means the first try and two retries; the extra second checks that no fourth follows.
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
        // The error popup alone does not change the scene; only accepting it loads Login.
        Assert.NotEqual("Login", Application.loadedLevelName);
        Press(popup, "_acceptButton");
        Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Login", TIMEOUT), "the login scene was not loaded");
    }

    [Fact]
    public void FirstActionIsReportedOnceAndPurchasesAsSinks()
    {
        LogIn();
        UIEquipButton equip = TestGame.CreateSceneObject<UIEquipButton>("Equip", b => TestGame.SetField(b, "_equipButton", b.gameObject.AddComponent<Button>()));

        string clicks = TestGame.Log(() =>
        {
            Press(equip, "_equipButton");
            Press(equip, "_equipButton");
            // A later start reads the stored flag.
            EventTrackingManager.Init();
            Press(equip, "_equipButton");
        });
        Assert.Equal(1, Count(clicks, "GameAnalytics: design FirstAction:Equip"));
        // Every press is logged as a click, and FirstActionSent stays stored as 1.
        Assert.Equal(3, Count(clicks, "GameAnalytics: design UIClicks:Equip"));
        Assert.Equal(1, PlayerPrefs.GetInt("FirstActionSent"));

        string purchase = TestGame.Log(() =>
        {
            PurchasingManager.PurchaseGameItem("commonChest", Enums.CurrencyType.SoftCurrency);
            Assert.True(EngineHost.RunUntil(() => UserInventoryManager.HasGameItem("commonChest"), TIMEOUT));
        });
        // The purchase is logged once as a sink of 500 soft currency for the consumable chest.
        Assert.Equal(1, Count(purchase, "GameAnalytics: resource GAResourceFlowTypeSink SoftCurrency 500 Consumable commonChest"));
    }

    [Fact]
    public void WatchedAdsRewardIsReportedAndSentToTheTitlesGrantScript()
    {
        LogIn();
        var scripts = new List<Enums.CloudCodeFunctionNames>();
        Action<Enums.CloudCodeFunctionNames, string> onScript = (name, result) => scripts.Add(name);
        CloudCodeManager.RunCloudScriptSucceeded += onScript;
        string log = TestGame.Log(() =>
        {
            NativeX.UnityPlugin.NativeXPlugin.TestWatchAd("offerwallvideos", new NativeXReward { RewardName = "Gems", Amount = 5 });
            // RunUntil's result is not asserted here; the Contains check below fails if the grant
            // script never ran.
            EngineHost.RunUntil(() => scripts.Contains(Enums.CloudCodeFunctionNames.GrantNativeXReward), TIMEOUT);
        });
        CloudCodeManager.RunCloudScriptSucceeded -= onScript;
        Assert.Contains(Enums.CloudCodeFunctionNames.GrantNativeXReward, scripts);
        // The reward is logged once as a source of 5 hard currency from an ad.
        Assert.Equal(1, Count(log, "GameAnalytics: resource GAResourceFlowTypeSource HardCurrency 5 Ad Gems"));
    }

    [Fact]
    public void ChestRemindersKeepEveryScheduledId()
    {
        // Only Reset is used here. Scheduling a reminder needs no login.
        TestGame.Reset();
        LocalNotificationManager.ScheduleLocalChestNotification(Enums.ChestType.Common);
        string first = PlayerPrefs.GetString("NotificationIds", "");
        Assert.Matches(@"^\d+,$", first);

        LocalNotificationManager.ScheduleLocalChestNotification(Enums.ChestType.Premium);
        LocalNotificationManager.CancelLocalNotifications();
        string both = PlayerPrefs.GetString("NotificationIds", "");
        // Cancelling leaves the stored list in place. Each scheduled id is appended with a
        // trailing comma.
        Assert.Matches(@"^\d+,\d+,$", both);
        Assert.StartsWith(first, both);
        // Starting with the first entry shows the second id was appended. Not being a repeat of
        // the first shows it is a different id.
        Assert.NotEqual(first + first, both);
    }
}
