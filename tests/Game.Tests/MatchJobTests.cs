/*
 * Drives the match code inside a hosted engine loop and an in-process Photon server, then checks
 * the scores, stats, events and room properties that result. Most match tests build on each
 * other's helpers in a fixed order: QuickPlay adds the prefabs during a guest login and joins a
 * Team DeathMatch, JoinRival adds a second client, and StartMatch starts the match and maps both
 * Photon players to the view ids that Kill passes. Tests that end a match finish with
 * RunUntilRewardsArrive, which waits for the statistics fetch that follows. Player tests also load
 * a one-spawn level and let an Arena object spawn the local player. Challenge tests skip
 * matchmaking and build a challenge directly from a profile and a parameter table. Private fields,
 * properties and methods are reached through reflection wherever setup or inspection needs them.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Game modes and the match: a Team DeathMatch joined by quick play on
/// the in-process Photon server, with a rival that joins the room; its score, clock, end and rewards; player stats, team
/// assignment and kill coins; the local player's spawn, its jump, its abilities, melee through one and the
/// weapon editor on it; the daily challenges' parameters and goals where they run without a level.
/// </summary>
public class MatchJobTests
{
    /// <summary>
    /// Upper bound in seconds for each RunUntil wait here; a condition not met by then makes
    /// RunUntil return false, and the Assert.True wrapped around it fails with the given message.
    /// </summary>
    private const float TIMEOUT_SECONDS = TestGame.TIMEOUT_SECONDS;

    /// <summary>What the spawned player objects register with IdManager: their view ids (NetworkPlayerComponent.Awake).</summary>
    private const int LOCAL_ID = 1001;
    /// <summary>
    /// Kill and the damage infos pass these view ids, not Photon player ids; StartMatch links each
    /// one to its PhotonPlayer in IdManager.
    /// </summary>
    private const int RIVAL_ID = 2001;

    /// <summary>
    /// The prefabs a match loads from Resources: the GameManager (BBLGameManager.Instance) and the match loading popup.
    /// Also drops the plain singletons that still hear the previous test's manager, as a fresh process would have none.
    /// </summary>
    private static void AddMatchAssets()
    {
        // The GameManager prefab goes in first, and the loading popup after it.
        TestGame.AddGameManagerPrefab();
        TestGame.AddMatchLoadingPopupPrefab();

        // The field is private and static, so reflection is the only way shown to clear it; if the
        // field were renamed, GetField would return null and this line would throw a
        // NullReferenceException.
        typeof(PlayerInfoManager).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        // Empties IdManager so the fixed ids that StartMatch and the challenge tests register
        // start from an empty registry in each test.
        IdManager.Instance.ClearLists();
    }

    /// <summary>Logs in and quick-plays (MatchMakingManager.AutoJoinGame): with no room listed it creates a Team DeathMatch.</summary>
    private static void QuickPlay(System.Action addAssets = null)
    {
        // The lambda is handed to the login, so the match prefabs and any test-specific ones (such
        // as AddPlayerAssets) are registered before matchmaking and the spawn load them.
        TestGame.LogInAsGuest("Tester", () => { AddMatchAssets(); addAssets?.Invoke(); });
        // Matchmaking starts only once the client is in the lobby, where the room list that
        // AutoJoinGame checks is known.
        Assert.True(EngineHost.RunUntil(() => PhotonNetwork.insideLobby, TIMEOUT_SECONDS), "the lobby was not reached");
        MatchMakingManager.AutoJoinGame();
        // Waits on the manager's game mode type, not just on being in a room, so QuickPlay returns
        // only once the DeathMatch mode has been set up.
        Assert.True(EngineHost.RunUntil(() => BBLGameManager.Instance.CurrentGameModeType == Enums.GameModeType.DeathMatch, TIMEOUT_SECONDS),
            "no Team DeathMatch was joined");
        // One more frame lets whatever was started on the join frame run before the caller acts.
        EngineHost.Step();
    }

    /// <summary>Another client joins; its BBLGameManager gave it the default team (Blue) before it joined.</summary>
    private static PhotonPlayer JoinRival(string name = "Rival")
    {
        // The rival arrives with Blue in its Team property. The team-assignment test shows that
        // the first joiner is then moved to Red (its Team property reads Red), so with one rival
        // the teams are one against one.
        return PhotonServer.AddRemotePlayer(PhotonNetwork.room.name, name, new Hashtable { { "Team", (int)Enums.TeamColors.Blue } });
    }

    /// <summary>As the matchmaking panel does once enough players are in; the match starts after the countdown.</summary>
    private static void StartMatch(PhotonPlayer rival)
    {
        // StartGame only begins the countdown; RunUntil steps frames until MatchHasStarted turns
        // true.
        BBLGameManager.Instance.StartGame();
        Assert.True(EngineHost.RunUntil(() => BBLGameManager.Instance.MatchHasStarted, TIMEOUT_SECONDS), "the match did not start");
        // These tests spawn no player objects for the registrations to come from, so each Photon
        // player id is mapped to its view id directly. Without this, DeathByPlayer could not
        // resolve the ids that Kill passes.
        IdManager.Instance.AddPlayer(PhotonNetwork.player.ID, LOCAL_ID, PhotonNetwork.playerName, null);
        IdManager.Instance.AddPlayer(rival.ID, RIVAL_ID, rival.name, null);
    }

    /// <summary>A player's death as Player.Dead hands it on.</summary>
    private static void Kill(int victimId, int attackerId)
    {
        // Deaths are reported straight to the manager, so no health is involved. An AttackerId of
        // -1, or the victim's own id, is a death with no other player as attacker; the DeathMatch
        // tests show it scores for the victim's opposing team.
        BBLGameManager.Instance.DeathByPlayer(new DamageInfo { VictimId = victimId, AttackerId = attackerId, DamageAmount = 100f });
    }

    /// <summary>
    /// After the match ended: runs until its rewards are in (MatchCompleted answered, the statistics fetched again), where
    /// the game goes on to its end popups; the match's handlers are then off the static events.
    /// </summary>
    private static void RunUntilRewardsArrive()
    {
        // Set by a handler on a static event, so the wait below can poll a local flag.
        bool statisticsFetched = false;
        System.Action<Dictionary<Enums.UserStat, int>> onFetched = s => statisticsFetched = true;
        UserStatisticsManager.FetchUsersStatisticsSucceeded += onFetched;
        // The result is kept in a variable so the handler is removed before the assert can throw;
        // a failed wait then leaves nothing subscribed to the static event for later tests.
        bool fetched = EngineHost.RunUntil(() => statisticsFetched, TIMEOUT_SECONDS);
        UserStatisticsManager.FetchUsersStatisticsSucceeded -= onFetched;
        Assert.True(fetched, "the statistics were not fetched after the match");
    }

    /// <summary>
    /// The prefabs the local player's spawn loads: the champion (Player with its model, the network component, a
    /// WeaponController, the CharacterController's centre a unit above its feet), the model, the ability controller
    /// with its four slots, the melee weapon and the weapon models with their damage dealers.
    /// </summary>
    private static void AddPlayerAssets()
    {
        // The Model builder fills this and the Oliver builder reads it, so Model is added first.
        GameObject modelPrefab = null;
        TestGame.AddPrefab("Model", model => {
            modelPrefab = model;
            // The animation component gets a lower-animation list holding only an Idle entry, set
            // through its private field.
            TestGame.SetField(model.AddComponent<AnimationComponent>(), "_lowerAnimationsList",
                new List<AnimationComponent.AnimationTypeComponent> { new AnimationComponent.AnimationTypeComponent(Enums.AnimationType.Idle) });
            // The hand transform is a child named "Hand" on the model itself.
            TestGame.SetField(model.AddComponent<CharacterModel>(), "_handTransform", TestGame.AddChild(model, "Hand").transform);
        });
        TestGame.AddPrefab("Characters/Oliver", character => {
            TestGame.SetField(character.AddComponent<Player>(), "_characterPrefab", modelPrefab);
            character.AddComponent<NetworkPlayerComponent>();
            character.AddComponent<WeaponController>();
            // With a CharacterController of the default height 2, a centre one unit up puts the
            // capsule's bottom at the transform's position. This is why the jump test expects a
            // grounded y near 0 on a floor whose top is at 0.
            character.GetComponent<CharacterController>().center = Vector3.up;
        });
        TestGame.AddPrefab("Abilities/AbilityController", prefab => {
            AbilityController abilities = prefab.AddComponent<AbilityController>();
            // Each AbilitySlot value gets its own child slot controller named after the value.
            foreach (Enums.AbilitySlot slot in System.Enum.GetValues(typeof(Enums.AbilitySlot)))
            {
                AbilitySlotController slotController = TestGame.AddChild<AbilitySlotController>(prefab, slot.ToString());
                TestGame.SetField(slotController, "_slot", slot);
                // Jump is stored in _jumpController; every other slot uses the pattern "_ability"
                // + slot + "Controller", so Slot1 goes into _abilitySlot1Controller.
                TestGame.SetField(abilities, slot == Enums.AbilitySlot.Jump ? "_jumpController" : "_ability" + slot + "Controller", slotController);
            }
        });
        TestGame.AddPrefab("MeleeWeapons/MeleeTest", melee => melee.AddComponent<DamageDealer>());
        // Both weapon models are built the same way, each with a DamageDealer and a WeaponModel
        // whose renderer is a MeshRenderer on the same object.
        foreach (string weapon in new[] { "AssaultRifleRank1", "Pistol" })
            TestGame.AddPrefab("Weapons/" + weapon, model => {
                model.AddComponent<DamageDealer>();
                TestGame.SetField(model.AddComponent<WeaponModel>(), "_renderer", model.AddComponent<MeshRenderer>());
            });
    }

    /// <summary>Quick play (and the match started, if asked) into a level with a team spawn a unit above a floor collider,
    /// where the Arena scene object spawns the local player (GameObjectManager.CreateLocalPlayer).</summary>
    private static Player SpawnLocalPlayer(bool startMatch = false)
    {
        // AddPlayerAssets is passed so the player prefabs are registered during the login,
        // together with the match assets.
        QuickPlay(AddPlayerAssets);
        // The match is started before the level loads, so the player spawns into a running match.
        if (startMatch) StartMatch(JoinRival());
        // One team spawn at y 1. The floor box below has centre -0.5 and height 1, so its top is
        // at 0 and the player starts one unit above it and falls onto it.
        TestGame.LoadLevel("{\"Team Spawns\":[{\"name\":\"TeamSpawn\",\"position.y\":1}]}");
        var floor = new GameObject("Floor").AddComponent<BoxCollider>();
        floor.center = new Vector3(0f, -0.5f, 0f);
        floor.size = new Vector3(20f, 1f, 20f);
        // Creating the Arena object is what triggers the spawn; the wait below polls for its
        // result.
        new GameObject("Arena").AddComponent<Arena>();
        Assert.True(EngineHost.RunUntil(() => GameObjectManager.Instance.LocalPlayer != null, TIMEOUT_SECONDS), "no local player spawned");
        // The wait checks the LocalPlayer GameObject, while the Player component is what gets
        // returned.
        return GameObjectManager.Instance.LocalPlayerComponent;
    }

    /// <summary>The spawned local player in a started match; the game mode hands it control after the loading delay.</summary>
    private static Player SpawnInAMatch()
    {
        Player player = SpawnLocalPlayer(true);
        // Control arrives only after the game mode's loading delay, so callers that press
        // abilities must wait for IsControllable.
        Assert.True(EngineHost.RunUntil(() => player.IsControllable, TIMEOUT_SECONDS), "the player was not given control");
        return player;
    }

    /// <summary>A press of the HUD's ability button: the touch input's flag for its slot (as ProcessButtonAction sets it)
    /// for one frame, which EquipmentController reads.</summary>
    private static void PressAbility(Player player, string slot)
    {
        // The property is looked up by name, so "Slot1" reads AbilitySlot1. An unknown slot name
        // makes GetProperty return null, and the next line throws.
        PropertyInfo flag = typeof(InputStrategyBase).GetProperty("Ability" + slot);
        flag.SetValue(player.GetComponent<InputStrategyBase>(), true);
        // Exactly one frame runs with the flag set, so EquipmentController sees one press;
        // clearing the flag afterwards stops it from firing again on the next frame.
        EngineHost.Step();
        flag.SetValue(player.GetComponent<InputStrategyBase>(), false);
    }

    // ---- local player spawn, jump ----

    [Fact]
    public void LocalPlayerSpawnsWithItsModelAndRunsFramesWithoutAnException()
    {
        Player player = null;
        // Captures the log across the spawn and one second of frames, so an exception logged in
        // any of those frames shows up in the check below.
        string log = TestGame.Log(() => {
            player = SpawnLocalPlayer();
            EngineHost.RunFor(1f);
        });
        Assert.NotNull(player.CharacterModelComponent);
        // Same instance, not just equal: the player's animation component is the one on its
        // spawned model.
        Assert.Same(player.CharacterModelComponent.CharacterAnimationComponent, player.PlayerAnimationComponent);
        Assert.DoesNotContain("[Exception]", log);
    }

    [Fact]
    public void JumpFromAFloorColliderLandsBackOnIt()
    {
        Player player = SpawnLocalPlayer();
        var motor = player.GetComponent<CharacterMotor>();
        // The player falls from the spawn at y 1 until the motor reports it grounded.
        Assert.True(EngineHost.RunUntil(() => motor.grounded, 2f), "the player did not land on the floor");
        float floorY = player.transform.position.y;
        // The floor's top is at 0; the small upper margin allows for the controller's skin.
        Assert.InRange(floorY, 0f, 0.05f);

        // As the jump input does once GameMode hands over control.
        player.ToggleControllability(true);
        // The jump is used through the ability controller rather than the input flag, so no
        // started match is needed; the control toggle above is what lets it act.
        player.EquipmentControllerComponent.AbilityController.UseAbility(Enums.AbilitySlot.Jump);
        // Rising more than 1.5 above the floor within a second shows the jump force was applied.
        Assert.True(EngineHost.RunUntil(() => player.transform.position.y > floorY + 1.5f, 1f), "the player did not jump");
        Assert.True(EngineHost.RunUntil(() => motor.grounded, 2f), "the player did not land");
        // Compared to three decimal places: the landing must come back to the same grounded
        // height.
        Assert.Equal(floorY, player.transform.position.y, 3);
    }

    // ---- weapon editor ----

    [Fact]
    public void WeaponEditorCreateEquipsAWeaponWithTheTypedStats()
    {
        Player player = SpawnLocalPlayer();
        player.gameObject.AddComponent<WeaponEditor>();
        // Each editor button is pressed by its label, with a frame after each press so it is
        // handled before the next one.
        EngineHost.PressButton("Model");
        EngineHost.Step();
        EngineHost.PressButton("Pistol");
        EngineHost.Step();
        EngineHost.PressButton("None");
        EngineHost.Step();
        string[] fields = { "Fire Rate", "Damage", "Ammo Capacity", "Reload Time", "Time To Live", "Projectile Speed" };
        // Fills the fields in order with 2 through 7: Fire Rate gets "2" and Projectile Speed gets
        // "7". The assert below expects the profile's values in the same order.
        for (int i = 0; i < fields.Length; i++) EngineHost.TypeIntoField(fields[i], (i + 2).ToString());
        EngineHost.PressButton("Create");
        EngineHost.Step();

        // Create has equipped the new profile on the player's current weapon, with Pistol as its
        // prefab name.
        WeaponProfile weapon = player.CurrentWeapon.Profile;
        Assert.Equal("Pistol", weapon.WeaponPrefabName);
        Assert.Equal(new[] { 2f, 3f, 4f, 5f, 6f, 7f },
            new[] { weapon.FireRate, weapon.Damage, weapon.AmmoCapacity, weapon.ReloadTime, weapon.TimeToLive, weapon.ProjectileSpeed });
    }

    /// <summary>
    /// Teams is indexed by the TeamColors value cast to int.
    /// </summary>
    private static Team Blue { get { return BBLGameManager.Instance.Teams[(int)Enums.TeamColors.Blue]; } }
    private static Team Red { get { return BBLGameManager.Instance.Teams[(int)Enums.TeamColors.Red]; } }

    // ---- Team DeathMatch ----

    [Fact]
    public void TeamDeathMatchScoresKillsForTheAttackersTeamWarnsOneKillBeforeTheLimitAndEndsWithTheWinner()
    {
        QuickPlay();
        PhotonPlayer rival = JoinRival();
        StartMatch(rival);
        var announcements = new List<string>();
        var winners = new List<Enums.TeamNumbers>();
        BBLGameManager.Instance.Announcement += announcements.Add;
        BBLGameManager.Instance.OnMatchEnded += winners.Add;
        // The kill limit is read from the manager, so the test does not depend on its value.
        int limit = BBLGameManager.Instance.MatchEndPoints;

        // The rival kills the local player, who is on Blue, so Red's count becomes 1.
        Kill(LOCAL_ID, RIVAL_ID);
        // Leaves Blue one short of the limit; with a limit of 10, this gives Blue 9 and Red 1.
        for (int i = 0; i < limit - 1; i++) Kill(RIVAL_ID, LOCAL_ID);
        Assert.Equal(limit - 1, Blue.Kills);
        Assert.Equal(1, Red.Kills);
        // Exactly one announcement, made when Blue reached one short of the limit; Red's single
        // kill produced none.
        Assert.Equal(new[] { "Blue Team is 1 kills away from victory!" }, announcements);
        Assert.False(BBLGameManager.Instance.GameEnded);

        // The kill that reaches the limit ends the match at once, within the same call.
        Kill(RIVAL_ID, LOCAL_ID);
        // Blue's win is reported as TeamNumbers.One.
        Assert.Equal(new[] { Enums.TeamNumbers.One }, winners);
        Assert.True(BBLGameManager.Instance.GameEnded);
        Assert.False(BBLGameManager.Instance.MatchHasStarted);
        // The end is also written into the room's custom properties: Started is false and HasEnded
        // is true.
        Assert.False((bool)PhotonNetwork.room.customProperties["Started"]);
        Assert.True((bool)PhotonNetwork.room.customProperties["HasEnded"]);
        // Waits for the rewards to arrive, so that the match's handlers are off the static events
        // before the next test.
        RunUntilRewardsArrive();
    }

    [Fact]
    public void TeamDeathMatchGivesADeathWithoutAPlayerAttackerToTheOtherTeamAndEndsWhenATeamIsLeftEmpty()
    {
        QuickPlay();
        PhotonPlayer rival = JoinRival();
        StartMatch(rival);
        var winners = new List<Enums.TeamNumbers>();
        BBLGameManager.Instance.OnMatchEnded += winners.Add;

        // A death with no player attacker scores for the other team: Blue's player dies, so Red's
        // kill count becomes 1.
        Kill(LOCAL_ID, -1);
        Assert.Equal(0, Blue.Kills);
        Assert.Equal(1, Red.Kills);
        // The rival's death with no player attacker gives Blue a kill.
        Kill(RIVAL_ID, -1);
        Assert.Equal(1, Blue.Kills);
        // Blue's death count is still 1: only its own player's death counts toward it.
        Assert.Equal(1, Blue.Deaths);

        // A suicide scores for the other team too.
        Kill(LOCAL_ID, LOCAL_ID);
        // The suicide brings Red to 2 kills, against Blue's 1.
        Assert.Equal(2, Red.Kills);

        // Red still leads; the rival leaving empties Red, which loses.
        PhotonServer.RemoveRemotePlayer(rival);
        // Removing the rival empties Red, and Blue wins even though Red has more kills.
        Assert.Equal(0, Red.PlayerCount);
        Assert.Equal(new[] { Enums.TeamNumbers.One }, winners);
        RunUntilRewardsArrive();
    }

    // ---- hits on a remote copy, the flag carrier's death ----

    [Fact]
    public void ARemoteCopyLosesTheDamageItsOwnerSentEvenWithArmor()
    {
        // No login or room is set up here; only the Health and DamageReceiver pair on a plain
        // object are exercised.
        EngineHost.Reset();
        var player = new GameObject("RemotePlayer");
        player.AddComponent<DamageReceiver>();
        Health health = player.AddComponent<Health>();
        health.Init(100f, 100f);
        // One frame lets the new components start before the modifier is added.
        EngineHost.Step();
        // Armor adds its protection on every copy of the player; the owner has already applied it.
        health.ProtectionModifier.AddModifier(-1f, 0.5f);

        // The owner's UpdateRemoteHealth for 40 damage, already reduced by its protection.
        var sent = new Hashtable { { 0, 7 }, { 1, 8 }, { 2, 40f }, { 3, (int)Enums.DamageElement.Physical }, { 4, false }, { 5, 0 }, { 6, "" } };
        // Calls the private network handler directly with sender 1 and the owner's table, as if it
        // had come over the network.
        typeof(Health).GetMethod("UpdateRemoteHealth", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(health, new object[] { 1, sent });

        // 100 minus the 40 sent gives 60: the already-reduced amount is applied as it is, and the
        // protection added above is not applied a second time.
        Assert.Equal(60f, health.CurrentHealth);
    }

    [Fact]
    public void DamageSentOverTheNetworkKeepsItsElement()
    {
        // The Target prefab has a PhotonView, so it can be instantiated through Photon, and it has
        // a DamageReceiver to take the hit.
        QuickPlay(() => TestGame.AddPrefab("Target", target => { target.AddComponent<PhotonView>(); target.AddComponent<DamageReceiver>(); }));
        // Photon instantiation gives the receiver a network view, so the damage goes out over the
        // network and comes back to this client.
        var receiver = PhotonNetwork.Instantiate("Target", Vector3.zero, Quaternion.identity, 0).GetComponent<DamageReceiver>();
        var elements = new List<Enums.DamageElement>();
        receiver.OnDamage += info => elements.Add(info.ElementOfDamage);

        receiver.TellReceiverToTakeDamage(new DamageInfo { AttackerId = RIVAL_ID, DamageAmount = 10f, ElementOfDamage = Enums.DamageElement.Fire });

        // The damage arrives through a network message, not in the call above, so the test waits
        // for the handler to be called.
        Assert.True(EngineHost.RunUntil(() => elements.Count > 0, TIMEOUT_SECONDS), "the damage did not arrive");
        Assert.Equal(Enums.DamageElement.Fire, elements[0]);
    }

    [Fact]
    public void AFlagCarrierKilledByTheLevelLetsGoOfTheFlag()
    {
        EngineHost.Reset();
        var carrier = new GameObject("Player");
        carrier.AddComponent<DamageReceiver>();
        Health health = carrier.AddComponent<Health>();
        health.Init(100f, 100f);
        // Sets the manager's LocalPlayer through reflection, since no player is spawned here.
        typeof(GameObjectManager).GetProperty("LocalPlayer").SetValue(GameObjectManager.Instance, carrier);
        Flag flag = new GameObject("Flag").AddComponent<Flag>();
        EngineHost.Step();
        health.OnDeath += flag.PlayerDied; // as Flag.AddOnDeathHandler does through Player.OnDeathEvent

        // 200 damage against 100 health kills the carrier, and the attacker id of -1 means no
        // player did it.
        health.DoDamage(new DamageInfo { AttackerId = -1, DamageAmount = 200f });

        Assert.False(health.IsAlive);
        // For an event declared like a field, the backing field has the event's name; reading it
        // gives the current list of handlers.
        var onDeath = (System.Delegate)typeof(Health).GetField("OnDeath", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(health);
        // Passes when no handlers are left, or none of them belongs to the flag, so the flag has
        // taken its handler off on the death.
        Assert.True(onDeath == null || System.Array.TrueForAll(onDeath.GetInvocationList(), d => d.Target != flag));
    }

    // ---- match clock ----

    [Fact]
    public void MatchClockCountsDownAnnouncesTheListedTimesMarksHalfTimeAndEndsTheMatchAtTimeUp()
    {
        QuickPlay();
        PhotonPlayer rival = JoinRival();
        var reported = new List<KeyValuePair<float, bool>>();
        int timeAnnouncements = 0;
        var winners = new List<Enums.TeamNumbers>();
        // Subscribed before StartMatch, so the first clock updates are captured.
        BBLGameManager.Instance.UpdateGameTime += (time, red) => reported.Add(new KeyValuePair<float, bool>(time, red));
        BBLGameManager.Instance.DisplayTimeAnnouncement += () => timeAnnouncements++;
        BBLGameManager.Instance.OnMatchEnded += winners.Add;
        StartMatch(rival);
        float length = GameSettingsManager.Instance.MatchLength;
        // PhotonNetwork.time and MatchStartTime are in seconds, so adding the match length gives
        // the server time at which the match ends.
        double end = (double)PhotonNetwork.room.customProperties["MatchStartTime"] + length;

        // NotEnoughTimeLeft is set at half time. With a length of 120 s, the next assert expects
        // between 59 and 60 s left when it turns true.
        Assert.True(EngineHost.RunUntil(() => (bool)PhotonNetwork.room.customProperties["NotEnoughTimeLeft"], length));
        Assert.InRange(end - PhotonNetwork.time, length / 2f - 1f, length / 2f);
        Assert.False(BBLGameManager.Instance.GameEnded);

        Assert.True(EngineHost.RunUntil(() => BBLGameManager.Instance.GameEnded, length), "the match did not end at time up");
        Assert.True(PhotonNetwork.time >= end);
        // A time-up end with no kills reports Spectator as the winner, and the next line shows it
        // counts as neither a win nor a loss.
        Assert.Equal(new[] { Enums.TeamNumbers.Spectator }, winners);
        Assert.Equal(0, PlayerInfoManager.Instance.LocalPlayerStats.GamesWon + PlayerInfoManager.Instance.LocalPlayerStats.GamesLost);
        // Three time announcements are made over the match.
        Assert.Equal(3, timeAnnouncements);
        // The time shows red once the last listed time (10 s) is announced.
        Assert.All(reported, r => Assert.True(r.Key < 10f || !r.Value));
        // Reports from 10 s down are only checked below 9.9 s, so the frame that crosses the 10 s
        // announcement can go either way.
        Assert.All(reported.FindAll(r => r.Key < 9.9f), r => Assert.True(r.Value));
        // The final clock update reports zero.
        Assert.Equal(0f, reported[reported.Count - 1].Key);
        RunUntilRewardsArrive();
    }

    // ---- abilities ----

    [Fact]
    public void SprintAndShieldChangeSpeedAndDamageByTheirFactors()
    {
        Player player = SpawnInAMatch();
        PressAbility(player, "Slot1");
        // The value is read right after the single press, so Slot1's speed change applies at once.
        Assert.Equal(1.5f, player.MovementSpeed.ModifiedValue);

        EngineHost.RunFor(1.1f); // a cast holds the other abilities for a second
        PressAbility(player, "Slot2");
        // The health before the hit is read only after the shield press has been handled.
        Health health = player.GetComponent<Health>();
        float before = health.CurrentHealth;
        health.DoDamage(new DamageInfo { VictimId = LOCAL_ID, AttackerId = RIVAL_ID, DamageAmount = 100f });
        // 100 damage costs 50 health, so the shield halves the damage.
        Assert.Equal(50f, before - health.CurrentHealth);
    }

    [Fact]
    public void MeleeInTheThirdSlotSwingsTheMeleeWeaponInPlaceOfTheGun()
    {
        Player player = SpawnInAMatch();
        EquipmentController equipment = player.EquipmentControllerComponent;
        // A single press of Slot3 both starts the swing and disables the gun in the same frame.
        PressAbility(player, "Slot3");
        Assert.True(equipment.CurrentMeleeWeapon.IsMeleeing);
        Assert.True(equipment.WeaponDisabled);
        Assert.True(EngineHost.RunUntil(() => !equipment.CurrentMeleeWeapon.IsMeleeing, TIMEOUT_SECONDS), "the swing did not end");
        // The gun is enabled again once the swing is over.
        Assert.False(equipment.WeaponDisabled);
    }

    [Fact]
    public void ABurstOfThreeFansOutEvenlyAboutTheMuzzle()
    {
        Player player = SpawnInAMatch();
        WeaponController weapon = player.CurrentWeapon;
        // The profile is copied with its accuracy at 1, deviation at 0 and targeting off, so the
        // burst's spread is the only source of angle.
        var burst = new WeaponProfile(weapon.Profile) { FireType = Enums.WeaponFireType.Burst, BurstCount = 3, Accuracy = 1f, Deviation = 0f, HasTargeting = false };
        // The projectile prefab is registered under the name the copied profile uses, so firing
        // can instantiate it.
        TestGame.AddPrefab("Projectiles/" + burst.ProjectilePrefabName, projectile => { });
        weapon.Equip(burst);
        var yaws = new List<float>();
        weapon.OnProjectileFired += shot => {
            // Element 1 of the instantiation data is the projectile's direction; its yaw is
            // compared with the yaw of the shot's own rotation.
            var direction = (Vector3)shot.GetComponent<PhotonView>().instantiationData[1];
            yaws.Add(Mathf.DeltaAngle(shot.transform.eulerAngles.y, Quaternion.LookRotation(direction).eulerAngles.y));
        };
        InputStrategyBase input = player.GetComponent<InputStrategyBase>();
        // Fire is held for one frame only, and that single trigger produces all three shots of the
        // burst.
        input.Fire = true;
        EngineHost.Step();
        input.Fire = false;

        // Rounded to 2 decimals before comparing; the three shots fan out at -15, 0 and 15
        // degrees, in that order.
        Assert.Equal(new[] { -15f, 0f, 15f }, yaws.ConvertAll(yaw => (float)System.Math.Round(yaw, 2)));
    }

    // ---- match end & rewards ----

    [Fact]
    public void MatchEndReportsTheResultKillsDeathsAndStreakToCloudScriptAndCountsTheWin()
    {
        QuickPlay();
        PhotonPlayer rival = JoinRival();
        StartMatch(rival);
        int limit = BBLGameManager.Instance.MatchEndPoints;

        // The two rival kills come before any local kill, so they do not break the local player's
        // streak.
        Kill(LOCAL_ID, RIVAL_ID);
        Kill(LOCAL_ID, RIVAL_ID);
        // Blue reaches the limit with one unbroken run, so kills and highest streak both equal the
        // limit, while deaths are 2.
        for (int i = 0; i < limit; i++) Kill(RIVAL_ID, LOCAL_ID);
        RunUntilRewardsArrive();

        Assert.Equal(1, UserStatisticsManager.GetUserStat(Enums.UserStat.gamesWon));
        Assert.Equal(0, UserStatisticsManager.GetUserStat(Enums.UserStat.gamesLost));
        Assert.Equal(limit, UserStatisticsManager.GetUserStat(Enums.UserStat.totalKills));
        Assert.Equal(2, UserStatisticsManager.GetUserStat(Enums.UserStat.totalDeaths));
        Assert.Equal(limit, UserStatisticsManager.GetUserStat(Enums.UserStat.highestKillStreak));
        Assert.Equal(1, PlayerInfoManager.Instance.LocalPlayerStats.GamesWon);
    }

    [Fact]
    public void MatchEndReportsALossWhenTheOtherTeamReachesTheLimit()
    {
        QuickPlay();
        PhotonPlayer rival = JoinRival();
        StartMatch(rival);

        // The rival reaches the limit with no kill for Blue, so the local player loses.
        for (int i = 0; i < BBLGameManager.Instance.MatchEndPoints; i++) Kill(LOCAL_ID, RIVAL_ID);
        RunUntilRewardsArrive();

        Assert.Equal(0, UserStatisticsManager.GetUserStat(Enums.UserStat.gamesWon));
        Assert.Equal(1, UserStatisticsManager.GetUserStat(Enums.UserStat.gamesLost));
        // The local win and loss counts follow the reported result as well.
        Assert.Equal(1, PlayerInfoManager.Instance.LocalPlayerStats.GamesLost);
    }

    // ---- player stats ----

    [Fact]
    public void PlayerStatsCountKillsStreaksAndTheMostValuablePlayerAndASuicideAddsNoLifetimeKill()
    {
        QuickPlay();
        PhotonPlayer rival = JoinRival();
        StartMatch(rival);
        PlayerInfoManager stats = PlayerInfoManager.Instance;
        var updated = new List<string>();
        var ended = new List<string>();
        stats.killStreakUpdated += info => updated.Add(info.killer + " " + info.streakCount);
        stats.killStreakEnded += info => ended.Add(info.killer + " ended " + info.killed + " " + info.streakCount);
        int lifetimeKills = stats.LocalPlayerStats.TotalKills;
        int lifetimeDeaths = stats.LocalPlayerStats.TotalDeaths;

        // Four kills in a row raise Tester's streak from 1 to 4, giving the first four "updated"
        // entries.
        for (int i = 0; i < 4; i++) Kill(RIVAL_ID, LOCAL_ID);
        // The rival's kill ends Tester's streak of 4 and starts the rival's streak at 1.
        Kill(LOCAL_ID, RIVAL_ID);
        // The suicide adds a death for Tester but no kill, so Tester stays at 4 kills and 2
        // deaths.
        Kill(LOCAL_ID, LOCAL_ID);

        // Only the first five updates are checked; a later update, if any, is not constrained.
        Assert.Equal(new[] { "Tester 1", "Tester 2", "Tester 3", "Tester 4", "Rival 1" }, updated.GetRange(0, 5));
        Assert.Equal(new[] { "Rival ended Tester 4" }, ended);
        Assert.Equal(4, stats.Kills("Tester"));
        Assert.Equal(2, stats.Deaths("Tester"));
        Assert.Equal(4, stats.Deaths("Rival"));
        Assert.Equal(4, stats.GetHighestKillStreak("Tester"));
        Assert.Equal(lifetimeKills + 4, stats.LocalPlayerStats.TotalKills);
        Assert.Equal(lifetimeDeaths + 2, stats.LocalPlayerStats.TotalDeaths);
        // Tester, with 4 kills against the rival's 1, is the match's most valuable player.
        Assert.Equal("Tester", BBLGameManager.Instance.MatchMostValuablePlayer);

        // A suicide reaches RecordKill without a killer's name; recorded under the player's own name it is a death and
        // no lifetime kill either.
        stats.RecordKill("Tester", "Tester");
        // Recording the kill under the player's own name adds one more lifetime death (3) and
        // leaves lifetime kills at 4.
        Assert.Equal(lifetimeKills + 4, stats.LocalPlayerStats.TotalKills);
        Assert.Equal(lifetimeDeaths + 3, stats.LocalPlayerStats.TotalDeaths);
    }

    [Fact]
    public void WinStreakCountsRankedWinsAndLossesAndADrawResetsIt()
    {
        QuickPlay();
        PlayerInfoManager stats = PlayerInfoManager.Instance;
        int blue = (int)Enums.TeamColors.Blue;
        int red = (int)Enums.TeamColors.Red;

        // The room has no Rank property yet, so this win does not count toward the streak; the
        // GamesWon check below still counts it.
        stats.RecordMatchEnd(blue, blue);
        Assert.Equal(0, stats.WinStreak);

        // Gives the room the player's own rank, so later results count as ranked.
        PhotonNetwork.room.SetCustomProperties(new Hashtable { { "Rank", stats.PlayerRank } });
        stats.RecordMatchEnd(blue, blue);
        stats.RecordMatchEnd(blue, blue);
        Assert.Equal(2, stats.WinStreak);
        // A loss after two wins resets the streak and counts down from it, giving -1 rather than
        // 1.
        stats.RecordMatchEnd(red, blue);
        Assert.Equal(-1, stats.WinStreak);
        stats.RecordMatchEnd(red, blue);
        Assert.Equal(-2, stats.WinStreak);
        // A Spectator result is a draw, and it resets the streak to 0.
        stats.RecordMatchEnd((int)Enums.TeamNumbers.Spectator, blue);
        Assert.Equal(0, stats.WinStreak);
        // 3 wins: the unranked win plus the two ranked wins.
        Assert.Equal(3, stats.LocalPlayerStats.GamesWon);
        Assert.Equal(2, stats.LocalPlayerStats.GamesLost);
    }

    // ---- team assignment ----

    [Fact]
    public void TeamAssignmentPutsEachJoinerOnTheSmallerTeam()
    {
        QuickPlay();
        int teamsUpdated = 0;
        BBLGameManager.Instance.TeamsUpdated += () => teamsUpdated++;
        // The room's creator starts alone on Blue.
        Assert.Equal(new[] { PhotonNetwork.player }, Blue.Teammates);

        // Each joiner goes to whichever team is smaller at that moment.
        PhotonPlayer first = JoinRival("First");
        PhotonPlayer second = JoinRival("Second");
        PhotonPlayer third = JoinRival("Third");

        // The joiners alternate: First goes to Red, Second to Blue and Third to Red, and the list
        // order follows the order in which they joined.
        Assert.Equal(new[] { PhotonNetwork.player, second }, Blue.Teammates);
        Assert.Equal(new[] { first, third }, Red.Teammates);
        Assert.Equal((int)Enums.TeamColors.Red, first.customProperties["Team"]);
        Assert.Same(Red, BBLGameManager.Instance.GetPlayerTeam(third.ID));
        Assert.Equal(Color.red, Red.TeamColor);
        Assert.Equal(Color.blue, Blue.TeamColor);
        // At least one TeamsUpdated event for each joiner; extra events are allowed.
        Assert.True(teamsUpdated >= 3);

        PhotonServer.RemoveRemotePlayer(first);
        // Leaving takes First off Red; the teams are not rebalanced here.
        Assert.Equal(new[] { third }, Red.Teammates);
    }

    // ---- announcer ----

    [Fact]
    public void TheFirstMatchAnnouncesTheLead()
    {
        QuickPlay();
        PhotonPlayer rival = JoinRival();
        StartMatch(rival);
        // The player the level's Arena spawns (the level and the character prefab are not in the project).
        var player = new GameObject("Player");
        // The object is made inactive before the Player is added, so Unity does not call the
        // Player's Awake or Start.
        player.SetActive(false);
        // Sets the manager's LocalPlayerComponent through reflection, since no player is spawned
        // here.
        typeof(GameObjectManager).GetProperty("LocalPlayerComponent").SetValue(GameObjectManager.Instance, player.AddComponent<Player>());
        // An AnnouncerManager appearing in the scene shows the match start was announced.
        Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<AnnouncerManager>() != null, TIMEOUT_SECONDS), "the match start was not announced");

        Kill(RIVAL_ID, LOCAL_ID);
        // Reads the private queue and its list of events, because the take-the-lead event is
        // queued rather than played at once.
        var queue = TestGame.GetField<AnnouncerQueue>(AnnouncerManager.Instance, "_eventsQueue");
        Assert.Contains(TestGame.GetField<List<AnnouncerQueue.AnnouncerEventPriority>>(queue, "_queuedEvents"),
            e => System.Array.IndexOf(e.events, Enums.AnnouncerEvents.TakeTheLead) >= 0);
    }

    // ---- kill coins ----

    [Fact]
    public void KillCoinsAddUpForTheMatchAndPickedUpCoinsGoOnlyToThePickersTeam()
    {
        QuickPlay();
        PhotonPlayer rival = JoinRival();
        // Coins given before the start are dropped when the match starts, as the next assert
        // shows.
        BBLGameManager.Instance.ChangeKillCoins(4);
        StartMatch(rival);
        Assert.Equal(0, BBLGameManager.Instance.KillCoins);
        var updates = new List<int>();
        BBLGameManager.Instance.OnKillCoinsUpdate += updates.Add;

        // A kill's award (Player.RewardKill), then a coin picked up (KillCoin), which tells every client of the team.
        BBLGameManager.Instance.ChangeKillCoins(5);
        // Adding 1 after 5 gives the updates 5 and 6, so each change reports the match's running
        // total.
        BBLGameManager.Instance.IncrementTeamKillCoins(1);
        Assert.Equal(new[] { 5, 6 }, updates);

        // The rival's pickup reaches this client too, for the rival's team.
        PhotonView view = BBLGameManager.Instance.GetComponent<PhotonView>();
        // Red's pickup reaches this client but is not added, since the local player is on Blue.
        view.RPC("IncrementTeamKillCoinsRPC", PhotonTargets.All, (int)Enums.TeamColors.Red, 1);
        // Blue's pickup of 2 is added: 6 plus 2 gives 8.
        view.RPC("IncrementTeamKillCoinsRPC", PhotonTargets.All, (int)Enums.TeamColors.Blue, 2);
        Assert.Equal(8, BBLGameManager.Instance.KillCoins);
    }

    // ---- daily challenge types ----

    /// <summary>As ChallengeMode.SetupNextChallenge does: the challenge on the mode's object, its callbacks, its profile.</summary>
    private static T SetUpChallenge<T>(string challengeData, System.Collections.Hashtable parameters, List<string> calls) where T : ChallengeBase
    {
        // Resets the shared state, so each challenge is built from a clean start.
        TestGame.Reset();
        T challenge = new GameObject("ChallengeMode").AddComponent<T>();
        // Each callback records its own name, so the tests can check which callbacks fired and in
        // what order.
        challenge.SetCallbacks(() => calls.Add("won"), () => calls.Add("lost"), () => calls.Add("warning"), () => calls.Add("progress"));
        var profile = new ChallengeProfile(challengeData);
        profile.ChallengeSpecificProperties = parameters;
        // Populate reads the profile and its parameter table; the parameter values are strings and
        // are parsed there.
        challenge.Populate(profile);
        return challenge;
    }

    [Fact]
    public void SurvivalReadsItsEnemyAmountShowsProgressAndFailsWhenItsTimeRunsOut()
    {
        var calls = new List<string>();
        var parameters = new System.Collections.Hashtable { { Survival.ENEMY_AMOUNT_PROPERTY, "3" }, { ChallengeBase.PROGRESS_SUFFIX_PROPERTY, "enemies" } };
        Survival survival = SetUpChallenge<Survival>("0,20,5,0,1", parameters, calls);

        // The progress text is built from the count so far, the amount and the suffix.
        Assert.Equal("0/3 enemies", survival.GetProgress());
        Assert.False(survival.IsComplete());

        // Starting the challenge reports progress once.
        survival.StartChallenge();
        Assert.Equal(new[] { "progress" }, calls);
        // After 16 s the warning has fired, but the challenge has not been lost yet.
        EngineHost.RunFor(16f);
        Assert.Equal(new[] { "progress", "warning" }, calls);
        // The loss follows within the next 5 s, after the warning.
        Assert.True(EngineHost.RunUntil(() => calls.Count > 2, 5f));
        Assert.Equal(new[] { "progress", "warning", "lost" }, calls);
    }

    [Fact]
    public void TargetPracticeReadsItsTargetNumber()
    {
        var calls = new List<string>();
        var parameters = new System.Collections.Hashtable { { TargetPractice.TARGET_NUMBER_PROPERTY, "5" }, { TargetPractice.OBJECT_TIME_AMOUNT, "2.5" },
            { ChallengeBase.PROGRESS_SUFFIX_PROPERTY, "targets" } };
        TargetPractice practice = SetUpChallenge<TargetPractice>("1,60,10", parameters, calls);

        Assert.Equal("0/5 targets", practice.GetProgress());
        // The second and third fields of the profile string become Duration and TimeWarningAmount.
        Assert.Equal(60f, practice.Duration);
        Assert.Equal(10f, practice.TimeWarningAmount);
    }

    [Fact]
    public void HighValueReadsItsKillAmount()
    {
        var calls = new List<string>();
        var parameters = new System.Collections.Hashtable { { HighValue.KILL_AMOUNT_PROPERTY, "4" }, { HighValue.TARGET_AMOUNT_PER_PHASE, "2" },
            { HighValue.TARGET_MIN_PROPERTY, "1.5" }, { HighValue.TARGET_MAX_PROPERTY, "3" }, { ChallengeBase.PROGRESS_SUFFIX_PROPERTY, "bosses" } };
        HighValue highValue = SetUpChallenge<HighValue>("2,90,15", parameters, calls);

        // The goal comes from KILL_AMOUNT_PROPERTY; the target settings beside it do not change
        // the progress text.
        Assert.Equal("0/4 bosses", highValue.GetProgress());
    }

    [Fact]
    public void AHighValueTargetKilledByThePlayerCountsForTheChallengeAndLeavesTheSpawnedEnemies()
    {
        TestGame.Reset();
        // The profile is registered under the key that HIGH_VALUE_TARGET_PROPERTY names.
        ProfileManager.Instance.Enemies.Add("ogre", new ChampionProfile { PrefabName = "Ogre" });
        var calls = new List<string>();
        HighValue highValue = new GameObject("ChallengeMode").AddComponent<HighValue>();
        highValue.SetCallbacks(() => calls.Add("won"), () => calls.Add("lost"), () => calls.Add("warning"), () => calls.Add("progress"));
        var profile = new ChallengeProfile("2,90,15");
        profile.ChallengeSpecificProperties = new System.Collections.Hashtable { { HighValue.HIGH_VALUE_TARGET_PROPERTY, "ogre" }, { HighValue.KILL_AMOUNT_PROPERTY, "2" } };
        highValue.Populate(profile);
        // Loads an empty level before the start, so the challenge has a level to run in.
        TestGame.LoadLevel("{}");
        highValue.StartChallenge();

        // An ogre the challenge's spawner made, registered as a scene object under its name, as Ogre.Start registers it.
        var ogre = new GameObject("Ogre 0");
        ogre.AddComponent<DamageReceiver>();
        Health health = ogre.AddComponent<Health>();
        health.Init(100f, 100f);
        // The ogre's id comes from its scene object registration, and it is used as the VictimId.
        int ogreId = IdManager.Instance.AddSceneObject(ogre.name, ogre).UniqueId;
        // Calls the spawner's private InitializeEnemy, so the ogre is tracked as a spawned enemy.
        typeof(SpawningManager).GetMethod("InitializeEnemy", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(SpawningManager.Instance, new object[] { ogre });
        EngineHost.Step();

        health.DoDamage(new DamageInfo { VictimId = ogreId, AttackerId = LOCAL_ID, DamageAmount = 200f });

        // No suffix is given, so the progress text ends in a bare space after the count of 1 out
        // of 2.
        Assert.Equal("1/2 ", highValue.GetProgress());
        // The dead target no longer counts as a spawned enemy.
        Assert.Equal(0, SpawningManager.Instance.SpawnedEnemyCount);
    }

    [Fact]
    public void AWeeklyChallengeModeDestroyedAfterItsMatchNoLongerHearsTheConnectionManager()
    {
        TestGame.LogInAsGuest();
        // Gives the mode a weekly profile to read when it starts.
        ProfileManager.Instance.WeeklyChallengeProfiles.Add(new WeeklyChallengeProfile(string.Empty));
        WeeklyChallengeMode mode = new GameObject("GameMode").AddComponent<WeeklyChallengeMode>();
        // Destroy takes effect at the end of the frame, so one Step is run before the handlers are
        // checked.
        Object.Destroy(mode.gameObject);
        EngineHost.Step();

        foreach (string name in new[] { "OnPhotonPlayerDisconnectedEvent", "OnMasterClientSwitchedEvent" })
        {
            // Reads the private backing field of each connection event, to confirm that none of
            // its handlers still targets the destroyed mode.
            var handlers = (System.Delegate)typeof(PhotonConnectionManager).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(PhotonConnectionManager.Instance);
            Assert.True(handlers == null || System.Array.TrueForAll(handlers.GetInvocationList(), d => d.Target != (object)mode), name);
        }
    }

    [Fact]
    public void CongaLineReadsItsWavesAndHasAGoalOf250PointsUnlessGivenOne()
    {
        var calls = new List<string>();
        // With an empty table, the goal falls back to 250.
        CongaLine standard = SetUpChallenge<CongaLine>("3,120,20", new System.Collections.Hashtable(), calls);
        Assert.Equal("0/250 ", standard.GetProgress());

        // Each wave's string holds key=value pairs separated by semicolons; the space after the
        // semicolon in wave2 must still parse.
        var parameters = new System.Collections.Hashtable { { CongaLine.POINT_AMOUNT_LABEL, "400" }, { "wave1", "delay=2;enemiesperline=8;wave=0,2,2" },
            { "wave2", "killbonus=50; enemyspawnorder=1;spawnrate=0.5" } };
        CongaLine conga = SetUpChallenge<CongaLine>("3,120,20", parameters, calls);
        Assert.Equal("0/400 ", conga.GetProgress());

        var waves = (List<CongaLine.CongaWave>)typeof(CongaLine).GetField("_waves", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(conga);
        Assert.Equal(2, waves.Count);
        // The waves are picked by their values, since the order of the list is not checked.
        CongaLine.CongaWave first = waves.Find(w => w.Delay == 2f);
        CongaLine.CongaWave second = waves.Find(w => w.KillBonus == 50);
        Assert.Equal(8, first.Amount);
        Assert.Equal(new[] { 0, 2 }, first.PathIndexes);
        // The first wave gives no killbonus and gets 100.
        Assert.Equal(100, first.KillBonus);
        // A spawn order of 1 parses to RandomOrder.
        Assert.Equal(CongaLine.EnemySpawnOrder.RandomOrder, second.SpawnOrder);
        Assert.Equal(0.5f, second.SpawnRate);
        // The second wave gives no enemiesperline and gets 12.
        Assert.Equal(12, second.Amount);
        // Populating the challenge alone fires no callbacks.
        Assert.Empty(calls);
    }
}
