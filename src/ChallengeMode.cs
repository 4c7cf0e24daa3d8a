/*
 * Runs a daily challenge as a sequence of levels, one challenge profile per level, read from the
 * profile manager's daily challenge. WaitForLevel prepares each level's doors, loadout and music,
 * then SpawnPlayer places the local player. From there the level's door callbacks drive the run:
 * NextSectionActivated creates the challenge component from the current profile, and
 * HandleReachCheckpoint tears it down. Challenge callbacks announce completion and time warnings
 * or end the match on failure, and EndCurrentChallenge either loads the next profile's level or
 * ends the match. Stars, mystery-box pickup and the game data id live in static fields so they
 * outlast any one instance.
 */
using System.Collections.Generic;
using System.Collections;
using Logger = ObmeLor.Common.Logger;
using ObmeLorEngine.Core;
using LanvaVia;
using UnityEngine;
using ExitGames.Client.Photon;

public class ChallengeMode : GameMode
{
    private const string AFTER_ACTION_MENU_PREFAB_NAME = "DailyChallengeAAR";
    private const string CHALLENGE_MUSIC = "BB0_Arcade_TempleComplex";
    private const string TIME_LEFT_WARNING = " Seconds left!";
    private const string CHALLENGE_COMPLETE_ANNOUNCEMENT = "Challenge completed!";
    private const float FINAL_CHECKPOINT_ZONE = 6.0f;

    /// <summary>
    /// Replaced in WaitForLevel by the daily challenge's profiles; Awake only gives it an empty
    /// list.
    /// </summary>
    private List<ChallengeProfile> _challengeProfiles;

    /// <summary>
    /// Index into _challengeProfiles of the running challenge; only EndCurrentChallenge changes it,
    /// by one each time, so it also counts finished challenges.
    /// </summary>
    private int _challengeIndex;

    /// <summary>
    /// Component added to this GameObject by CreateChallenge; HandleReachCheckpoint sets it to null
    /// between a checkpoint and the next section.
    /// </summary>
    private ChallengeBase _currentChallenge;

    /// <summary>
    /// Keeps DirectWaypoint looping; NextSectionActivated clears it, which hides the waypoint.
    /// </summary>
    private bool _isWaypointRunning;

    private bool _didPickupMysteryBox;
    private bool _didDie;
    /// <summary>
    /// Static, so progress survives scene loads and PopulateChallengeProgress can fill it before
    /// any instance exists.
    /// </summary>
    private static int _challengeStarsAchieved;

    private static bool _pickedUpChallengeMysteryBox;

    private ISplitForceTest _mysteryBoxTest;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy; static methods use it to reach the live instance.
    /// </summary>
    private static ChallengeMode _instance;

    private static int _challengeGameDataId = 0;

    public bool CanPickupOnlyOneBox
    {
        get;
        set;
    }

    public static int StarsAchieved
    {
        get { return _challengeStarsAchieved; }
        set { _challengeStarsAchieved = value; }
    }

    public static bool PickedUpChallengeMysteryBox
    {
        get
        {
            return _pickedUpChallengeMysteryBox;
        }
        set
        {
            _pickedUpChallengeMysteryBox = value;
        }
    }

    public static int ChallengeGameDataId
    {
        get
        {
            return _challengeGameDataId;
        }
        set
        {
            _challengeGameDataId = value;
        }
    }

    public int NumChallengesCompleted
    {
        get { return _challengeIndex; }
    }

    public bool DidPickupMysteryBox
    {
        get { return _didPickupMysteryBox; }
    }

    public bool DidDie
    {
        get { return _didDie; }
    }

    public static void PopulateChallengeProgress(int gameDataId, int stars, bool mysteryBoxPickedUp)
    {
        _challengeStarsAchieved = stars;
        _challengeGameDataId = gameDataId;
        _pickedUpChallengeMysteryBox = mysteryBoxPickedUp;
    }

    public static void ResetChallengeData()
    {
    }

    /// <summary>
    /// Records the pickup statically on every call; the per-run flag is set only when an instance
    /// is alive.
    /// </summary>
    public static void DidPickUpChallengeMysteryBox()
    {
        _pickedUpChallengeMysteryBox = true;
        if (_instance != null)
        {
            _instance._didPickupMysteryBox = true;
        }
    }

    private void OnProgressUpdated()
    {
        if (_challengeProgressUpdatedEvent != null)
        {
            _challengeProgressUpdatedEvent();
        }
    }
    /// <summary>
    /// Static, so subscribers need no instance; each challenge gets OnProgressUpdated in
    /// SetupNextChallenge and raises it through that callback.
    /// </summary>
    private static event System.Action _challengeProgressUpdatedEvent;

    public static event System.Action ChallengeProgressUpdatedEvent
    {
        add { _challengeProgressUpdatedEvent += value; }
        remove { _challengeProgressUpdatedEvent -= value; }
    }

    public static ChallengeMode CurrentChallenge
    {
        get { return ChallengeMode._instance; }
        set { ChallengeMode._instance = value; }
    }

    protected override void Awake()
    {
        base.Awake();

        _instance = this;

        _challengeIndex = 0;
        _didPickupMysteryBox = false;
        _didDie = false;
        this.Type = Enums.GameModeType.Challenge;
        _afterActionReportPrefab = AFTER_ACTION_MENU_PREFAB_NAME;
        _challengeProfiles = new List<ChallengeProfile>();

        // A false test value means a box can be picked up again, so the stored pickup flag is
        // cleared; when no test is found the flag is kept.
        _mysteryBoxTest = SplitForceTestingManager.GetTestByName("Mystery Box Appearance Test");
        if (_mysteryBoxTest != null)
        {
            CanPickupOnlyOneBox = (bool)_mysteryBoxTest.GetTestValues();
            if (!this.CanPickupOnlyOneBox)
            {
                PickedUpChallengeMysteryBox = false;
            }
        }
    }

     protected override void Start()
    {
        base.Start();
        // Level setup runs as a coroutine because Level.Instance may not exist yet in this frame.
        StartCoroutine(WaitForLevel());

        // assign the local player to team one
        if (Teams.ContainsKey(0))
        {
            Teams[0].AddPlayer(PhotonNetwork.player);
            SetPlayerTeam(PhotonNetwork.player, 0);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        _instance = null;
    }

    private IEnumerator WaitForLevel()
    {
        // Skips one frame, then polls each frame until the level has registered itself.
        yield return null;

        while (Level.Instance == null)
        {
            yield return null;
        }

        _challengeProfiles = ProfileManager.Instance.DailyChallenge.ChallengeProfiles;

        LoadoutManager.Instance.SetCurrentLoadout(ProfileManager.Instance.DailyChallenge.ChallengeLoadout);

        // Reads the current index, so the same coroutine sets up the first level and every later
        // one started by EndCurrentChallenge.
        ChallengeProfile challenge = _challengeProfiles[_challengeIndex];

        Level.Instance.SetEntrance(challenge.EntranceIndex);
        Level.Instance.SetExit(challenge.ExitIndex);
        // Reaching a checkpoint door stops the running challenge; activating the next section
        // creates the next one.
        Level.Instance.RegisterDoorCallbacks(HandleReachCheckpoint, NextSectionActivated);

        AudioClip music = ObmeLorResources.Instance.Load("Sounds/" + CHALLENGE_MUSIC) as AudioClip;
        AudioManager.Instance.PlayMusic(music, true);

        // One more frame passes after doors and music are set before the player spawns.
        yield return null;
        SpawnPlayer();
    }

    private void SpawnPlayer()
    {
        // The first spawn creates the player; later levels reuse the existing player and only
        // rebuild its HUD.
        if (GameObjectManager.Instance.LocalPlayer == null)
        {
            PhotonConnectionManager.Instance.SetupPlayerProfile();
            GameObjectManager.Instance.CreateLocalPlayer();
        }
        else
        {
            //When player dies in prev level, the complete hud is null. So create a HUD
            Hud.CreateHUD(GameObjectManager.Instance.LocalPlayer, InputStrategyManager.Instance.Strategy.InputType);
        }
        Player player = GameObjectManager.Instance.LocalPlayer.GetComponent<Player>();
        if (player != null)
        {
            // The player's death ends the match as a loss through HandlePlayerDied.
            player.OnDeathEvent += HandlePlayerDied;
            player.HealthUpdated();
        }

        SpawningManager.Instance.SpawnPlayer(GameObjectManager.Instance.LocalPlayer, Level.Instance.EnterDoor.PlayerStartTransform);

        MatchHasStarted = true;
        BBLGameManager.Instance.MatchStarted();
    }

    private void HandleChallengeComplete()
    {
        MakeAnnouncement(CHALLENGE_COMPLETE_ANNOUNCEMENT);

        // The exit door is unlocked and a waypoint points to it until the next section activates.
        if (Level.Instance != null && Level.Instance.ExitDoor != null)
        {
            Level.Instance.ExitDoor.AllowOpen();
            StartCoroutine(DirectWaypoint(Level.Instance.ExitDoor.transform.position));
        }
    }

    private void NextSectionActivated()
    {
        SetupNextChallenge();
        _isWaypointRunning = false;
    }

    protected override void Update()
    {
        if (_updateGameTime != null)
        {
            // Listeners get the remaining duration, or 0 when no challenge runs, plus whether the
            // warning sound has played.
            _updateGameTime.Invoke((_currentChallenge != null) ? _currentChallenge.Duration : 0, _hasPlayedTimeWarningSound);
        }

        if (_currentChallenge != null)
        {
            CheckTimeAnnouncement(_currentChallenge.Duration);
        }
    }

    private void HandleReachCheckpoint()
    {
        if (_currentChallenge != null)
        {
            // The challenge's coroutines are stopped before the reference is dropped, so the old
            // challenge stops running after the checkpoint.
            _currentChallenge.StopAllCoroutines();
            _currentChallenge = null;
        }
        _hasPlayedTimeWarningSound = false;
        SpawningManager.Instance.StopSpawning();
        SpawningManager.Instance.ClearEnemies();
    }

    public void EndCurrentChallenge()
    {
        // Stops this mode's coroutines, including any waypoint loop, before switching level.
        StopAllCoroutines();
        _challengeIndex++;

        // Example: with three profiles, finishing indexes 0 and 1 loads the next level; after
        // index 2 the index becomes 3 and the match ends.
        if (_challengeIndex < _challengeProfiles.Count)
        {
            GameObject.Destroy(Level.Instance);
            LoadLevel(_challengeProfiles[_challengeIndex].LevelName);
            StartCoroutine(WaitForLevel());
        }
        else
        {
            EndMatchRPC((int)Enums.TeamNumbers.Spectator);
        }
    }

    public void SetupNextChallenge()
    {
        // Time announcements start from the last entry of the game manager's list of announcement
        // values.
        _displayTimeIndex = BBLGameManager.Instance.TimeAnnouncementValues.Count - 1;
        _nextDisplayTimeAnnouncementTime = BBLGameManager.Instance.TimeAnnouncementValues[_displayTimeIndex];
        _hasPlayedTimeWarningSound = false;
        CreateChallenge(_challengeProfiles[_challengeIndex].Type);
        // Callbacks are set before Populate and StartChallenge, so the challenge can report from
        // the moment it starts.
        _currentChallenge.SetCallbacks(HandleChallengeComplete, HandleChallengeFailed, TimeWarning, OnProgressUpdated);
        _currentChallenge.Populate(_challengeProfiles[_challengeIndex]);
        _currentChallenge.StartChallenge();
    }

    private void CreateChallenge(Enums.ChallengeType type)
    {
        // The previous challenge component is destroyed before a new one is added.
        if (_currentChallenge != null)
        {
            GameObject.Destroy(_currentChallenge);
        }

        switch (type)
        {
            case Enums.ChallengeType.Survival:
                _currentChallenge = gameObject.AddComponent<Survival>();
                break;
            case Enums.ChallengeType.Target:
                _currentChallenge = gameObject.AddComponent<TargetPractice>();
                break;
            case Enums.ChallengeType.HighValue:
                _currentChallenge = gameObject.AddComponent<HighValue>();
                break;
            case Enums.ChallengeType.CongaLine:
                _currentChallenge = gameObject.AddComponent<CongaLine>();
                break;
            // An unknown type only logs a warning and adds no component.
            default:
                Logger.Warning("DailyChallenge: No Challenge Type implemented " + type);
                break;
        }
    }

    public override void LoadLevel(string levelName)
    {
        AsyncOperation op = Application.LoadLevelAsync(levelName);
        // A null operation means the level could not be loaded, so the player leaves the game.
        if (op == null)
        {
            Logger.Error("Failed to load level: " + levelName);
            LeaveGame();
        }
        else
        {
            StartCoroutine(LoadLevelCoroutine(op));
        }
    }

    private void TimeWarning()
    {
        // Example: a TimeWarningAmount of 10 announces "10 Seconds left!".
        MakeAnnouncement(_currentChallenge.TimeWarningAmount + TIME_LEFT_WARNING);
        PlayTimeWarningSound();

        _hasPlayedTimeWarningSound = true;
        if (_displayTimeAnnouncement != null)
        {
            _displayTimeAnnouncement();
        }
    }

    private IEnumerator DirectWaypoint(Vector3 pointOfInterest)
    {
        if (_showWaypoint != null)
        {
            _showWaypoint(true);
        }

        _isWaypointRunning = true;
        while (_isWaypointRunning)
        {
            yield return null;

            if (_pointWaypoint != null && GameObjectManager.Instance.LocalPlayer != null)
            {
                // The target is moved to the player's height so only the horizontal bearing
                // counts.
                pointOfInterest.y = GameObjectManager.Instance.LocalPlayer.transform.position.y;
                Vector3 direction = pointOfInterest - GameObjectManager.Instance.LocalPlayer.transform.position;
                // Vector3.Angle is unsigned, from 0 to 180; the sign of the cross product's y
                // tells which side the target lies on.
                float angle = Vector3.Angle(GameObjectManager.Instance.LocalPlayer.transform.forward, direction);
                Vector3 cross = Vector3.Cross(GameObjectManager.Instance.LocalPlayer.transform.forward, direction);

                if (cross.y > 0)
                {
                    // A positive y means the target is to the right, and the angle becomes 360
                    // minus it: a target 90 degrees right gives 270, while one 90 degrees left
                    // stays 90.
                    angle = 180 - angle + 180;
                }
                _pointWaypoint(angle);
            }

        }
        if (_showWaypoint != null)
        {
            _showWaypoint(false);
        }
    }

    private void HandleChallengeFailed()
    {
        // A failed challenge and a death both pass team Two as the winner, which skips the
        // achievement check in EndMatchRPC.
        EndMatchRPC((int)Enums.TeamNumbers.Two);
    }

    private void HandlePlayerDied(DamageInfo info)
    {
        this._didDie = true;
        EndMatchRPC((int)Enums.TeamNumbers.Two);
    }

    public override void LeaveGame()
    {
        base.LeaveGame();
        GameObject.Destroy(_currentChallenge);
    }

    protected override void DisconnectedFromPhoton()
    {
    }

    protected override void EndMatchRPC(int winningTeam)
    {
        // Only winning-team values above Two check achievements; both loss paths pass Two.
        if (winningTeam > (int)Enums.TeamNumbers.Two)
        {
            AchievementManager.Instance.CheckChallengeAchievements();
        }
        // MatchHasStarted is cleared on every call, but _gameEnded lets the rest run only once.
        MatchHasStarted = false;
        if (_gameEnded == true)
        {
            return;
        }
        _gameEnded = true;

        CallMatchEndedEvent((Enums.TeamNumbers)winningTeam);

        Player player = GameObjectManager.Instance.LocalPlayer.GetComponent<Player>();
        if (player != null)
        {
            player.IsControllable = false;
        }

        SpawningManager.Instance.ClearEnemies();
        SpawningManager.Instance.StopSpawning();

        BBLGameManager.Instance.CurrentGameType = ObmeLorEngine.Core.Enums.GameType.None;
    }

    public string GetChallengeProgress()
    {
        // Returns an empty string when no challenge is running, for example between a checkpoint
        // and the next section.
        return (_currentChallenge != null) ? _currentChallenge.GetProgress() : string.Empty;
    }
}
