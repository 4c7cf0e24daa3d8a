/*
 * Drives the game's own loadout and profile code end to end: each fact logs in as a guest through
 * TestGame, then moves game time with EngineHost.RunUntil or RunFor until an asynchronous result
 * shows up. Equip choices are made by raising the private static selection delegate of a grid
 * controller through reflection. Buy grants the price on the title before it purchases. The
 * side-bar facts wire a UIMainMenuSideBar out of bare GameObjects and read the page's private Text
 * fields. Any fact that calls MainMenuCharacterDisplayerController.Init must call
 * DropCharacterDisplayer in a finally block, because the displayer's static subscriptions
 * otherwise outlive that fact.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ObmeLor.Common;
using PlayFab.Internal;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Catalog to profiles, loadouts at start, champion selection, equipping, saving and the profile page in the side
/// bar through the game's own code after the guest login, as NetworkInitializationManager joins it.
/// A selection in an equip grid is the grid's static event, raised as the grid raises it when a cell is picked (the
/// grids are prefabs); the side bar is built as its prefab held it, from plain placeholders.
/// </summary>
public class LoadoutJobTests
{
    /// <summary>
    /// The serialized shape SerializeCurrentLoadout produces: sections joined by '|', each a
    /// category name followed by its ids joined by ';'. Several facts compare against it verbatim,
    /// and the pausing fact derives its expectation from it by swapping one id, so section order
    /// and id order both matter.
    /// </summary>
    private const string DEFAULT_OLIVER_LOADOUT = "Player;oliver|PrimaryWeapon;wp0AssaultRifle|SecondaryWeapon;wp0Pistol"
        + "|Ability;ab0Sprint;ab0Shield;ab0Melee|Skin;sk0Oliver|Armor;default_Head;default_Body;default_Arms;default_Legs";

    /// <summary>
    /// Reads the singleton on every access, so it follows whichever instance the latest login left
    /// in place rather than one captured earlier.
    /// </summary>
    private static LoadoutManager Loadouts { get { return LoadoutManager.Instance; } }

    /// <summary>What a grid does when a cell is picked: raises its static selection event with that cell's profile.</summary>
    private static void Select<TGrid, TProfile>(string eventField, TProfile profile)
    {
        // The field is the non-public backing delegate of the grid's static event, not the public
        // event (those have other names, as DropCharacterDisplayer shows). A misspelt name makes
        // GetField return null, and GetValue then throws NullReferenceException.
        var selected = (Action<TProfile>)typeof(TGrid).GetField(eventField, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        // A null delegate means no handler is subscribed, so the selection has no effect, just as
        // raising an event with no subscribers would.
        if (selected != null)
        {
            selected(profile);
        }
    }

    /// <summary>
    /// Each helper looks the id up through ProfileManager and raises the matching grid's event with
    /// that profile; an unknown id passes whatever the lookup returns straight to the handlers.
    /// </summary>
    private static void SelectWeapon(string id) { Select<UIEquipMenuWeaponGridController, WeaponProfile>("_weaponSelected", ProfileManager.Instance.GetWeaponProfile(id)); }
    private static void SelectSkin(string id) { Select<UIEquipMenuSkinGridController, SkinProfile>("_skinSelected", ProfileManager.Instance.GetSkinProfile(id)); }
    private static void SelectArmor(string id) { Select<UIEquipMenuArmorGridController, ArmorProfile>("_armorSelected", ProfileManager.Instance.GetArmorProfile(id)); }
    private static void SelectAbility(string id) { Select<UIEquipMenuAbilityGridController, AbilityProfile>("_abilitySelected", ProfileManager.Instance.GetAbilityProfile(id)); }
    /// <summary>
    /// Champions are looked up with GetPlayerProfile, which returns a ChampionProfile here.
    /// </summary>
    private static void SelectChampion(string id) { Select<UIEquipMenuChampionGridController, ChampionProfile>("_championSelected", ProfileManager.Instance.GetPlayerProfile(id)); }

    /// <summary>An empty oliver loadout made current, so that owned items are not already equipped.</summary>
    private static void UseEmptyOliverLoadout()
    {
        // Only the Player section is given, so the loadout has no weapons, skin or abilities; each
        // equip fact can then see whether a selection filled a slot.
        var loadout = new Loadout("Player;oliver");
        // The armor is set explicitly; the armor fact expects its slots to read as the default
        // pieces while nothing else is equipped.
        loadout.Armor = new ArmorLoadout();
        // Replaces the current loadout, so later selections and reads act on this object.
        Loadouts.SetCurrentLoadout(loadout);
    }

    /// <summary>
    /// Buys through PurchasingManager, as the purchase popup does, until the inventory holds the item; the title first
    /// grants the price in that currency (a player earns it in matches and chests).
    /// </summary>
    private static void Buy(string gameItemId, Enums.CurrencyType currency)
    {
        // The currency code is the enum's integer value formatted with two digits (a value of 3
        // becomes "03"). The amount is the item's Cost for that currency, cast to int, so exactly
        // the price is granted.
        TestGame.GrantCurrency(((int)currency).ToString("00"), (int)ProfileManager.Instance.GetUnknownProfile(gameItemId).Cost[currency]);

        bool bought = false;
        // The |= keeps the flag set once the wanted item succeeds, so a success for another id
        // arriving afterwards cannot clear it.
        Action<string, Enums.CurrencyType> onBought = (id, c) => bought |= id == gameItemId;
        // Subscribed before the purchase starts, so a success raised during PurchaseGameItem
        // itself is not missed.
        PurchasingManager.PurchaseGameItemSucceeded += onBought;
        PurchasingManager.PurchaseGameItem(gameItemId, currency);
        // Both conditions are awaited because the success event and the inventory update can land
        // in different frames; the item only counts as bought once the inventory holds it.
        bool done = EngineHost.RunUntil(() => bought && UserInventoryManager.HasGameItem(gameItemId), TestGame.TIMEOUT_SECONDS);
        // Unsubscribed before asserting, so a failed purchase does not leave a handler on the
        // static event for later facts.
        PurchasingManager.PurchaseGameItemSucceeded -= onBought;
        Assert.True(done, "the purchase of " + gameItemId + " did not finish");
    }

    [Fact]
    public void CatalogBecomesProfilesAndPerChampionTables()
    {
        TestGame.LogInAsGuest(); // LoadProfilesCompleted is one of the ten successes it waits for
        ProfileManager profiles = ProfileManager.Instance;

        Assert.True(profiles.HasPopulated);
        // Sorted first, because the dictionary's key order is not part of the contract being
        // checked.
        Assert.Equal(new[] { "astoria", "graham", "oliver", "riggs", "wil" }, profiles.Champions.Keys.OrderBy(k => k));
        Assert.Equal("riggs", profiles.ChampionsByChampion[Enums.ChampionType.riggs].GameItemId);
        Assert.Equal(new[] { "sk0Astoria" }, profiles.SkinsByChampion[Enums.ChampionType.astoria].Select(p => p.GameItemId));
        // Single() also checks that riggs has exactly one armor piece of his own.
        Assert.Equal("ar0RiggsHead", profiles.ArmorByChampion[Enums.ChampionType.riggs].Single().GameItemId);
        // The 'none' pieces, one per slot, belong to everyone.
        Assert.Equal(4, profiles.ArmorByChampion[Enums.ChampionType.Everyone].Count(p => p.ArmorGroupName == "None"));
        // A weapon for everyone lists its class under every champion, and is found for each of them with their own.
        Assert.Contains(Enums.WeaponClass.Pistol, profiles.WeaponClassesByChampion[Enums.ChampionType.graham]);
        // Two queries for the same champion and slot return different weapons, so
        // WeaponsForChampSlotClass filters on the class as well as on the champion and the slot.
        Assert.Equal(new[] { "wp0AssaultRifle" },
            profiles.WeaponsForChampSlotClass(Enums.ChampionType.wil, Enums.WeaponSlots.Primary, Enums.WeaponClass.AssaultRifle).Select(p => p.GameItemId));
        Assert.Equal(new[] { "wp0Shotgun" },
            profiles.WeaponsForChampSlotClass(Enums.ChampionType.wil, Enums.WeaponSlots.Primary, Enums.WeaponClass.Shotgun).Select(p => p.GameItemId));
        // GetUnknownProfile returns the concrete profile subtype for an id without the caller
        // naming the type.
        Assert.IsType<ChampionProfile>(profiles.GetUnknownProfile("oliver"));
        // A typed lookup for an id that belongs to another profile type returns null instead of
        // throwing.
        Assert.Null(profiles.GetProfile<WeaponProfile>("sk0Oliver"));
    }

    [Fact]
    public void CatalogNumbersReadTheSameOnADeviceThatWritesDecimalsWithAComma()
    {
        // CurrentCulture is per thread, so it is saved here and restored in finally to keep the
        // German format from reaching later facts on the same thread.
        System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
        try
        {
            // de-DE writes the decimal separator as a comma; if the catalog numbers were parsed
            // with the current culture, the two values below would not come back as 4.5 and 0.15.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            TestGame.LogInAsGuest();

            Assert.Equal(4.5f, ProfileManager.Instance.GetPlayerProfile("astoria").ForwardSpeed);
            Assert.Equal(0.15f, ProfileManager.Instance.GetWeaponProfile("wp0AssaultRifle").FireRate);
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void AWeaponCatalogWithAnItemLackingItsReleaseVersionAndATwoFieldMovementModifierStillLoads()
    {
        // The callback edits the backend's weapon catalog, so the login that follows reads the
        // altered list.
        TestGame.LogInAsGuest("Tester", () =>
        {
            PlayFabBackend.GetCatalogItems(new GetCatalogItemsRequest { CatalogVersion = "Weapons" });
            // The list is read out of the backend's private dictionary by reference, so the
            // inserts below change what the backend serves.
            var catalogs = (Dictionary<string, List<CatalogItem>>)typeof(PlayFabBackend).GetField("_catalogs", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            List<CatalogItem> weapons = catalogs["Weapons"];
            // The rifle's CustomData, a JSON object of strings, is the template for both added
            // items. Each one therefore differs from a valid weapon in just the one field under
            // test.
            var rifle = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(weapons.Find(i => i.ItemId == "wp0AssaultRifle").CustomData);
            var unreleased = new Dictionary<string, string>(rifle);
            unreleased.Remove("ReleaseVersion");
            var slowing = new Dictionary<string, string>(rifle) { { "ModifyMovementSpeed", "0.5,2" } };
            // Inserted at index 0, the item with no release version is read before every other
            // weapon. A load that stopped at it would also lose wp0AssaultRifle, which is checked
            // below.
            weapons.Insert(0, new CatalogItem { ItemId = "wp1Unreleased", ItemClass = "weapon", DisplayName = "Unreleased", CustomData = System.Text.Json.JsonSerializer.Serialize(unreleased) });
            weapons.Add(new CatalogItem { ItemId = "wp1Slowing", ItemClass = "weapon", DisplayName = "Slowing", CustomData = System.Text.Json.JsonSerializer.Serialize(slowing) });
        });

        Assert.NotNull(ProfileManager.Instance.GetWeaponProfile("wp0AssaultRifle"));
        // An item without ReleaseVersion is skipped rather than given a profile, and the load goes
        // on.
        Assert.Null(ProfileManager.Instance.GetWeaponProfile("wp1Unreleased"));
        // A two-field "0.5,2" value is accepted, and its first field becomes the projectile
        // movement speed modifier.
        Assert.Equal(0.5f, ProfileManager.Instance.GetWeaponProfile("wp1Slowing").ProjectileMovementSpeedModifier);
    }

    [Fact]
    public void AnItemOfUnknownTypeAbortsTheProfileLoad()
    {
        TestGame.LogInAsGuest();
        bool completed = false;
        // Records whether LoadProfilesCompleted fires for the reload that meets the bad item.
        ProfileManager.Instance.LoadProfilesCompleted += () => completed = true;
        List<GameItem> catalog = GameItemManager.Instance.AllGameItems;
        // The original list is copied, so the unmodified catalog stays available for the restore
        // in finally.
        var items = new List<GameItem>(catalog);
        // A type no profile class handles, with an empty attribute list.
        items.Add(new GameItem { GameItemId = "gadget0", ItemType = "gadget", Attributes = new List<GameItemAttribute>() });

        // The catalog as the item proxy hands it to GameItemManager, which raises GameItemsPopulated.
        MethodInfo fetched = typeof(GameItemManager).GetMethod("HandleFetchGameItemsSucceeded", BindingFlags.Instance | BindingFlags.NonPublic);
        try
        {
            // MethodInfo.Invoke wraps whatever the method throws in TargetInvocationException; the
            // real exception is its InnerException.
            var thrown = Assert.Throws<TargetInvocationException>(() => fetched.Invoke(GameItemManager.Instance, new object[] { items }));

            Assert.IsType<ArgumentException>(thrown.InnerException);
            Assert.False(completed);
            // Profiles from before the aborted load do not survive it: oliver, present after the
            // login, is no longer found.
            Assert.Null(ProfileManager.Instance.GetPlayerProfile("oliver"));
        }
        finally
        {
            fetched.Invoke(GameItemManager.Instance, new object[] { catalog }); // the next ProfileManager reads these items
        }
    }

    [Fact]
    public void NewPlayerStartsWithEveryChampionsDefaultLoadout()
    {
        TestGame.LogInAsGuest();

        // The same string is both the local serialization and the Photon player's "Loadout" custom
        // property, so the room sees the loadout the client holds.
        Assert.Equal(DEFAULT_OLIVER_LOADOUT, Loadouts.SerializeCurrentLoadout());
        Assert.Equal(DEFAULT_OLIVER_LOADOUT, PhotonNetwork.player.customProperties["Loadout"]);
        // The start's custom-data writes complete asynchronously, so they are polled for rather
        // than read at once.
        Assert.True(EngineHost.RunUntil(() => UserManager.CustomDataValue("lastPlayedCharacter") == "oliver"
            && UserManager.CustomDataValue("equippedAccountIcon") == "oliverStareIcon", TestGame.TIMEOUT_SECONDS), "the start was not written");
        // Oliver is the only champion a new player owns, yet every other champion already has a
        // loadout whose skin and primary weapon are that profile's defaults.
        foreach (Enums.ChampionType champion in new[] { Enums.ChampionType.astoria, Enums.ChampionType.riggs, Enums.ChampionType.wil, Enums.ChampionType.graham })
        {
            Loadouts.SwitchCurrentLoadout(champion);
            ChampionProfile profile = Loadouts.GetCurrentPlayerProfile();
            Assert.Equal(champion, profile.ChampionOwner);
            Assert.Equal(profile.DefaultSkin, Loadouts.GetEquippedSkin().GameItemId);
            Assert.Equal(profile.DefaultPrimaryWeaponLabel, Loadouts.GetEquippedWeapon(Enums.WeaponSlots.Primary).GameItemId);
        }
    }

    [Fact]
    public void ReturningPlayerGetsTheLastPlayedChampionWithItsSavedLoadout()
    {
        TestGame.LogInAsGuest();
        Buy("riggs", Enums.CurrencyType.HardCurrency); // a purchase is equipped at once: a champion is switched to
        // Bought while riggs is current, so the dash lands in riggs' loadout.
        Buy("ab1Dash", Enums.CurrencyType.SoftCurrency);
        // Pausing triggers the save, as the pausing fact shows; the second of running frames lets
        // the save requests answer before the restart.
        EngineHost.Pause(true);
        EngineHost.RunFor(1f);

        TestGame.StartServicesAndLogIn(null); // the Login scene again (the next start) for the same device

        Assert.Equal(Enums.ChampionType.riggs, Loadouts.GetCurrentPlayerProfile().ChampionOwner);
        // The saved loadout comes back whole: ab1Dash sits first among the abilities, the slot the
        // ability fact shows it takes.
        Assert.Equal("Player;riggs|PrimaryWeapon;wp0AssaultRifle|SecondaryWeapon;wp0Pistol|Ability;ab1Dash;ab0Shield;ab0Heal"
            + "|Skin;sk0Riggs|Armor;default_Head;default_Body;default_Arms;default_Legs", Loadouts.SerializeCurrentLoadout());
    }

    [Fact]
    public void SelectingAnOwnedChampionSwitchesTheLoadoutOtherwiseOnlyPreviews()
    {
        TestGame.LogInAsGuest();
        Buy("riggs", Enums.CurrencyType.HardCurrency);
        // Waits until the champion switch from the purchase has been written, so the later write
        // of "oliver" is a fresh change.
        Assert.True(EngineHost.RunUntil(() => UserManager.CustomDataValue("lastPlayedCharacter") == "riggs", TestGame.TIMEOUT_SECONDS));
        MainMenuCharacterDisplayerController.Init(); // as the main menu's Awake does
        try
        {
            // Astoria is not owned, so picking her only changes what the displayer shows; the
            // current loadout stays riggs.
            SelectChampion("astoria");
            Assert.Equal(Enums.ChampionType.riggs, Loadouts.GetCurrentPlayerProfile().ChampionOwner);
            Assert.Equal("astoria", MainMenuCharacterDisplayerController.Instance.DisplayedChampion.GameItemId);

            // Oliver is owned, so the pick switches the loadout, and nothing equipped since the
            // start has changed it from the default.
            SelectChampion("oliver");
            Assert.Equal(Enums.ChampionType.oliver, Loadouts.GetCurrentPlayerProfile().ChampionOwner);
            Assert.Equal(DEFAULT_OLIVER_LOADOUT, Loadouts.SerializeCurrentLoadout());
            Assert.True(EngineHost.RunUntil(() => UserManager.CustomDataValue("lastPlayedCharacter") == "oliver", TestGame.TIMEOUT_SECONDS));
        }
        finally
        {
            DropCharacterDisplayer();
        }
    }

    [Fact]
    public void TheOwnedChampionRequirementAsksAboutTheItemsOwnChampions()
    {
        TestGame.LogInAsGuest(); // a new player owns oliver only
        MainMenuCharacterDisplayerController.Init();
        try
        {
            // The requirement needs only a component on a fresh GameObject, with no scene or
            // inspector wiring.
            var requirement = new GameObject("Requirement").AddComponent<ProfileBelongsToOwnedChampionOrNoChampionRequirement>();
            // An item tied to a champion passes only when that champion is owned: astoria's skin
            // fails and oliver's passes.
            Assert.False(requirement.ProfileMeetsRequirement(ProfileManager.Instance.GetSkinProfile("sk0Astoria")));
            Assert.True(requirement.ProfileMeetsRequirement(ProfileManager.Instance.GetSkinProfile("sk0Oliver")));
            Assert.True(requirement.ProfileMeetsRequirement(ProfileManager.Instance.GetWeaponProfile("wp0Shotgun")));
            // An item for everyone asks about the champion on display.
            Assert.True(requirement.ProfileMeetsRequirement(ProfileManager.Instance.GetWeaponProfile("wp0AssaultRifle")));
            // Puts an unowned champion on display, so the same item for everyone now fails.
            SelectChampion("astoria");
            Assert.False(requirement.ProfileMeetsRequirement(ProfileManager.Instance.GetWeaponProfile("wp0AssaultRifle")));
        }
        finally
        {
            DropCharacterDisplayer();
        }
    }

    [Fact]
    public void SelectingAWeaponEquipsItInItsSlotOnlyWhenOwned()
    {
        TestGame.LogInAsGuest();
        UseEmptyOliverLoadout();

        // The shotgun is not owned, so the selection leaves the empty primary slot as it was.
        SelectWeapon("wp0Shotgun");
        Assert.Null(Loadouts.GetEquippedWeapon(Enums.WeaponSlots.Primary));

        // The pistol goes to the secondary slot, the one its profile names, and the primary slot
        // stays empty.
        SelectWeapon("wp0Pistol");
        Assert.Null(Loadouts.GetEquippedWeapon(Enums.WeaponSlots.Primary));
        Assert.Equal("wp0Pistol", Loadouts.GetEquippedWeapon(Enums.WeaponSlots.Secondary).GameItemId);

        SelectWeapon("wp0AssaultRifle");
        Assert.Equal("wp0AssaultRifle", Loadouts.GetEquippedWeapon(Enums.WeaponSlots.Primary).GameItemId);
    }

    [Fact]
    public void SelectingASkinEquipsItOnlyWhenOwned()
    {
        TestGame.LogInAsGuest();
        UseEmptyOliverLoadout();

        // Astoria's skin is not owned, so no skin gets equipped.
        SelectSkin("sk0Astoria");
        Assert.Null(Loadouts.GetEquippedSkin());

        SelectSkin("sk0Oliver");
        Assert.Equal("sk0Oliver", Loadouts.GetEquippedSkin().GameItemId);
    }

    [Fact]
    public void SelectingArmorEquipsItInItsSlotOnlyWhenOwned()
    {
        TestGame.LogInAsGuest();
        UseEmptyOliverLoadout();
        // Not yet owned, so the head slot keeps reading as the default piece.
        SelectArmor("ar0OliverHead");
        Assert.Equal("default_Head", Loadouts.GetArmorAtSlot(Enums.ArmorSlots.Head).GameItemId);

        // Armor pieces are priced in their own per-champion currency, granted inside Buy.
        Buy("ar0OliverHead", Enums.CurrencyType.OliverArmorPiece);
        // A purchase is equipped at once, so the loadout is emptied again to check that the
        // selection alone equips it.
        UseEmptyOliverLoadout();
        SelectArmor("ar0OliverHead");

        // AllArmor lists the slots in the order Head, Body, Arms, Legs; only the head changed.
        Assert.Equal(new[] { "ar0OliverHead", "default_Body", "default_Arms", "default_Legs" },
            Loadouts.GetArmor().AllArmor.Select(p => p.GameItemId));
    }

    [Fact]
    public void SelectingAnAbilityEquipsItInTheSlotOfItsTierOnlyWhenOwnedAndNeverReplacesJump()
    {
        TestGame.LogInAsGuest();
        UseEmptyOliverLoadout();

        // The dash is not owned yet, jump is never placed anywhere, and the owned shield goes to
        // Slot2; slots 1 and 3 stay empty.
        SelectAbility("ab1Dash");
        SelectAbility("jump");
        SelectAbility("ab0Shield");

        Assert.Null(Loadouts.GetEquippedAbility(Enums.AbilitySlot.Slot1));
        Assert.Null(Loadouts.GetEquippedAbility(Enums.AbilitySlot.Jump));
        Assert.Equal("ab0Shield", Loadouts.GetEquippedAbility(Enums.AbilitySlot.Slot2).GameItemId);
        Assert.Null(Loadouts.GetEquippedAbility(Enums.AbilitySlot.Slot3));

        Buy("ab1Dash", Enums.CurrencyType.SoftCurrency);
        // Emptied again after the purchase so that only the selection below can equip the dash,
        // into Slot1.
        UseEmptyOliverLoadout();
        SelectAbility("ab1Dash");
        Assert.Equal("ab1Dash", Loadouts.GetEquippedAbility(Enums.AbilitySlot.Slot1).GameItemId);
    }

    [Fact]
    public void PausingSavesTheLoadoutsToCharacterDataAndThePhotonPlayer()
    {
        TestGame.LogInAsGuest();
        Buy("wp0Shotgun", Enums.CurrencyType.SoftCurrency); // a purchase is equipped at once

        // The Photon property is written during the pause call itself, and the character data is
        // written asynchronously.
        EngineHost.Pause(true);

        // The purchased shotgun took the primary slot, so the expectation is the default loadout
        // with the rifle's id swapped for it.
        string expected = DEFAULT_OLIVER_LOADOUT.Replace("wp0AssaultRifle", "wp0Shotgun");
        Assert.Equal(expected, PhotonNetwork.player.customProperties["Loadout"]);
        Assert.True(EngineHost.RunUntil(() => CharacterManager.GetCharactersData(Enums.ChampionType.oliver, "equippedPrimaryWeapon") == "wp0Shotgun",
            TestGame.TIMEOUT_SECONDS), "the character data was not saved");
        // A default armor piece is stored in character data as "None" rather than under its own
        // id.
        Assert.Equal("None", CharacterManager.GetCharactersData(Enums.ChampionType.oliver, "equippedArmorHead"));
    }

    /// <summary>
    /// The displayer stays subscribed to the menu's static events for the rest of the process (its finaliser would
    /// unsubscribe it); with no scene around it, later tests must not reach it.
    /// </summary>
    private static void DropCharacterDisplayer()
    {
        // The private static _instance field holds the displayer; it is read once so each delegate
        // below is built for that object.
        FieldInfo instanceField = typeof(MainMenuCharacterDisplayerController).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic);
        object displayer = instanceField.GetValue(null);
        // CreateDelegate builds a delegate for the same target and method, which compares equal to
        // the subscribed one, so RemoveEventHandler finds and removes it. The target is null
        // because the events are static.
        Unsubscribe(typeof(UIEquipMenuChampionGridController), "ChampionSelected", displayer, "HandleChampionSelected");
        Unsubscribe(typeof(UIEquipMenuWeaponGridController), "WeaponSelected", displayer, "HandleWeaponSelected");
        Unsubscribe(typeof(UIEquipMenuSkinGridController), "SkinSelected", displayer, "HandleSkinSelected");
        Unsubscribe(typeof(UIEquipMenuArmorGridController), "ArmorSelected", displayer, "HandleArmorSelected");
        Unsubscribe(typeof(MainMenuSceneController), "MainMenuStateChanged", displayer, "HandleMainMenuStateChanged");
        Unsubscribe(typeof(UIEquipMenu), "LoadoutCategorySelected", displayer, "HandleSwitchingToDifferentLoadoutCategory");
        // Clears the singleton field once the displayer has been detached from all six events.
        instanceField.SetValue(null, null);
    }

    private static void Unsubscribe(Type owner, string eventName, object target, string method)
    {
        // GetEvent without binding flags finds public events only, so these names must be the
        // public static events.
        EventInfo e = owner.GetEvent(eventName);
        e.RemoveEventHandler(null, Delegate.CreateDelegate(e.EventHandlerType, target, method));
    }

    #region Profile side bar

    /// <summary>
    /// Reads the text of one of the page's private Text fields, looked up by field name.
    /// </summary>
    private static string Text(UIProfilePage page, string field)
    {
        return TestGame.GetField<Text>(page, field).text;
    }

    private static bool EditButtonsShown(UIProfilePage page)
    {
        // The own profile shows both edit buttons; another player's profile shows neither, so both
        // must be active.
        return page.transform.Find("EditIcon").gameObject.activeSelf && page.transform.Find("EditName").gameObject.activeSelf;
    }

    /// <summary>The side bar with its profile tab and page, and the popups UIConfirmMenu shows.</summary>
    private static UIProfilePage AddSideBar()
    {
        var root = new GameObject("SideBar");
        // The root stays inactive while fields are assigned, so the components' Awake (which Unity
        // runs on activation) finds every reference set.
        root.SetActive(false);
        UIMainMenuSideBar sideBar = root.AddComponent<UIMainMenuSideBar>();

        UIProfilePage page = TestGame.AddChild<UIProfilePage>(root, "ProfilePage");
        foreach (string text in new[] { "_displayNameText", "_gamesText", "_killsText", "_winsText", "_currentXP", "_totalXPForLevel", "_level" })
        {
            // Each Text child is named after the field it fills, which keeps the wiring readable
            // in the hierarchy.
            TestGame.SetField(page, text, TestGame.AddChild<Text>(page.gameObject, text));
        }
        TestGame.SetField(page, "_profileIcon", TestGame.AddChild<Image>(page.gameObject, "Icon"));
        TestGame.SetField(page, "_editProfileIconButton", TestGame.AddChild<Button>(page.gameObject, "EditIcon"));
        TestGame.SetField(page, "_editDisplayNameButton", TestGame.AddChild<Button>(page.gameObject, "EditName"));
        Image xpFill = TestGame.AddChild<Image>(page.gameObject, "XpBar");
        // The XP bar is a UICutoffBar on the same object as an Image.
        TestGame.SetField(page, "_xpBar", xpFill.gameObject.AddComponent<UICutoffBar>());

        UITabController tabs = TestGame.AddChild<UITabController>(root, "Tabs");
        TestGame.SetField(tabs, "_tabGroup", tabs.gameObject.AddComponent<ToggleGroup>());
        // A single tab pairs the profile toggle with the page object, so the tab controller has
        // the page to switch to.
        TestGame.SetField(tabs, "_tabTogglePairs", new List<TabTogglePair> { new TabTogglePair { Toggle = TestGame.AddChild<Toggle>(tabs.gameObject, "ProfileTab"), TabContent = page.gameObject } });

        TestGame.SetField(sideBar, "_sideBarTabController", tabs);
        TestGame.SetField(sideBar, "_profilePage", page);
        TestGame.SetField(sideBar, "_openButton", TestGame.AddChild<Button>(root, "Open"));
        TestGame.SetField(sideBar, "_closeButton", TestGame.AddChild<Button>(root, "Close"));
        TestGame.SetField(sideBar, "_content", TestGame.AddChild<RectTransform>(root, "Content"));
        TestGame.SetField(sideBar, "_dimmer", TestGame.AddChild<Image>(root, "Dimmer"));
        TestGame.SetField(sideBar, "_arrowFlip", TestGame.AddChild<UnityEngine.UI.Extensions.UIFlippable>(root, "Arrow"));
        TestGame.SetField(sideBar, "_openCloseDuration", 0.3f);
        root.SetActive(true);

        // The error popup fact needs the UIConfirmMenu prefabs in place before the page asks for
        // one.
        TestGame.AddConfirmPopupPrefabs();

        // The menu is up once the start's own data writes are answered (UserManager tags every data answer with the
        // player last asked about).
        EngineHost.RunFor(2f);
        return page;
    }

    /// <summary>What the title records when a player's match ends (its MatchCompleted script).</summary>
    private static void MatchOnTitle(string playFabId, string result, int kills)
    {
        // Runs the title's MatchCompleted script directly for any player id, without a match or
        // that player's client; the characterId parameter is left empty.
        PlayFabBackend.RunCloudScript(playFabId, new RunCloudScriptRequest
        {
            ActionId = "MatchCompleted",
            Params = new { matchResults = result, kills = kills, deaths = 1, highestKillStreak = 2, characterId = string.Empty }
        });
    }

    /// <summary>Another player of the title, as their own client left them: named, an icon saved (public) or not, one match won.</summary>
    private static string OtherPlayer(string displayName, bool savedIcon)
    {
        // Each display name doubles as the device id, so each call creates a separate account.
        string id = PlayFabBackend.LoginWithAndroidDeviceID(new LoginWithAndroidDeviceIDRequest { AndroidDeviceId = displayName, CreateAccount = true }).PlayFabId;
        PlayFabBackend.UpdateUserTitleDisplayName(id, new UpdateUserTitleDisplayNameRequest { DisplayName = displayName });
        if (savedIcon)
        {
            // Public permission lets other players read the icon. Passing false leaves no icon at
            // all, which the error-popup fact relies on.
            PlayFabBackend.UpdateUserData(id, new UpdateUserDataRequest
            {
                Data = new Dictionary<string, string> { { "equippedAccountIcon", "oliverStareIcon" } },
                Permission = UserDataPermission.Public
            });
        }
        // One won match with 9 kills: the side-bar fact expects games 1 and kills 9.
        MatchOnTitle(id, "won", 9);
        return id;
    }

    [Fact]
    public void OwnProfileShowsGamesKillsWinsAndLevelWithEditButtons()
    {
        TestGame.LogInAsGuest("Tester");
        // Two matches, won with 5 kills and lost with 2: games 2, kills 5 + 2 = 7, wins 1, as
        // asserted below.
        MatchOnTitle(UserManager.CurrentUser.UserId, "won", 5);
        MatchOnTitle(UserManager.CurrentUser.UserId, "lost", 2);
        UserStatisticsManager.FetchUserStatistics();
        // Waiting for gamesLost to reach 1 ensures both matches are in the fetched statistics
        // before the page reads them.
        Assert.True(EngineHost.RunUntil(() => UserStatisticsManager.UserStatistics[Enums.UserStat.gamesLost] == 1, TestGame.TIMEOUT_SECONDS));
        UIProfilePage page = AddSideBar();
        // The button's private _button field is set in the creation callback, before the component
        // wakes.
        UIDisplayLocalPlayerProfile button = TestGame.CreateSceneObject<UIDisplayLocalPlayerProfile>("ProfileButton",
            b => TestGame.SetField(b, "_button", b.gameObject.AddComponent<Button>()));

        button.GetComponent<Button>().onClick.Invoke();

        Assert.Equal("Tester", Text(page, "_displayNameText"));
        Assert.Equal("2", Text(page, "_gamesText"));
        Assert.Equal("7", Text(page, "_killsText"));
        Assert.Equal("1", Text(page, "_winsText"));
        // No experience yet: level 1, "0 / 1000" (accountBaseXP).
        Assert.Equal("1", Text(page, "_level"));
        // The two fields are read together: the current XP text and the total-for-level text.
        Assert.Equal("0 / 1000", Text(page, "_currentXP") + Text(page, "_totalXPForLevel"));
        Assert.True(EditButtonsShown(page));
    }

    [Fact]
    public void AnotherPlayersProfileIsFetchedInThreePartsWithoutEditButtons()
    {
        TestGame.LogInAsGuest("Tester");
        string rival = OtherPlayer("Rival", true);
        UIProfilePage page = AddSideBar();

        UIMainMenuSideBar.Open(rival); // as a chat message's sender does, with no name known here

        // Polled, because the other player's profile arrives in separate requests over several
        // frames.
        Assert.True(EngineHost.RunUntil(() => Text(page, "_displayNameText") == "Rival", TestGame.TIMEOUT_SECONDS), "the profile was not shown");
        Assert.Equal("1", Text(page, "_gamesText"));
        Assert.Equal("9", Text(page, "_killsText"));
        Assert.False(EditButtonsShown(page));
    }

    [Fact]
    public void AnotherPlayersDataFetchedWhileTheOwnIsStillOutIsNotTakenForTheOwn()
    {
        TestGame.LogInAsGuest("Tester");
        string rival = OtherPlayer("Rival", true);
        // Lets the start's own writes settle before the data used below is written.
        EngineHost.RunFor(1f);
        // A value written on another device.
        PlayFabBackend.UpdateUserData(UserManager.CurrentUser.UserId, new UpdateUserDataRequest
        {
            Data = new Dictionary<string, string> { { "note", "from another device" } }
        });
        var replies = new List<string>();
        // Each answer carries the id it belongs to under "PFID", which is how the two replies are
        // told apart.
        Action<Dictionary<string, string>> onFetched = data => replies.Add(data["PFID"]);
        UserManager.CustomDataFetchSucceeded += onFetched;

        // The own data fetched again (as after a save), and the rival's icon fetched by the side bar, before either answers.
        UserManager.FetchUserCustomData(UserManager.CurrentUser.UserId);
        // The rival's fetch asks for a single key, just as the side bar does for the icon.
        UserManager.FetchUserCustomData(rival, new List<string> { "equippedAccountIcon" });
        bool answered = EngineHost.RunUntil(() => replies.Count == 2, TestGame.TIMEOUT_SECONDS);
        UserManager.CustomDataFetchSucceeded -= onFetched;

        Assert.True(answered, "the fetches were not answered");
        // Ordered on both sides, because the two answers may arrive in either order.
        Assert.Equal(new[] { UserManager.CurrentUser.UserId, rival }.OrderBy(id => id), replies.OrderBy(id => id));
        // The own data shows the note written elsewhere, so the rival's answer was not stored as
        // the own.
        Assert.Equal("from another device", UserManager.CustomDataValue("note"));
    }

    [Fact]
    public void AProfilePartThatCannotBeReadEndsInAnErrorPopup()
    {
        TestGame.LogInAsGuest("Tester");
        string rival = OtherPlayer("Rival", false);
        UIProfilePage page = AddSideBar();

        // The name is passed here, so only the other parts need fetching.
        UIMainMenuSideBar.Open(rival, "Rival");
        // The rival saved no icon, so the custom-data part fails and the page shows an error
        // popup.
        Assert.True(EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<UIConfirmMenu>() != null, TestGame.TIMEOUT_SECONDS), "no error popup");
        Assert.Equal("Failed to fetch profile for user. - Player Custom Data Error",
            UnityEngine.Object.FindObjectOfType<UIConfirmMenu>().transform.Find("Message").GetComponent<Text>().text);
        EngineHost.RunFor(1f);
        // After the failure the games text is still empty; no partial profile is filled in.
        Assert.Equal(string.Empty, Text(page, "_gamesText"));
    }

    #endregion
}
