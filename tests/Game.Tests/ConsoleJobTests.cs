/*
 * Runs the debug console's commands through ConsoleManager by name, as a typed line reaches them,
 * and checks each reply and its effect on the signed-in user, the local player, the match, the
 * store and level data. CreateConsole builds one object carrying every command component and the
 * CommandInitializer that registers them, so each test resets the engine or logs in first and only
 * then creates the console and calls Run. Tests that wait for a callback subscribe to a static
 * event, pump frames with EngineHost.RunUntil for up to TestGame.TIMEOUT_SECONDS, and unsubscribe
 * in finally so a later test never fires the handler. The store tests clear the shared SKU list
 * afterwards for the same reason.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ObmeLorEngine.Core.Console;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The debug console (ConsoleGui, CommandInitializer, ConsoleManager), its commands run by name as
/// the console runs them, and the level data the level editor writes and Level reads.
/// </summary>
public class ConsoleJobTests
{

    /// <summary>
    /// The console object as its prefab holds it: every command component, each named in the
    /// inspector, and the CommandInitializer that registers them when it wakes.
    /// </summary>
    private static GameObject CreateConsole()
    {
        // Each AddCommand call gives a component the name that runs it and its usage text; the
        // names are mixed case while Run is mostly called with lowercase names, and both reach the
        // command.
        var console = new GameObject("Console");
        TestGame.AddCommand<InfoCommand>(console, "info", "info <command>");
        TestGame.AddCommand<LogInUser>(console, "logInUser", "logInUser <user> <password>");
        TestGame.AddCommand<AwardAchievement>(console, "awardAchievement", "awardAchievement <achievementLabel>");
        TestGame.AddCommand<LoadLevel>(console, "load", "load <level>");
        TestGame.AddCommand<GodMode>(console, "godMode", "godMode");
        TestGame.AddCommand<AddUserGameItem>(console, "addUserGameItem", "addUserGameItem <label> <attributes...>");
        TestGame.AddCommand<KillPlayerCommand>(console, "killPlayer", "killPlayer");
        TestGame.AddCommand<ChangeDisplayNameCommand>(console, "changeDisplayName", "changeDisplayName <name>");
        TestGame.AddCommand<EquipAbility>(console, "equipAbility", "equipAbility <label>");
        TestGame.AddCommand<AwardCurrencyCommand>(console, "awardCurrency", "awardCurrency <currencyType> <amount>");
        TestGame.AddCommand<SpawnEnemy>(console, "spawnEnemy", "spawnEnemy <label>");
        TestGame.AddCommand<UserInfoCommand>(console, "userInfo", "userInfo");
        TestGame.AddCommand<AddConsumable>(console, "addConsumable", "addconsumable <id label> <count>");
        TestGame.AddCommand<MakePurchaseCommand>(console, "makePurchase", "makePurchase <label>...");
        TestGame.AddCommand<SpawnEnemies>(console, "spawnEnemies", "spawnEnemies <label>...");
        TestGame.AddCommand<ActivateBoostCommand>(console, "activate", "activate <boostLabel>");
        TestGame.AddCommand<AwardKillCoin>(console, "awardKillCoin", "awardKillCoin <amount>");
        TestGame.AddCommand<GameItemInfo>(console, "gameItemInfo", "gameItemInfo <optionalGameItemLabel>");
        TestGame.AddCommand<GetStoreItemsCommand>(console, "getStoreItems", "getstoreitems");
        // Added after all the commands, so every command component is already on the object when
        // it wakes and registers them.
        console.AddComponent<CommandInitializer>();
        return console;
    }

    /// <summary>
    /// Goes straight to ConsoleManager with the name and the options, without the ConsoleGui; the
    /// command's reply text is returned, and anything it throws reaches the caller, which the
    /// usage-error test relies on.
    /// </summary>
    private static string Run(string name, params string[] options)
    {
        return ConsoleManager.Instance.ExecuteCommand(name, options);
    }

    [Fact]
    public void TypedLineRunsTheCommandAndBothGoToTheHistory()
    {
        EngineHost.Reset();
        UserManager.Init();
        GameObject console = CreateConsole();
        // The object is made inactive before ConsoleGui is added so its private fields can be
        // filled before it wakes; setting it active again wakes it with them in place.
        console.SetActive(false);
        ConsoleGui gui = console.AddComponent<ConsoleGui>();
        var display = new GameObject("Display").AddComponent<CanvasGroup>();
        var input = new GameObject("Input").AddComponent<InputField>();
        var history = new GameObject("History").AddComponent<Text>();
        var toggle = new GameObject("Toggle").AddComponent<Button>();
        TestGame.SetField(gui, "_displayChildren", display);
        TestGame.SetField(gui, "_inputTextField", input);
        TestGame.SetField(gui, "_historyText", history);
        TestGame.SetField(gui, "_consoleToggleButton", toggle);
        console.SetActive(true);
        // One frame passes with the console closed before any key is pressed.
        EngineHost.Step();

        // The back quote opens the console.
        EngineHost.SetKey(KeyCode.BackQuote, true);
        // The key is down for one frame and up for the next; the console is checked as open only
        // after both frames.
        EngineHost.Step();
        EngineHost.SetKey(KeyCode.BackQuote, false);
        EngineHost.Step();
        Assert.Equal(1f, display.alpha);
        Assert.True(display.interactable);

        // The first word names the command whatever its case; the rest are its options, one a word.
        input.text = "ChangeDisplayName Big Bob";
        // Ending the edit submits the line, and the step lets the gui handle it before the history
        // is read: the history then holds the line echoed after "> " and the reply, each ending in
        // a newline, and the input field is emptied.
        input.onEndEdit.Invoke(input.text);
        EngineHost.Step();
        Assert.Equal("> ChangeDisplayName Big Bob\nChanged display name to: Big Bob\n", history.text);
        Assert.Equal(string.Empty, input.text);
        Assert.Equal("Big Bob", UserManager.CurrentUser.GamerTag);

        // The button closes it again.
        toggle.onClick.Invoke();
        // Checked with no step between: the click closes the console at once.
        Assert.Equal(0f, display.alpha);
        Assert.False(display.blocksRaycasts);
    }

    [Fact]
    public void WrongOptionCountsAnswerWithTheCommandsUsageError()
    {
        EngineHost.Reset();
        CreateConsole();

        // Each command checks its own option count and words its own reply, so the texts differ;
        // info needs exactly one option, so both 0 and 2 are refused.
        Assert.Equal("Options out of range, expected 1 element was given: 0", Run("info"));
        Assert.Equal("Options out of range, expected 1 element was given: 2", Run("info", "a", "b"));
        Assert.Equal("Expected 1 element, recieved: 2", Run("awardachievement", "achKill", "achFlag"));
        Assert.Equal("Options did not have enough elements, expected 2 was given 1", Run("awardcurrency", "1"));
        Assert.Equal("ERROR: Expected 1 options, but received 2", Run("getstoreitems", "a", "b"));
        Assert.Equal("Expected 1 option, recieved: 0", Run("spawnenemy"));
        Assert.Equal("Expected one argument, received: 0", Run("awardkillcoin"));
        Assert.Equal("Must provide at least one product id to purchase", Run("makepurchase"));
        Assert.Equal("not enough arguments", Run("activate"));
        Assert.Equal("invalid input", Run("addconsumable"));
        Assert.Equal("ERROR: Expected 1 options, but received 0", Run("changedisplayname"));
        Assert.Equal("No level name given, type info load for usage instructions", Run("load"));

        // These throw instead.
        Assert.Throws<IndexOutOfRangeException>(() => Run("loginuser", "bob"));
        Assert.Throws<IndexOutOfRangeException>(() => Run("addusergameitem"));
        Assert.Throws<IndexOutOfRangeException>(() => Run("spawnenemies"));
        Assert.Throws<IndexOutOfRangeException>(() => Run("equipability"));
    }

    [Fact]
    public void LogInUserSignsInWithUsernameAndPassword()
    {
        TestGame.Reset();
        LoginManager.Init();
        string signedIn = null;
        string failure = null;
        Action<string> onLogin = id => signedIn = id;
        Action<string> onFailure = error => failure = error;
        // The handlers are kept in locals so the finally block removes exactly these from the
        // static events.
        LoginManager.UserLoginSucceeded += onLogin;
        LoginManager.UserLoginFailed += onFailure;
        try
        {
            // The account is made first; its success event hands over the id that the later login
            // must match.
            LoginManager.CreateAccount("secret", "bob@example.com", "bob");
            Assert.True(EngineHost.RunUntil(() => signedIn != null, TestGame.TIMEOUT_SECONDS), "the account was not made");
            string playFabId = signedIn;
            CreateConsole();

            // Cleared so a success seen from here on comes from the console's login, not from the
            // account creation.
            signedIn = null;
            // The reply comes at once, before the outcome; the wrong password raises the failure
            // event and no success.
            Assert.Equal("Logging in user: bob", Run("loginuser", "bob", "wrong"));
            Assert.True(EngineHost.RunUntil(() => failure != null, TestGame.TIMEOUT_SECONDS), "the wrong password was not refused");
            Assert.Null(signedIn);

            Assert.Equal("Logging in user: bob", Run("loginuser", "bob", "secret"));
            Assert.True(EngineHost.RunUntil(() => signedIn != null, TestGame.TIMEOUT_SECONDS), "the login did not succeed");
            Assert.Equal(playFabId, signedIn);
            // A successful login records its method in PlayerPrefs.
            Assert.Equal("Playfab", PlayerPrefs.GetString("LastLoginMethod", string.Empty));
        }
        finally
        {
            LoginManager.UserLoginSucceeded -= onLogin;
            LoginManager.UserLoginFailed -= onFailure;
        }
    }

    [Fact]
    public void AddUserGameItemRefusesOutsideDebug()
    {
        EngineHost.Reset();
        CreateConsole();
        // Even a well-formed label and attribute are refused in this build, with this reply
        // instead of a thrown exception.
        Assert.Equal("Can't run outside debug", Run("addusergameitem", "potion", "Damage=5"));
    }

    [Fact]
    public void UserInfoListsTheSignedInUser()
    {
        TestGame.LogInAsGuest("Tester");
        CreateConsole();
        UserEntity user = UserManager.CurrentUser;
        // The expected text is built from the current user, so it holds whatever id and catalog
        // the guest login gave, one field a line.
        Assert.Equal("UserId: " + user.UserId + "\nGamerTag: Tester\nCatalog: " + user.Catalog + "\nDeviceSerial: " + SystemInfo.deviceUniqueIdentifier,
            Run("userinfo"));
    }

    /// <summary>
    /// A stand-in for the spawned local player (the character prefab is not in the project): the
    /// components the commands look up, handed to GameObjectManager as CreateLocalPlayer does.
    /// </summary>
    private static Health CreateLocalPlayer()
    {
        var player = new GameObject("Player");
        player.AddComponent<DamageReceiver>();
        Health health = player.AddComponent<Health>();
        player.AddComponent<CharacterMotor>();
        Player component = player.AddComponent<Player>();
        // The player starts at 100 of 100 health, so it is alive before any command runs.
        health.Init(100f, 100f);
        // Set through reflection because no character is spawned; the commands find the player
        // only through these two properties.
        typeof(GameObjectManager).GetProperty("LocalPlayer").SetValue(GameObjectManager.Instance, player);
        typeof(GameObjectManager).GetProperty("LocalPlayerComponent").SetValue(GameObjectManager.Instance, component);
        return health;
    }

    [Fact]
    public void KillPlayerDealsDamageEnoughToKillTheLocalPlayer()
    {
        EngineHost.Reset();
        CreateConsole();
        // With no local player the command answers without dealing damage.
        Assert.Equal("No player found! I cannot kill what I cannot find. Usually.", Run("killplayer"));

        Health health = CreateLocalPlayer();
        Assert.True(health.IsAlive);
        // 9999999 damage against 100 health leaves the player dead.
        Assert.Equal("Damaging the player for: 9999999 damage.", Run("killplayer"));
        Assert.False(health.IsAlive);
    }

    [Fact]
    public void GodModeTogglesTheLocalPlayersInvincibility()
    {
        EngineHost.Reset();
        CreateConsole();
        Assert.Equal("player could not be found", Run("godmode"));

        Health health = CreateLocalPlayer();
        // The first call turns invincibility on, so the same kill leaves the player alive; the
        // second call turns it off and the kill works again.
        Assert.Equal("Player is: invincible", Run("godmode"));
        Run("killplayer");
        Assert.True(health.IsAlive);

        Assert.Equal("Player is: not invincible", Run("godmode"));
        Run("killplayer");
        Assert.False(health.IsAlive);
    }

    [Fact]
    public void ChangeDisplayNameJoinsTheWordsAndRenamesOnlyLocally()
    {
        TestGame.LogInAsGuest("Tester");
        CreateConsole();
        // The options "Big" and "Bob" are joined with one space into a single name.
        Assert.Equal("Changed display name to: Big Bob", Run("changedisplayname", "Big", "Bob"));
        Assert.Equal("Big Bob", UserManager.CurrentUser.GamerTag);
        // The network player is renamed too.
        Assert.Equal("Big Bob", PhotonNetwork.player.name);

        // The title still holds the name chosen at sign-up.
        string fetched = null;
        Action<string> onFetched = name => fetched = name;
        UserManager.DisplayNameFetchSucceeded += onFetched;
        // The name fetched back is still the sign-up name, which shows the rename stays on this
        // device.
        UserManager.FetchDisplayName(UserManager.CurrentUser.UserId);
        bool done = EngineHost.RunUntil(() => fetched != null, TestGame.TIMEOUT_SECONDS);
        UserManager.DisplayNameFetchSucceeded -= onFetched;
        Assert.True(done, "the display name was not fetched");
        Assert.Equal("Tester", fetched);
    }

    [Fact]
    public void SpawnEnemyFindsNoEnemyProfileInTheCatalog()
    {
        TestGame.LogInAsGuest();
        CreateConsole();
        // A champion is a player's profile, not an enemy's; the catalog holds no enemies.
        Assert.Equal("invalid profile label: oliver", Run("spawnenemy", "oliver"));
    }

    [Fact]
    public void SpawnEnemiesFindsNoEnemyProfileInTheCatalog()
    {
        TestGame.LogInAsGuest();
        CreateConsole();
        // Neither label is an enemy profile, and one reply covers the whole list.
        Assert.Equal("no enemy(s) could be loaded", Run("spawnenemies", "oliver", "riggs"));
    }

    [Fact]
    public void ActivateBoostFindsNoBoostProfileInTheCatalog()
    {
        TestGame.LogInAsGuest();
        CreateConsole();
        // The label is looked up among boost profiles only, and none has this label.
        Assert.Equal("no boost of label: SpeedModifier", Run("activate", "SpeedModifier"));
    }

    [Fact]
    public void AwardKillCoinChangesTheTeamsKillCoinsInAMatch()
    {
        EngineHost.Reset();
        CreateConsole();
        // A match is made first so the command has kill coins to change; the awards add up, so 5
        // then -2 leaves 3, and an amount that doesn't parse is refused and leaves 3.
        BBLGameManager.Instance.CreateGameMode(2, Enums.GameModeType.DeathMatch, false);
        Assert.Equal("Awarded: 5 kill coinz", Run("awardkillcoin", "5"));
        Assert.Equal(5, BBLGameManager.Instance.KillCoins);
        Assert.Equal("Awarded: -2 kill coinz", Run("awardkillcoin", "-2"));
        Assert.Equal(3, BBLGameManager.Instance.KillCoins);
        Assert.Equal("amount could not be parsed", Run("awardkillcoin", "lots"));
        Assert.Equal(3, BBLGameManager.Instance.KillCoins);
    }

    [Fact]
    public void GameItemInfoListsTheCatalogAndOneItemsAttributes()
    {
        TestGame.LogInAsGuest();
        CreateConsole();
        // With no label the reply lists every catalog item as label, tab, title, newline, and ends
        // with a note saying so.
        string all = Run("gameiteminfo");
        Assert.Contains("wp0Pistol \t Pistol \n", all);
        Assert.Contains("oliver \t Oliver \n", all);
        Assert.EndsWith("\nNo game item label specified, displayed all game item labels and titles.", all);

        // With a label the reply starts with that item's line and goes on to its attributes under
        // "------ " headings; an unknown label gives empty text.
        string pistol = Run("gameiteminfo", "wp0Pistol");
        Assert.StartsWith("wp0Pistol \t Pistol \n", pistol);
        Assert.Contains("\n------ ", pistol);
        Assert.DoesNotContain("oliver", pistol);
        Assert.Equal(string.Empty, Run("gameiteminfo", "nosuchitem"));
    }

    /// <summary>
    /// The Google Play store of the device lists the title's two gem packs (the billing stand-in
    /// knows only what a test gives it).
    /// </summary>
    private static void ListGemPacksInGooglePlay()
    {
        // The SKU list is static and shared, so it is emptied before the two packs are added.
        Prime31.GoogleIAB.TestSkuInfos.Clear();
        // The price is also given in micros: 990000 micros is 0.99 USD, which matches the
        // formatted "$0.99".
        Prime31.GoogleIAB.TestSkuInfos.Add(new Prime31.GoogleSkuInfo { productId = "iapGemsSmall", price = "$0.99", priceAmountMicros = 990000, priceCurrencyCode = "USD" });
        Prime31.GoogleIAB.TestSkuInfos.Add(new Prime31.GoogleSkuInfo { productId = "iapGemsLarge", price = "$4.99", priceAmountMicros = 4990000, priceCurrencyCode = "USD" });
    }

    private static List<IapStoreItem> FetchStoreItemsThroughTheConsole()
    {
        List<IapStoreItem> fetched = null;
        Action<List<IapStoreItem>> onFetched = items => fetched = items;
        InAppPurchaseManager.VerifiedStoreItemsFetchSucceeded += onFetched;
        // The reply comes at once; the items arrive later through the event.
        Assert.Equal("Fetching store items from network", Run("getstoreitems"));
        bool done = EngineHost.RunUntil(() => fetched != null, TestGame.TIMEOUT_SECONDS);
        InAppPurchaseManager.VerifiedStoreItemsFetchSucceeded -= onFetched;
        Assert.True(done, "the store items were not fetched");
        return fetched;
    }

    [Fact]
    public void GetStoreItemsFetchesTheVerifiedInAppPurchases()
    {
        TestGame.LogInAsGuest();
        ListGemPacksInGooglePlay();
        try
        {
            CreateConsole();
            List<IapStoreItem> items = FetchStoreItemsThroughTheConsole();
            // Sorted before comparing, since the order the items arrive in is not checked.
            Assert.Equal(new[] { "iapGemsLarge", "iapGemsSmall" }, items.Select(item => item.Profile.GameItemId).OrderBy(id => id));
            Assert.Equal("$0.99", items.Find(item => item.Profile.GameItemId == "iapGemsSmall").FormattedPrice);
            // The progress indicator shown for the fetch is gone.
            Assert.False(NetworkProgressIndicator.IsShowing);
        }
        finally
        {
            Prime31.GoogleIAB.TestSkuInfos.Clear();
        }
    }

    [Fact]
    public void MakePurchaseAsksTheStoreForEachProductWhichAnswersUnpaid()
    {
        TestGame.LogInAsGuest();
        ListGemPacksInGooglePlay();
        try
        {
            CreateConsole();
            FetchStoreItemsThroughTheConsole();
            int failed = 0;
            Action onFailed = () => failed++;
            InAppPurchaseManager.PurchaseFailed += onFailed;
            try
            {
                // The reply names each product followed by a space, the last one included.
                Assert.Equal("Successfully tried to purchase iapGemsSmall iapGemsLarge ", Run("makepurchase", "iapGemsSmall", "iapGemsLarge"));
                // Five frames let the store answer both purchases; each answer is a failure, so
                // the count ends at 2, one for each product.
                EngineHost.Step(5);
            }
            finally
            {
                InAppPurchaseManager.PurchaseFailed -= onFailed;
            }
            Assert.Equal(2, failed);
        }
        finally
        {
            Prime31.GoogleIAB.TestSkuInfos.Clear();
        }
    }

    [Fact]
    public void LevelDataWrittenByTheEditorLoadsBackIntoTheLevelsMapObjects()
    {
        // A level made in the editor: a patrol path exported earlier (its keys in camel case), then
        // pieces placed through each group's manager.
        EngineHost.Reset();
        // The saved text holds only a path whose key is "pathObjects" in camel case; it loads even
        // though Serialize writes "Path Objects".
        Level made = TestGame.LoadLevel("{\"pathObjects\":[\"Patrol\",1,[{\"name\":\"P1\",\"position.x\":1,\"position.y\":0,\"position.z\":0},"
            + "{\"name\":\"P2\",\"position.x\":2,\"position.y\":0,\"position.z\":5}]]}");
        LevelPart part = made.LevelPart;
        // AddAtPosition returns the placed object, whose component is then set: team 1 at (1,0,2),
        // team 2 at (-1,0,-2).
        part.GetManager(typeof(TeamSpawn)).AddAtPosition(new Vector3(1f, 0f, 2f)).GetComponent<TeamSpawn>().Team = 1;
        part.GetManager(typeof(TeamSpawn)).AddAtPosition(new Vector3(-1f, 0f, -2f)).GetComponent<TeamSpawn>().Team = 2;
        part.GetManager(typeof(EnemySpawn)).AddAtPosition(new Vector3(4f, 0f, 4f)).GetComponent<EnemySpawn>().Weight = 0.5f;
        // The rock prefab must be on the config before a static element can be placed.
        part.Config.staticElementPrefab = TestGame.AddRockPrefab();
        part.GetManager(typeof(StaticElement)).AddAtPosition(new Vector3(9f, 1f, 9f)).transform.localScale = new Vector3(2f, 2f, 2f);
        string json = part.Serialize();
        // Serialize writes each position as separate keys such as "position.x".
        Assert.Contains("\"Team Spawns\":[{\"name\":\"TeamSpawn\",\"position.x\":1,", json);
        Assert.Contains("\"Path Objects\":[\"Patrol\",1,[{\"name\":\"P1\",", json);

        // The game starts the level from that text.
        EngineHost.Reset();
        // The rock prefab is added again after the reset, before loading the level that places it.
        TestGame.AddRockPrefab();
        Level level = TestGame.LoadLevel(json);

        // Map objects come back in the order they were placed: index 0 is the team 1 spawn at
        // (1,0,2), index 1 the team 2 spawn.
        List<Transform> spawns = level.GetMapObjects(typeof(TeamSpawn));
        Assert.Equal(2, spawns.Count);
        Assert.Equal(new Vector3(1f, 0f, 2f), spawns[0].position);
        Assert.Equal(2, spawns[1].GetComponent<TeamSpawn>().Team);
        // Index 1 picks the same spawn as the list's second entry.
        Assert.Equal(new Vector3(-1f, 0f, -2f), level.GetMapObject(typeof(TeamSpawn), 1).position);
        Assert.Equal(0.5f, level.GetMapObject(typeof(EnemySpawn)).GetComponent<EnemySpawn>().Weight);
        Transform rock = Assert.Single(level.GetMapObjects(typeof(StaticElement)));
        // The static element is built from the prefab, so its name carries the "(Clone)" suffix,
        // and its position and scale survive the round trip.
        Assert.Equal("Rock(Clone)", rock.name);
        Assert.Equal(new Vector3(9f, 1f, 9f), rock.position);
        Assert.Equal(new Vector3(2f, 2f, 2f), rock.localScale);
        PathObjectManager paths = (PathObjectManager)level.LevelPart.GetManager(typeof(PathObject));
        LevelPath patrol = Assert.Single(paths.Paths);
        Assert.Equal("Patrol", patrol.name);
        Assert.Equal(new Vector3(2f, 0f, 5f), patrol.Points[1].position);
        // A group with nothing placed gives an empty list, and the single lookup gives null rather
        // than throwing.
        Assert.Empty(level.GetMapObjects(typeof(Treasure)));
        Assert.Null(level.GetMapObject(typeof(Treasure)));

        // Saved again, the level gives the same text.
        Assert.Equal(json, level.LevelPart.Serialize());
    }
}
