/*
 * Keeps a single persistent game manager that owns the active game mode component, routes calls
 * and event subscriptions to it, and drives the Photon room flow that sets up and starts a match.
 * Awake registers the surviving instance and subscribes to connection events. Joining a room leads
 * to JoinGame, which reads the room properties, copies them into GameSettingsManager and builds
 * the mode with CreateGameMode. The master client then places itself on the default team and tries
 * to start, and it assigns each newcomer a team before telling that newcomer by RPC to try
 * starting. TryStartMatchRPC starts at once or waits in a coroutine until the room's
 * MatchStartTime. Nearly every property, method and event below reads through CurrentMode and
 * falls back to a fixed value, or does nothing, when no mode has been created yet.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ObmeLorEngine.Core;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class BBLGameManager : GameManager
{
    #region Constants

    /// <summary>
    /// Used both as the resource key for loading the prefab in Instance and as the name of the bare
    /// object built by CreateGameManager.
    /// </summary>
    private const string GAME_OBJECT_NAME = "GameManager";

    /// <summary>
    /// Written into the default player properties and given to the host in JoinGame; its int value
    /// also indexes the two-slot count array in DetermineTeamToJoin.
    /// </summary>
    const Enums.TeamColors DEFAULT_TEAM = Enums.TeamColors.Blue;
    const Enums.GameModeType DEFAULT_GAME_MODE_TYPE = Enums.GameModeType.DeathMatch;
    const bool DEFAULT_FRIENDLY_FIRE_ON = false;

    private const string ANDROID_BINARY_VERSION_LABEL = "BVA";
    private const string IPHONE_BINARY_VERSION_LABEL = "BVI";

    private const string APP_URL_LABEL_GOOGLE = "AD0";
    private const string APP_URL_LABEL_ITUNES = "AD1";

    /// <summary>
    /// Given to the singleton's object on every creation path, whether from the prefab or from
    /// CreateGameManager.
    /// </summary>
    public const string MANAGER_TAG = "Manager";

    #endregion




    #region Properties

    /// <summary>
    /// Static reference to the instance of this BBLGameManager. There should only be one GameManager at 
    /// any time.
    /// </summary>
    public static BBLGameManager Instance
    { 
        // Creates the singleton on first access by instantiating the loaded prefab and taking its
        // BBLGameManager component. If loading or instantiating yields nothing, CreateGameManager
        // builds a bare object instead. Unity runs Awake on the new component during Instantiate
        // or AddComponent, and that Awake also assigns _instance.
        get
        {
            if (BBLGameManager._instance == null)
            {
                // Load the GameManager prefab...
                UnityEngine.Object obj = ObmeLorResources.Instance.Load(GAME_OBJECT_NAME);
                
                if (obj != null)
                {
                    // Create the object in the scene...
                    GameObject go = Object.Instantiate(obj) as GameObject;
                    
                    if (go != null)
                    {
                        BBLGameManager._instance = go.GetComponent<BBLGameManager>();
                        BBLGameManager._instance.tag = MANAGER_TAG;
                        
                        return (BBLGameManager)BBLGameManager._instance;
                    }
                }
                
                // Failed to create the Game manager properly, so create it manually...
                CreateGameManager();
            }
			return (BBLGameManager)BBLGameManager._instance;

        }
    }

    public float LevelLoadedProgress
    {
        get
        {
            // With no mode this returns 1 rather than 0.
            return CurrentMode != null ? CurrentMode.LevelLoadedProgress : 1;
        }
    }
	
    // returns the current game mode type
    public Enums.GameModeType CurrentGameModeType
    {
        // Like most members below, this reads through CurrentMode and returns a fixed fallback,
        // here None, until CreateGameMode has run.
        get { return CurrentMode != null ? CurrentMode.Type : Enums.GameModeType.None; }
    }
    
	/// <summary>
	/// Raised from OnApplicationQuit, before SessionLogic runs.
	/// </summary>
	public event System.Action ApplicationWillQuit
	{
		add { _applicationWillQuit += value; }
		remove { _applicationWillQuit -= value; }
	}

	event System.Action _applicationWillQuit;

	public GameObject CurrentEvent
	{
		get {
            return CurrentMode != null ? CurrentMode.CurrentEvent : null;
		}
	}

    public GameObject RejoinPopup
    {
        get { return _rejoinPopup; }
    }
    
    // returns the number of kill coins on the current team
    public int KillCoins
    {
        get { return CurrentMode != null ? CurrentMode.KillCoins : 0; }
    }
    
	public bool GameEnded
	{
        get { return CurrentMode != null ? CurrentMode.GameEnded : false; }
	}
	
    public bool MatchHasStarted
    {
        get { return CurrentMode != null ? CurrentMode.MatchHasStarted : false; }
    }
    
	public int MatchEndPoints
	{
        // The no-mode fallback is -1. This differs from the 0 that JoinGame stores as the end
        // point for timed deathmatch rooms.
        get { return CurrentMode != null ? CurrentMode.MatchEndPoint : -1; }
	}

    public bool FriendlyFire
    {
        get { return CurrentMode != null ? CurrentMode.FriendlyFire : false; }
    }

    public bool CompletedPlayTutorial
    {
        // Stored as 1 or 0. Any positive stored value reads as true, and a missing key reads as
        // false.
        get { return PlayerPrefs.GetInt("PlayTutorialCompletion", 0) > 0; }
        set
        {
            PlayerPrefs.SetInt("PlayTutorialCompletion", value ? 1 : 0);
        }
    }
    
    // returns the current dictionary of teams
	public Dictionary<int, Team> Teams
	{
        get { return CurrentMode != null ? CurrentMode.Teams : null; }
    }
    
	public int NumberOfTeams
	{
		get { return CurrentMode != null ? CurrentMode.NumberOfTeams : 0; }
	}
	
	public Enums.TeamNumbers WinningTeam
	{
        // CheckWinner is evaluated again on every read. With no mode the result is Spectator.
        get { return CurrentMode != null ? CurrentMode.CheckWinner() : Enums.TeamNumbers.Spectator; }
	}

    /// <summary>
    /// Another name for _gameMode. CreateGameMode is the only shown code that assigns it.
    /// </summary>
    private GameMode CurrentMode
    {
        get { return _gameMode; }
    }

    /// <summary>
    /// Awake sorts this list in ascending order, so readers always see the values in increasing
    /// order.
    /// </summary>
    public List<float> TimeAnnouncementValues
    {
        get { return _timeAnnouncement; }
    }

    public int LocalBinaryVersion
    {
        get
        {
            return _androidBinaryVersion;
        }
    }
    
    public bool FirstPersonMode
    {
        // Defaults to 1, so first-person mode counts as on until the player turns it off.
        get { return PlayerPrefs.GetInt("FirstPersonMode", 1) > 0; }
        set
        {
            // The old state is read before writing, so PerspectiveModeChanged fires only on a real
            // change. For example, setting true when the stored value is already 1 raises nothing.
            bool currentState = FirstPersonMode;
            PlayerPrefs.SetInt("FirstPersonMode", value ? 1 : 0);
            if( PerspectiveModeChanged != null && currentState != FirstPersonMode)
            {
                PerspectiveModeChanged();    
            }
        }
    }
    
    public bool EveryPlayEnabled
    {
        // This check uses != 0, while the other flags use > 0, so a negative stored value reads as
        // enabled here.
        get { return PlayerPrefs.GetInt("EveryplayEnabled", 0) != 0; }
        set { PlayerPrefs.SetInt("EveryplayEnabled", value ? 1 : 0); }
    }
	
	public bool InvertedAim
    {
        get
        {
            // GetInt with no default returns 0 for a missing key, so aim is not inverted until the
            // player sets it.
            bool isInverted = PlayerPrefs.GetInt("InvertControl") > 0;

            return isInverted;
        }
        set 
        {
            // Pushes the new value into the live input strategy of the local player before saving
            // it. With no local player or strategy, only the saved preference changes.
            if (GameObjectManager.Instance.LocalPlayerComponent != null && GameObjectManager.Instance.LocalPlayerComponent.GetInputStrategy() != null)
            {
                GameObjectManager.Instance.LocalPlayerComponent.GetInputStrategy().InvertedAim = value;
            }

            PlayerPrefs.SetInt("InvertControl", value ? 1 : 0);
        }
    }
    
    public string MatchMostValuablePlayer
	{
		get 
		{
			if (_gameMode != null)
			{
				return _gameMode.GetMostValuablePlayer();
			}
			// With no mode the result is an empty string rather than null.
			return string.Empty;
		}
    }

    /// <summary>
    /// Serialized in the inspector, with 3 as the default.
    /// </summary>
    public int PhotonNetworkGameVersion
    {
        get { return _photonNetworkGameVersion;}
    }

    #endregion

    #region Public
    
    public void SetupLevel()
	{
        if (CurrentMode != null)
        {
            CurrentMode.SetupLevel();
        }
	}
	
    /// <summary>
    /// Like the other pass-throughs, this is silently dropped when no mode exists, so calls made
    /// before CreateGameMode have no effect.
    /// </summary>
    public void SetPlayerTeam(PhotonPlayer player, int team)
	{
        if (CurrentMode != null)
        {
            CurrentMode.SetPlayerTeam(player, team);
        }
	}

    public void RemovePlayerFromTeam(PhotonPlayer player)
    {
        if (CurrentMode != null)
        {
            CurrentMode.RemovePlayerFromTeam(player);
        }
    }

	public void FlagCapturedByPlayer(int capturedId, int capturerId)
    {
        if (CurrentMode != null)
        {
            CurrentMode.FlagCapturedByPlayer(capturedId, capturerId);
        }
    }

	public void FlagReturnedByPlayer(Flag flag, int returningPlayerId)
    {
        // Only a CaptureTheFlag mode handles flag returns. Every other mode ignores the call.
        if (CurrentMode != null && CurrentMode is CaptureTheFlag)
        {
            ((CaptureTheFlag)CurrentMode).FlagReturnedByPlayer(flag, returningPlayerId);
        }
    }

	public void FlagCaptureCheck(int captorViewId)
	{
        if (CurrentMode != null)
        {
            CurrentMode.FlagCaptureCheck(captorViewId);
        }
	}

	public void MakeAnnouncement(string announcement)
    {
        if (CurrentMode != null)
        {
            CurrentMode.MakeAnnouncement(announcement);
        }
    }
	
	public void ChangeKillCoins(int amount)
    {
        if (CurrentMode != null)
        {
            CurrentMode.ChangeKillCoins(amount);
        }
    }
	
	/// <summary>
	/// Works only in WeeklyChallenge. It adds points to the stored ChallengeScore and raises Kills
	/// by one, then writes both in a single SetCustomProperties call. For example, a stored score
	/// of 40 with kills 2 and points 10 writes ChallengeScore 50 and Kills 3.
	/// </summary>
	public void AwardChallengePoints(int points)
	{
        if (CurrentMode != null && CurrentMode.Type == Enums.GameModeType.WeeklyChallenge)
		{
			int kills = 0;

			if (PhotonNetwork.player.customProperties.ContainsKey("ChallengeScore"))
			{
				// Values are read through ToString and int.Parse, so any stored type whose text is
				// an integer is accepted.
				points += int.Parse(PhotonNetwork.player.customProperties["ChallengeScore"].ToString());
			}
			
			if (PhotonNetwork.player.customProperties.ContainsKey("Kills"))
			{
				kills = int.Parse(PhotonNetwork.player.customProperties["Kills"].ToString());
			}

			// Each award counts as exactly one kill, whatever the number of points.
			kills += 1;
			Hashtable props = new Hashtable();
			props.Add("ChallengeScore", points);
			props.Add("Kills", kills);
			PhotonNetwork.player.SetCustomProperties(props);
			
			CurrentMode.UpdateCurrentScore();
		}
	}
	
	public void IncrementTeamKillCoins(int amount)
    {
        if (CurrentMode != null)
        {
            CurrentMode.IncrementTeamKillCoins(amount);
        }
    }

	public Team GetPlayerTeam(int networkPlayerId)
	{
        return CurrentMode != null ? CurrentMode.GetPlayerTeam(networkPlayerId) : null;
	}

    public int AddEvent(GameObject eventToAdd)
	{
        return CurrentMode != null ? CurrentMode.AddEvent(eventToAdd) : -1;
	}

	public void LoadLevel(string levelName)
	{
        // Refuses to reload the level that is already loaded, comparing by name. Otherwise the
        // mode loads the level when one exists, and PhotonNetwork.LoadLevel does it when none
        // does.
        if (Application.loadedLevelName == levelName)
        {
            Logger.Error("Cannot load level, the level is already currently loaded.");
            return;
        }

        if( CurrentMode != null )
        {
            CurrentMode.LoadLevel(levelName);
        }
        else
        {
            PhotonNetwork.LoadLevel(levelName);
        }
	}
	
	public void UpdateCurrentScore()
    {
        if (CurrentMode != null)
        {
            CurrentMode.UpdateCurrentScore();
        }
    }
	
	public void StartGame()
    {
        if (CurrentMode != null)
        {
            CurrentMode.StartGame();
        }
    }
	
	/// <summary>
	/// Steps run in this order: record an early leave (only for non-challenge modes whose match has
	/// started), let the mode clean up, then stamp the end time. After that, the client either
	/// disconnects, when title data must be fetched, or loads the main menu, never both.
	/// </summary>
	public void LeaveGame(bool isPVPOverride = false)
	{
        if (CurrentMode != null)
        {
            if (CurrentMode.Type != Enums.GameModeType.WeeklyChallenge &&
                CurrentMode.Type != Enums.GameModeType.Challenge)
            {
                if (CurrentMode.MatchHasStarted)
                {
                    PlayerInfoManager.Instance.RecordPlayerLeftGame();
                }
            }
            
            CurrentMode.LeaveGame();
        }
        
        // DetermineMatchEndTime only stamps a time that is still unset, so a match that already
        // ended keeps its real end time.
        DetermineMatchEndTime();

        if(NetworkVersionChecker.ShouldFetchTitleData)
        {
            PhotonNetwork.Disconnect();
            return;
        }

        SceneLoader.LoadMainMenu();
	}
	
	public void LeaveGameFromMainMenu()
	{
        if (CurrentMode != null)
        {
            CurrentMode.LeaveGameFromMainMenu();
        }
	}

    /// <summary>
    /// Stamps the start with realtimeSinceStartup and clears any old end time, so
    /// DetermineMatchEndTime stamps afresh for this match. Challenge and WeeklyChallenge matches
    /// are not counted in MatchesPlayedThisSession.
    /// </summary>
    public void MatchStarted()
    {
        MatchStartTime = Time.realtimeSinceStartup;
        MatchEndTime = null;
        
        if (CurrentGameModeType != Enums.GameModeType.Challenge && CurrentGameModeType != Enums.GameModeType.WeeklyChallenge)
        {
            MatchesPlayedThisSession++;
        }

        if (_onStartMatch != null)
        {
            _onStartMatch();
        }
    }
    
    /// <summary>
    /// if MatchEndTime is null when the player leaves, we need to know if they left early or if it was over. So,
    /// the match end time becomes priority and we need to know what that time is.
    /// </summary>
    public void DetermineMatchEndTime()
    {
        // A null end time on leaving means the match was still running, so the leave moment
        // becomes the end time.
        if( MatchEndTime == null )
        {
            MatchEndTime = Time.realtimeSinceStartup;
        }
    }
    
    public Team GetTeam(int teamId)
    {
        return CurrentMode != null ? CurrentMode.GetTeam(teamId) : null;
    }

    public void DeathByPlayer(DamageInfo info)
    {
        if (CurrentMode != null)
        {
            CurrentMode.OnDeathByPlayer(info);
        }
    }
    
    /// <summary>
    /// Destroy takes effect at the end of the frame. After that, Unity's overloaded null comparison
    /// makes CurrentMode compare equal to null, so the pass-throughs become no-ops.
    /// </summary>
    public void DestroyGameMode()
    {
        if (CurrentMode != null)
        {
            Destroy(CurrentMode);
        }
    }

    public void EndCurrentChallenge()
    {
        if (CurrentMode != null)
        {
            // Only the plain Challenge mode is ended here. WeeklyChallenge falls to the warning
            // branch.
            if (CurrentGameModeType == Enums.GameModeType.Challenge)
            {
                ((ChallengeMode)CurrentMode).EndCurrentChallenge();
            }
            else
            {
                Logger.Warning("BBLGameManager.cs, EndCurrentChallege(): Current mode type is not Challenge. Not ending challenge mode.");
            }
        }
    }

    public void SetGameState(ObmeLorEngine.Core.Enums.GameState gameState)
    {
        GameState = gameState;
    }
	
	public void StopEvents()
	{
        if (CurrentMode != null)
        {
            CurrentMode.StopEvents();
        }
	}
    #endregion




    #region Static Public

    /// <summary>
    /// Fallback used when the prefab cannot be loaded or instantiated: a bare object with this
    /// component and none of the prefab's serialized settings. AddComponent runs Awake, which also
    /// sets _instance.
    /// </summary>
    private static void CreateGameManager()
    {
        Logger.Error( "BBLGameManager: could not load GameManager prefab, settings will be ignored" ); 

        // Create the GameManager object in the scene...
        GameObject go = new GameObject( GAME_OBJECT_NAME );
        BBLGameManager._instance = go.AddComponent<BBLGameManager>();
        BBLGameManager._instance.tag = MANAGER_TAG;
    }

    #endregion




    #region FieldsAndEvents

    /// <summary>
    /// Serialized in the inspector; the PhotonNetworkGameVersion property exposes it.
    /// </summary>
    [SerializeField]
    private int _photonNetworkGameVersion = 3;

    [SerializeField]
    private int _androidBinaryVersion = 0;

    [SerializeField]
    private int _iphoneBinaryVersion = 0;

    [SerializeField]
	private GameObject _roomLobbyPrefab;

    [SerializeField]
    private GameObject _rejoinPopup;

    /// <summary>
    /// Sorted in ascending order in Awake. A null list there would throw.
    /// </summary>
    [SerializeField]
    private List<float> _timeAnnouncement;

	/// <summary>
	/// The one active mode component, added to this same GameObject by CreateGameMode.
	/// </summary>
	private GameMode _gameMode;

	/// <summary>
	/// Fetched in Start and given a fixed view ID. Every RPC in this class is sent through it.
	/// </summary>
	private PhotonView _photonView;
    /// <summary>
    /// Puts the player on the default team. Awake applies it, and LeftRoom applies it again, so
    /// leaving a room resets the player's Team property.
    /// </summary>
    private Hashtable _defaultPlayerProperties = new Hashtable() { { "Team", (int)DEFAULT_TEAM } };

    public event System.Action PerspectiveModeChanged;

    #endregion




    #region UnityMethods

    /// <summary>
    /// Runs before any room is joined. A duplicate manager destroys its own object and returns
    /// before subscribing to anything, so only the surviving instance hooks the connection events.
    /// DontDestroyOnLoad keeps that instance alive across scene loads.
    /// </summary>
    private void Awake()
	{
        MatchStartTime = null;
        MatchEndTime = null;
        PhotonNetwork.autoCleanUpPlayerObjects = true;

        // Skips the destroy when _instance is this object itself, for example when the Instance
        // getter has just created it.
        if (BBLGameManager._instance != null && BBLGameManager._instance != this && 
            BBLGameManager._instance.gameObject != null)
        {
            Object.Destroy( this.gameObject );
            return; 
        } 
        Object.DontDestroyOnLoad( this.gameObject );
        DeviceSerial = SystemInfo.deviceUniqueIdentifier;
        Game = ObmeLor.Common.Enums.Games.BBL;
        BBLGameManager._instance = this;
		InGame = false;
        PhotonNetwork.SetPlayerCustomProperties(_defaultPlayerProperties);
        // These handlers are added once per surviving instance; of them, only
        // HandlePhotonConnectedEvent removes its own subscription.
        PhotonConnectionManager.Instance.OnJoinedRoomEvent += JoinedRoom;
        PhotonConnectionManager.Instance.OnLeftRoomEvent += LeftRoom;
		PhotonConnectionManager.Instance.OnPhotonPlayerConnectedEvent += RemotePlayerConnected;
        PhotonConnectionManager.Instance.OnConnectedToPhotonEvent += HandlePhotonConnectedEvent;
        // Sorts the list ascending; for example {60, 10, 30} becomes {10, 30, 60}.
        _timeAnnouncement.Sort((float x, float y) => { return x.CompareTo(y);});
    }

    /// <summary>
    /// Start runs after Awake and before the first frame. A missing PhotonView logs an error and
    /// returns early, which leaves the match counter untouched.
    /// </summary>
    private void Start()
    {
        _photonView = GetComponent<PhotonView>();
        if (_photonView == null)
        {
            Logger.Error("_photonView is null");
            return;
        }

        // A fixed view ID is the same on every client running this code, which lets an RPC sent
        // from one client reach this manager on another.
        _photonView.viewID = 999;
        MatchesPlayedThisSession = 0;
    }

    #endregion

    #region Public Methods
	
	/// <summary>
	/// Destroys any existing mode component, then adds a new one chosen by type and sets the
	/// engine-level CurrentGameMode category to match. Team count and friendly fire are applied
	/// before Initialize is called. Because Destroy is deferred, the old component stays on the
	/// object until the end of the frame even though _gameMode already points at the new one.
	/// </summary>
	public GameMode CreateGameMode(int numberOfTeams, Enums.GameModeType gameModeType, bool friendlyFire)
	{
        if (CurrentMode != null)
        {
            Destroy(_gameMode);
        }

		switch (gameModeType)
		{
			case Enums.GameModeType.CaptureTheFlag:
				_gameMode = gameObject.AddComponent<CaptureTheFlag>();
                CurrentGameMode = ObmeLorEngine.Core.Enums.GameMode.Versus;
				break;
			case Enums.GameModeType.DeathMatch:
				// DeathMatch leaves CurrentGameMode at whatever value it already had.
				_gameMode = gameObject.AddComponent<DeathMatch>();
				break;
			case Enums.GameModeType.Challenge:
				_gameMode = gameObject.AddComponent<ChallengeMode>();
                CurrentGameMode = ObmeLorEngine.Core.Enums.GameMode.Adventure;
				break;
            case Enums.GameModeType.WeeklyChallenge:
                _gameMode = gameObject.AddComponent<WeeklyChallengeMode>();
                CurrentGameMode = ObmeLorEngine.Core.Enums.GameMode.Adventure;
                break;
            case Enums.GameModeType.Training:
                _gameMode = gameObject.AddComponent<TrainingMode>();
                CurrentGameMode = ObmeLorEngine.Core.Enums.GameMode.Standard;
                break;
            case Enums.GameModeType.Horde:
                _gameMode = gameObject.AddComponent<HordeMode>();
                CurrentGameMode = ObmeLorEngine.Core.Enums.GameMode.Adventure;
                break;
			// Unlisted types log a warning and add no component.
			default:
				Logger.Warning("BBLGameManager: CreateGameMode, no case found for game mode type " + gameModeType);
				break;
		}

		CurrentMode.NumberOfTeams = numberOfTeams;
        CurrentMode.FriendlyFire = friendlyFire;
        
		CurrentMode.Initialize();

        return CurrentMode;
	}
	
	# endregion

	#region Network Callbacks
	
    /// <summary>
    /// Adds a stats profile for every player in the room, the local one included, before JoinGame
    /// builds the mode.
    /// </summary>
    protected void JoinedRoom(Room room)
    {
        if (PhotonNetwork.playerList != null)
        {
            foreach (PhotonPlayer player in PhotonNetwork.playerList)
            {
                // Make sure the local player instance is properly updated with the 
                // correct player info...
                PlayerInfoManager.Instance.AddPlayerStatsProfile(player);
            }
        }
        JoinGame(room);
    }

    /// <summary>
    /// A null room returns at once. All seven keys must be present, or the client leaves the room.
    /// DeathMatch is timed when MatchLength is above 0 and otherwise uses MatchEndPoint. For
    /// example, length 300 gives timed with 0 points, while length 0 and end point 25 gives untimed
    /// with 25. CaptureTheFlag always uses both values and is timed. Other modes keep 0, 0 and
    /// untimed.
    /// </summary>
    private void JoinGame(Room room)
    {
        if (room == null)
        {
            // Not sure what happening but...
            return;
        }
		Hashtable properties = room.customProperties;
		if (!properties.ContainsKey("GameMode") ||
			!properties.ContainsKey("FF") ||
			!properties.ContainsKey("TeamCount") ||
			!properties.ContainsKey("Started") ||
			!properties.ContainsKey("Level") ||
			!properties.ContainsKey("MatchLength") ||
			!properties.ContainsKey("MatchEndPoint"))
		{
            Logger.Warning("BBLGameManager.cs, JoinGame(Room): One of the room properties for the game is not set.");
			PhotonConnectionManager.Instance.LeaveRoom();
			return;
		}
		
		// The GameMode value must be the enum member's name as a string. Enum.Parse throws
		// ArgumentException for a name that is not a member.
		Enums.GameModeType gameModeType = (Enums.GameModeType)System.Enum.Parse(typeof(Enums.GameModeType), (string)room.customProperties["GameMode"]);
		// These are direct unboxing casts, so each value must be stored as exactly bool, int or
		// string, or an InvalidCastException is thrown.
		bool friendlyFire = (bool)room.customProperties["FF"];
		int numTeams = (int)room.customProperties["TeamCount"];
		bool started = (bool)room.customProperties["Started"];
		string level = (string)room.customProperties["Level"];
        float matchLength = 0f;
		int endPoints = 0;
		bool timed = false;
		if (gameModeType == Enums.GameModeType.DeathMatch)
		{
            if (room.customProperties.ContainsKey("MatchLength") && ((float)room.customProperties["MatchLength"]) > 0)
			{
				matchLength = (float)room.customProperties["MatchLength"];
				timed = true;
			}
			else
			{
				endPoints = (int)room.customProperties["MatchEndPoint"];
				timed = false;
			}
		}
		else if (gameModeType == Enums.GameModeType.CaptureTheFlag)
		{
			matchLength = (float)room.customProperties["MatchLength"];
			endPoints = (int)room.customProperties["MatchEndPoint"];
			timed = true;
		}

        // StartMatch later reads LevelName from GameSettingsManager, so these writes must happen
        // before any start.
        GameSettingsManager.Instance.CurrentGameMode = gameModeType;
        GameSettingsManager.Instance.FriendlyFire = friendlyFire;
        GameSettingsManager.Instance.NumberOfTeams = numTeams;
        GameSettingsManager.Instance.GameStarted = started;

        GameSettingsManager.Instance.LevelName = level;
        GameSettingsManager.Instance.MatchLength = matchLength;
        GameSettingsManager.Instance.PointLimit = endPoints;

		CreateGameMode(numTeams, gameModeType, friendlyFire);
		// Timing values are set after CreateGameMode, so they are not yet in place while
		// Initialize runs.
		CurrentMode.IsTimed = timed;
		CurrentMode.MatchLength = matchLength;
		CurrentMode.MatchEndPoint = endPoints;

		CurrentGameType = ObmeLorEngine.Core.Enums.GameType.MultiPlayer;
        SetGameState(ObmeLorEngine.Core.Enums.GameState.Loading);

        // Only the master client starts itself here. Other clients wait for the master's
        // AssignPlayerTeam, which sends TryStartMatchRPC to them.
        if (PhotonNetwork.isMasterClient)
        {
            // Host change own team to default and try to start the match
            ExitGames.Client.Photon.Hashtable hashTable = PhotonNetwork.player.customProperties;
            hashTable["Team"] = (int)DEFAULT_TEAM;
            PhotonNetwork.player.SetCustomProperties(hashTable);
            CurrentMode.SetPlayerTeam(PhotonNetwork.player, (int)DEFAULT_TEAM);
            // This is a direct local call, not an RPC, so it runs only on the master.
            TryStartMatchRPC();   
        }
    }

    /// <summary>
    /// Waits frame by frame until Photon server time reaches MatchStartTime, or until the client is
    /// back in the lobby. The room name is captured first, so the match starts only if the client
    /// is still in that same room.
    /// </summary>
    private IEnumerator DelayedStartMatch()
    {
        double matchStartTime = (double)PhotonNetwork.room.customProperties["MatchStartTime"];
        string roomName = PhotonNetwork.room.name;

        while (matchStartTime > PhotonNetwork.time && !PhotonNetwork.insideLobby)
        {
            yield return null;            
        }

        if ((!PhotonNetwork.insideLobby) && (PhotonNetwork.room != null) && (PhotonNetwork.room.name == roomName))
        {
            StartMatch();
        }
    }

	private void AssignPlayersToTeams()
    {
        foreach (PhotonPlayer player in PhotonNetwork.playerList)
        {
            AssignTeamRPC(player.ID, (int)player.customProperties["Team"]);
        }
    }

	/// <summary>
	/// Counts players per team from their Team property. Only teams 0 and 1 are allowed; any other
	/// value throws IndexOutOfRangeException. Then one is taken off the default team's count. A
	/// later team wins only with a strictly lower count that is also below half of maxPlayers,
	/// using integer division. For example, with maxPlayers 8, counts {2, 1} pick team 1, and tied
	/// counts {1, 1} keep team 0.
	/// </summary>
	private int DetermineTeamToJoin()
	{
		int[] players = new int[2];

        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            int team = (int)PhotonNetwork.playerList[i].customProperties["Team"];
			players[team]++;
        }

		players[(int)DEFAULT_TEAM]--;
		int leastEmpty = 0;
		for (int i = 0; i < players.Length; i++)
		{
			if (players[i] < players[leastEmpty] && players[i] < PhotonNetwork.room.maxPlayers / 2)
			{
				leastEmpty = i;
			}
        }

        return leastEmpty;
    }



    public void AssignTeam(int playerId, int teamId)
    {
        // PhotonTargets.All includes the sender, so the team is recorded by AssignTeamRPC on every
        // client, this one included.
        _photonView.RPC("AssignTeamRPC", PhotonTargets.All, playerId, teamId);
    }

    /// <summary>
    /// Every client sends its own player to the newcomer through AddExistingPlayer, so the
    /// newcomer's mode learns each existing team. Only the master assigns a team to the newcomer.
    /// </summary>
    void RemotePlayerConnected(PhotonPlayer player)
    {
        _photonView.RPC("AddExistingPlayer", player, PhotonNetwork.player);
        if (PhotonNetwork.isMasterClient)
        {
            AssignPlayerTeam(player);
        }
    }

    /// <summary>
    /// Sets the newcomer's Team property, then asks only that player to try starting the match.
    /// </summary>
    void AssignPlayerTeam(PhotonPlayer player)
    {
        int teamId = DetermineTeamToJoin();        
        Hashtable hashTable = new Hashtable();
        hashTable["Team"] = teamId;
        player.SetCustomProperties(hashTable);
        _photonView.RPC("TryStartMatchRPC", player);
    }

    /// <summary>
    /// Changes only the Photon property. The mode's team lists are not updated here.
    /// </summary>
    public void SwitchTeam(PhotonPlayer player, int teamId)
    {
        Hashtable hashTable = new Hashtable();
        hashTable["Team"] = teamId;
        player.SetCustomProperties(hashTable);
    }

    /// <summary>
    /// First records the local player in the mode under the team stored in its properties. The room
    /// must hold MatchStartTime as a double even when the match has not started.
    /// </summary>
    [PunRPC]
	private void TryStartMatchRPC()
	{
        SetPlayerTeam(PhotonNetwork.player, PhotonPlayerExtensions.TeamId(PhotonNetwork.player));

        Room currentRoom = PhotonNetwork.room;
        bool started = (bool)currentRoom.customProperties["Started"];
        double matchStartTime = (double)currentRoom.customProperties["MatchStartTime"];
        // Starts at once when the match has started and its start time has passed. If it has
        // started but the start time is still ahead, it waits in DelayedStartMatch. If it has not
        // started, it only dismisses the progress indicators.
        if (started && matchStartTime <= PhotonNetwork.time)
        {
            StartMatch();
        }
        else
        {
            NetworkProgressIndicator.DismissAll();
            if (started)
            {
                StartCoroutine(DelayedStartMatch());
            }
        }
	}
		
	/// <summary>
	/// Passes 0 for the end points and the match length, so only the room's start time reaches the
	/// mode.
	/// </summary>
	public void StartWeeklyChallenge()
	{
		InGame = true;
		
		double timeBuffer = (double)PhotonNetwork.room.customProperties["MatchStartTime"];

        if (CurrentMode != null)
		{
            CurrentMode.StartMatch(0, timeBuffer, 0);
            CurrentMode.LoadLevel(GameSettingsManager.Instance.LevelName);
		}
		else
		{
			Logger.Warning("Cannot start game -- there is no GameMode set");
		}
	}

    /// <summary>
    /// Reads length and end points again from the room rather than using JoinGame's locals. A
    /// deathmatch therefore receives both stored values even though JoinGame used only one. The
    /// level name comes from GameSettingsManager, which JoinGame filled in.
    /// </summary>
    private void StartMatch()
    {
		InGame = true;
		var props = PhotonNetwork.room.customProperties;
		float matchLength = ObmeLor.Common.Parsers.ParseFloat(props["MatchLength"]).Value;
		int endPoints = ObmeLor.Common.Parsers.ParseInt(props["MatchEndPoint"]).Value;
		double timeBuffer = (double)PhotonNetwork.room.customProperties["MatchStartTime"];

        if (CurrentMode != null)
		{
            CurrentMode.StartMatch(endPoints, timeBuffer, matchLength);
			CurrentMode.LoadLevel(GameSettingsManager.Instance.LevelName);
		}
		else
		{
			Logger.Warning("Cannot start game -- there is no GameMode set");
		}
    }

	public void ReJoinRankedMatch()
	{
		// Rejoining reruns the normal start with the current room's properties.
		StartMatch();
	}

    /// <summary>
    /// Clears the ID lists and restores the default Team property, so a later room begins from the
    /// default team.
    /// </summary>
    void LeftRoom()
    {
        IdManager.Instance.ClearLists();
        PhotonNetwork.player.SetCustomProperties(_defaultPlayerProperties);
    }

    void PhotonPlayerDisconnected(PhotonPlayer player)
    {
        Identification playerObj = IdManager.Instance.GetPlayerId(player.ID);
        if (playerObj != null && playerObj.OwnerGameObject != null)
        {
            PhotonNetwork.Destroy(playerObj.OwnerGameObject);
        }
		CurrentMode.RemovePlayerFromTeam(player);
    }
    
    void OnLevelWasLoaded(int level)
    {
    }
	#endregion

    /// <summary>
    /// Raised at the end of MatchStarted, after the start time and session count are updated.
    /// </summary>
    public event System.Action OnStartMatch
    {
        add { _onStartMatch += value; }
        remove { _onStartMatch -= value; }
    }

    event System.Action _onStartMatch;

    /// <summary>
    /// Null until MatchStarted runs; Awake resets it.
    /// </summary>
    public float? MatchStartTime { get; private set; }
    /// <summary>
    /// Set by DetermineMatchEndTime and cleared by MatchStarted, so a non-null value means the
    /// current match already has an end.
    /// </summary>
    public float? MatchEndTime { get; private set; }
    /// <summary>
    /// Awake sets this to false; StartMatch and StartWeeklyChallenge set it to true.
    /// </summary>
    public bool InGame { get; set; }

    public string CharacterName { get; set; }
    public string PlayerName { get; set; }

    public int MatchesPlayedThisSession { get; set; }
	
    #region Application Event Handling
    /// <summary>
    /// On pause it raises OnWillPause, then tracks and ends all split tests. On resume it raises
    /// OnResumed. Both paths then call SessionLogic with the pause flag.
    /// </summary>
    void OnApplicationPause( bool pause )
    {
        if (pause)
        {
            if (_onWillPause != null)
            {
                _onWillPause();
            }

            SplitForceTestingManager.TrackAllTests();
            SplitForceTestingManager.EndAllTests();
        }
        else
        {
            if (_onResumed != null)
            {
                _onResumed();
            }
        }

        SessionLogic(pause);
    }

    /// <summary>
    /// Quitting raises ApplicationWillQuit, then runs SessionLogic(true) just as a pause does.
    /// </summary>
    void OnApplicationQuit()
    {
		if (_applicationWillQuit != null)
		{
			_applicationWillQuit();
		}
        SessionLogic(true);
    }

    void SessionLogic(bool paused)
    {
        if(LoginManager.IsLoggedIn)
        {      
        }
    }
    #endregion


    public event System.Action OnWillPause
    {
        add { this._onWillPause += value; }
        remove { this._onWillPause -= value; }
    }
    event System.Action _onWillPause;

    public event System.Action OnResumed
    {
        add { this._onResumed += value; }
        remove { this._onResumed -= value; }
    }
    event System.Action _onResumed;


    void HandlePhotonConnectedEvent()
    {
        // Removes its own subscription, so it runs at most once for each time it was added.
        PhotonConnectionManager.Instance.OnConnectedToPhotonEvent -= HandlePhotonConnectedEvent;
    }
    
    #region Network events

    // each time a new player logs in to the game, they are sent the details of the existing players so they are
    // able to draw them up locally accordingly
    [PunRPC]
    void AddExistingPlayer(PhotonPlayer player)
    {
        if (CurrentMode != null)
        {
            CurrentMode.SetPlayerTeam(player, (int)player.customProperties["Team"]);
        }
    }
    
    // handles the event of a player assigning themselves to a team
    [PunRPC]
    public void AssignTeamRPC(int playerId, int teamNumber)
    {
        foreach (PhotonPlayer player in PhotonNetwork.playerList)
        {
            if (playerId == player.ID)
            {
                CurrentMode.SetPlayerTeam(player, teamNumber);
                break;
            }
        }
    }
    
    #endregion

    #region Game Events
	
	/// <summary>
	/// Handlers attach to the current CaptureTheFlag component only. Added while no mode or another
	/// mode exists, they are dropped. After CreateGameMode replaces the mode, they stay on the old
	/// component and must be added again.
	/// </summary>
	public event System.Action<Flag> FlagPickedUp
    {
        add
        {
            if (CurrentMode != null && CurrentMode is CaptureTheFlag)
            {
                ((CaptureTheFlag)CurrentMode).FlagPickedUpEvent += value;
            }
        }
        
        remove
        {
            if (CurrentMode != null && CurrentMode is CaptureTheFlag)
            {
                ((CaptureTheFlag)CurrentMode).FlagPickedUpEvent -= value;
            }
        }
    }

    public event System.Action<Flag> FlagDropped
    {
        add
        {
            if (CurrentMode != null && CurrentMode is CaptureTheFlag)
            {
                ((CaptureTheFlag)CurrentMode).FlagDroppedEvent += value;
            }
        }
        
        remove
        {
            if (CurrentMode != null && CurrentMode is CaptureTheFlag)
            {
                ((CaptureTheFlag)CurrentMode).FlagDroppedEvent -= value;
            }
        }
    }
    
    public event System.Action<Flag> FlagReturned
    {
        add
        {
            if (CurrentMode != null && CurrentMode is CaptureTheFlag)
            {
                ((CaptureTheFlag)CurrentMode).FlagReturnedEvent += value;
            }
        }
        
        remove
        {
            if (CurrentMode != null && CurrentMode is CaptureTheFlag)
            {
                ((CaptureTheFlag)CurrentMode).FlagReturnedEvent -= value;
            }
        }
    }
    
    /// <summary>
    /// The forwarders from here on attach to any mode type. They share the rule that a handler
    /// added with no mode is discarded and must be re-added after each CreateGameMode.
    /// </summary>
    public event System.Action<EventBase> EventSpawned
    {
        add
        {
            if (CurrentMode != null)
            {
                CurrentMode.EventSpawned += value;
            }
        }
        
        remove
        {
            if (CurrentMode != null)
            {
                CurrentMode.EventSpawned -= value;
            }
        }
    }
    
    /// <summary>
    /// Removing a handler goes through the current mode, so a handler attached to an earlier mode
    /// cannot be removed here.
    /// </summary>
    public event System.Action<Enums.TeamNumbers> OnMatchEnded
    {
        add
        {
            if (CurrentMode != null)
            {
                CurrentMode.OnMatchEnded += value;
            }
        }
        
        remove
        {
            if (CurrentMode != null)
            {
                CurrentMode.OnMatchEnded -= value;
            }
        }
    }
    
    public event System.Action TeamsUpdated
    {
        add
        {
            if (CurrentMode != null)
            {
                CurrentMode.TeamsUpdated += value;
            }
        }
        
        remove
        {
            if (CurrentMode != null)
            {
                CurrentMode.TeamsUpdated -= value;
            }
        }
    }
    
    /// <summary>
    /// Forwarded to the mode's UpdateScore, which passes two ints to each handler.
    /// </summary>
    public event System.Action<int, int> UpdateScore
    {
        add
        {
            if (CurrentMode != null)
            {
                CurrentMode.UpdateScore += value;
            }
        }
        
        remove
        {
            if (CurrentMode != null)
            {
                CurrentMode.UpdateScore -= value;
            }
        }
    }

    /// <summary>
    /// Forwarded to the mode's UpdateGameTime, which passes a float and a bool to each handler.
    /// </summary>
    public event System.Action<float, bool> UpdateGameTime
    {
        add
        {
            if (CurrentMode != null)
            {
                CurrentMode.UpdateGameTime += value;
            }
        }
        
        remove
        {
            if (CurrentMode != null)
            {
                CurrentMode.UpdateGameTime -= value;
            }
        }
    }

	
	public event System.Action<string> Announcement
    {
        add
        {
            if (CurrentMode != null)
            {
                CurrentMode.Announcement += value;
            }
        }
        
        remove
        {
            if (CurrentMode != null)
            {
                CurrentMode.Announcement -= value;
            }
        }
    }
    
    public event System.Action<bool> ShowWaypoint
    {
        add
        {
            if (CurrentMode != null)
            {
                CurrentMode.ShowWaypoint += value;
            }
        }
        
        remove
        {
            if (CurrentMode != null)
            {
                CurrentMode.ShowWaypoint -= value;
            }
        }
    }
	/// <summary>
	/// Forwarded to the mode's PointWaypoint. With no mode, both add and remove do nothing.
	/// </summary>
	public event System.Action<float> PointWaypoint
	{
		add
		{
            if (CurrentMode != null)
            {
                CurrentMode.PointWaypoint += value;
            }
		}
		
		remove
		{
            if (CurrentMode != null)
            {
                CurrentMode.PointWaypoint -= value;
            }
		}
	}
    public event System.Action<int> OnKillCoinsUpdate
    {
        add
        {
            if (CurrentMode != null)
            {
                CurrentMode.OnKillCoinsUpdate += value;
            }
        }
        
        remove
        {
            if (CurrentMode != null)
            {
                CurrentMode.OnKillCoinsUpdate -= value;
            }
        }
    }

    /// <summary>
    /// Forwarded to the mode's PlayerChangedTeam, which passes the player whose team changed.
    /// </summary>
    public event System.Action<PhotonPlayer> PlayerChangedTeam
    {
        add
        {
            if (CurrentMode != null)
            {
                CurrentMode.PlayerChangedTeam += value;
            }
        }

        remove
        {
            if (CurrentMode != null)
            {
                CurrentMode.PlayerChangedTeam -= value;
            }
        }
    }
	
	public event System.Action DisplayTimeAnnouncement
    {
        add
        {
            if (CurrentMode != null)
            {
                CurrentMode.DisplayTimeAnnouncement += value;
            }
        }
        
        remove
        {
            if (CurrentMode != null)
            {
                CurrentMode.DisplayTimeAnnouncement -= value;
            }
        }
    }

    /// <summary>
    /// Forwarded to the mode's OnPlayerKilled, which passes DamageInfo, the same type DeathByPlayer
    /// hands to OnDeathByPlayer.
    /// </summary>
    public event System.Action<DamageInfo> OnPlayerKilled
    {
        add
        {
            if (CurrentMode != null)
            {
                CurrentMode.OnPlayerKilled += value; 
            }
        }
        remove
        {
            if (CurrentMode != null)
            {
                CurrentMode.OnPlayerKilled -= value; 
            }
        }
    }

    /// <summary>
    /// Forwarded to the mode's PlayerConnectedToMatch. Like the other forwarders, it is bound to
    /// the mode that exists when the handler is added.
    /// </summary>
    public event System.Action<PhotonPlayer> PlayerConnectedToMatch
    {
        add
        {
            if (CurrentMode != null)
            {
                CurrentMode.PlayerConnectedToMatch += value;
            }
        }
        remove
        {
            if (CurrentMode != null)
            {
                CurrentMode.PlayerConnectedToMatch -= value;
            }
        }
    }
    
    #endregion Game Events
}
