/*
 * Runs a team match over Photon networking. It loads the level and waits for every client to
 * report loading before giving the player control. During play it tracks the match clock, kills,
 * flag captures and team membership, and spawns timed map events. At the end it fetches rewards
 * from cloud code. Control arrives through Unity callbacks, through connection-manager events
 * subscribed in Start, and through PunRPC methods invoked on the shared PhotonView. Room custom
 * properties carry state shared between clients, and Initialize must build the teams before any
 * team, score or winner method runs.
 */
using ExitGames.Client.Photon;
using JsonFx.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ObmeLor.Common;
using ObmeLorEngine.Core;
/// <summary>
/// parent class for a gamemode
/// </summary>
public class GameMode : MonoBehaviour
{
	public const string ASSIGN_TEAM_RPC = "AssignTeamRPC";

	// RPC Method Names: Each method has the same name as the RPC call when it is sent, no more Magic strings :)
	private const string REMOVED_FROM_GAME_POPUP_PREFAB = "RemovedFromGamePopup";

	/// <summary>
	/// Seconds between StartGame and the shared MatchStartTime it writes, so every client counts
	/// down to the same network time.
	/// </summary>
	private const float COUNTDOWN_TIME = 10.0f;

	/// <summary>
	/// View ID given to a PhotonView added in Awake; a fixed number gives each client's copy the
	/// same ID, so RPCs sent on it reach the GameMode on every client.
	/// </summary>
	private const int PHOTON_VIEW_ID = 999;

	private const string TIME_WARNING_SOUND = "TimeWarning";

	private const string MAXIMUM_EVENT_TIME_LABEL = "evX";

	private const string MINIMUM_EVENT_TIME_LABEL = "evM";

	private const float X_SPAWN_OFFSET = 2.0f;
	private const float Z_SPAWN_OFFSET = 2.0f;

	private const string TEAM_HEAL_RPC_METHOD_NAME = "ActivateTeamHealConsumableRPC";
	private const string INCREMENT_TEAM_KILL_COINS_RPC_METHOD_NAME = "IncrementTeamKillCoinsRPC";
	private const string END_MATCH_RPC = "EndMatchRPC";
	private const string MAKE_END_GAME_WARNING_ANNOUNCEMENT_RPC = "MakeEndGameWarningAnnouncementRPC";

	/// <summary>
	/// Filled by MakeGameEndWarning with team name, amount and unit label, e.g. "Blue", 3, "kills"
	/// gives "Blue Team is 3 kills away from victory!".
	/// </summary>
	private const string END_GAME_WARNING = "{0} Team is {1} {2} away from victory!";
	private const string BLUE_TEAM = "Blue";
	private const string RED_TEAM = "Red";
	private const string END_GAME_WARNING_AUDIO = "Sfx_timer_beep";
	/// <summary>
	/// StopEvents stops the routine by this name, and Unity's string-based StopCoroutine only stops
	/// a coroutine that was started with the same string.
	/// </summary>
	protected const string SPAWN_EVENT_ROUTINE_NAME = "SpawnEventRoutine";
	protected const string SYNC_SCORE_RPC = "SyncScore";

	/// <summary>
	/// Extra seconds after the async load reports done before the level counts as fully loaded.
	/// </summary>
	private const float LOAD_LEVEL_BUFFER_TIME = 2.0f;

	private const string CURRENCY_EARNED_KEY = "currencyEarned";
	/// <summary>
	/// Delay inside StartAfterDelay before the local player gets control; the timeout below is how
	/// long after LoadLevel the match starts locally even if some client never reported.
	/// </summary>
	private const float LOADING_SCREEN_DELAY = 2.0f;
	private const float LOADING_SCREEN_TIMEOUT = 10.0f;

	/// <summary>
	/// FlagCapturedByPlayer picks one entry at random and fills {0} with the capturer's name and
	/// {1} with the captured team's colour name, so any added entry must use the same two
	/// placeholders.
	/// </summary>
	protected string[] _capturedMessages = new string[] {
		"{0} captured {1}'s flag"
	};
	
	/// <summary>
	/// Raised by SetPlayerTeam after the team lists and the player-to-team map are updated.
	/// </summary>
	public event Action<PhotonPlayer> PlayerChangedTeam;
	public event Action<Enums.TeamNumbers> OnMatchEnded
	{
		add { _matchEnded += value; }
		remove { _matchEnded -= value; }
	}
	/// <summary>
	/// Static, so a listener registers once regardless of instance; raised at the start of
	/// StartGameRoutine, before the wait for MatchStartTime.
	/// </summary>
	private static event Action _countdownToMatchStarted;
	public static event Action CountdownToMatchStarted
	{
		add { _countdownToMatchStarted += value; }
		remove { _countdownToMatchStarted -= value; }
	}
	protected event Action _teamsUpdated;
	public event Action TeamsUpdated
	{
		add { _teamsUpdated += value; }
		remove { _teamsUpdated -= value; }
	}

	public event Action<int, int> UpdateScore
	{
		add { _updateScore += value; }
		remove { _updateScore -= value; }
	}

	public event Action<float, bool> UpdateGameTime
	{
		add { _updateGameTime += value; }
		remove { _updateGameTime -= value; }
	}

	public event Action<string> Announcement
	{
		add { _annoncement += value; }
		remove { _annoncement -= value; }
	}

	public event Action<bool> ShowWaypoint
	{
		add { _showWaypoint += value; }
		remove { _showWaypoint -= value; }
	}

	public event Action<float> PointWaypoint
	{
		add { _pointWaypoint += value; }
		remove { _pointWaypoint -= value; }
	}

	public event Action<int> OnKillCoinsUpdate
	{
		add { _killCoinsUpdate += value; }
		remove { _killCoinsUpdate -= value; }
	}

	public event Action DisplayTimeAnnouncement
	{
		add { _displayTimeAnnouncement += value; }
		remove { _displayTimeAnnouncement -= value; }
	}

	public event Action<EventBase> EventSpawned
	{
		add { _eventSpawned += value; }
		remove { _eventSpawned -= value; }
	}

	public event Action<DamageInfo> OnPlayerKilled
	{
		add { _playerKilled += value; }
		remove { _playerKilled -= value; }
	}

	protected event Action<PhotonPlayer> _playerConnectedToMatch;
	public event Action<PhotonPlayer> PlayerConnectedToMatch
	{
		add { _playerConnectedToMatch += value; }
		remove { _playerConnectedToMatch -= value; }
	}

	/// <summary>
	/// Backing delegates for the public events; protected so subclasses can raise them, and every
	/// raise here is null-checked because they may have no listeners.
	/// </summary>
	protected Action<int, int> _updateScore;
	protected Action<float, bool> _updateGameTime;
	protected Action<string> _annoncement;
	protected Action<bool> _showWaypoint;
	protected Action<float> _pointWaypoint;
	protected Action<Enums.TeamNumbers> _matchEnded;
	protected Action<int> _killCoinsUpdate;

	protected Action _displayTimeAnnouncement;
	protected Action<EventBase> _eventSpawned;
	protected Action<DamageInfo> _playerKilled;
	
	public bool IsTimed { get; set; }
	
	public Enums.GameModeType Type { get; set; }

	/// <summary>
	/// Photon network time in seconds at which the match clock starts; 0 makes CheckEndOfMatchTime
	/// skip its check.
	/// </summary>
	public double MatchStartTime { get; set; }

	public bool MatchHasStarted { get; protected set; }

	/// <summary>
	/// Set by the master once less than half of MatchLength remains, and mirrored in the
	/// NotEnoughTimeLeft room property.
	/// </summary>
	public bool NotEnoughTimeLeft { get; protected set; }

	/// <summary>
	/// Length in seconds of a timed match; 0, StartMatch's default, disables the end-of-time check.
	/// </summary>
	public float MatchLength { get; set; }
	
	public int MatchEndPoint { get; set; }

	/// <summary>
	/// Remaining seconds at which CountDownTime plays the warning sound, once per match.
	/// </summary>
	public float MatchTimeWarningTime { get; set; }

	/// <summary>
	/// Keyed by team index from 0 to NumberOfTeams - 1; null until Initialize runs.
	/// </summary>
	public Dictionary<int, Team> Teams
	{
		get { return _teams; }
	}

	protected PhotonView _photonView;
	protected bool _gameEnded;
	protected bool _hasPlayedTimeWarningSound;
	protected Dictionary<int, Team> _teams;
	/// <summary>
	/// Photon player ID to team index, kept in step with the team lists by SetPlayerTeam.
	/// </summary>
	protected Dictionary<int, int> _playerIdToTeamId = new Dictionary<int, int>();
	protected string _countdownTimerString;
	
	public PhotonView MyPhotonView
	{
		get { return _photonView; }
	}
	
	/// <summary>
	/// Returns the object with the highest ID handed out by AddEvent or SpawnEvent, or null when no
	/// ID has been issued or that ID has been removed; older events are reachable only through
	/// GetEventById.
	/// </summary>
	public GameObject CurrentEvent
	{
		get
		{
			if(_nextEventId > 0 && _idToEvent.ContainsKey(_nextEventId - 1))
			{
				return _idToEvent[_nextEventId - 1];
			}
			
			return null;
		}
	}

	public bool GameEnded
	{
		get { return _gameEnded; }
	}

	protected float _levelLoadedProgress;
	protected string _afterActionReportPrefab = "GameAAR";
	protected string _rankAfterActionReportPrefab = "GameAAR_Ranked";
	
	public float LevelLoadedProgress
	{
		get { return _levelLoadedProgress; }
	}

	public int NumberOfTeams { get; set; }

	public bool FriendlyFire { get; set; }

	/// <summary>
	/// Reset to 0 by StartMatch, LeaveGame and BootedFromGame; changed through ChangeKillCoins or
	/// UpdateKillCoinsWithoutProgression.
	/// </summary>
	public int KillCoins { get; private set; }

	/// <summary>
	/// Red time turns on when the index-0 announcement threshold is crossed; the index walks down
	/// TimeAnnouncementValues, and the next-time field holds the remaining time that triggers the
	/// next announcement.
	/// </summary>
	protected bool _showingRedTime;
	protected int _displayTimeIndex;
	protected float _nextDisplayTimeAnnouncementTime;

	protected float _minimumEventSpawnTime;
	protected float _maximumEventSpawnTime;
	/// <summary>
	/// True when the local player chose to leave, so HandleOnLeftRoomEvent can tell a requested
	/// exit from a removal.
	/// </summary>
	protected bool _playerLeftRoom = false;

	/// <summary>
	/// Reward parsed from the match-completed cloud script result and passed to the rewards popup.
	/// </summary>
	protected int _matchCurrencyReward = 0;

	#region Event System
	/// <summary>
	/// Only ever grows, so IDs are not reused within an instance, even after DestroyEvent or
	/// ClearAllEvents.
	/// </summary>
	private int _nextEventId = 0;
	
	/// <summary>
	/// Keys of profiles enabled when Start ran; SpawnEvent cycles through them in order using
	/// _eventProfileIndex.
	/// </summary>
	private List<string> _eventProfileNames;
	
	private int _eventProfileIndex = 0;

	private Dictionary<int, GameObject> _idToEvent = new Dictionary<int, GameObject>();

	/// <summary>
	/// Each spawned event object and the spawn point it occupies; a point becomes free again only
	/// when the event's death is reported or StopEvents clears the map.
	/// </summary>
	private Dictionary<GameObject, Transform> _spawnedEvents;

	/// <summary>
	/// Set at the start of StartAfterDelay; after that, handshake RPCs, the loading timeout and
	/// disconnect bookkeeping no longer start the match.
	/// </summary>
	private bool _loadingCompleted;
	/// <summary>
	/// Player IDs that have reported ConnectedToMatchRPC during loading, compared with the room's
	/// player count.
	/// </summary>
	private List<int> _playersConnectedToMatch = new List<int>();

	/// <summary>
	/// Sets the default event spawn interval of 30 to 60 seconds and makes sure a PhotonView exists
	/// before any later method sends an RPC on it.
	/// </summary>
	protected virtual void Awake()
	{
		_spawnedEvents = new Dictionary<GameObject, Transform>();

		Logger.Warning("Using default event spawn times");
		_minimumEventSpawnTime = 30.0f;
		_maximumEventSpawnTime = 60.0f;

		_photonView = this.GetComponent<PhotonView>();

		if(_photonView == null)
		{
			_photonView = this.gameObject.AddComponent<PhotonView>();
			_photonView.viewID = PHOTON_VIEW_ID;
		}
	}

	/// <summary>
	/// Each subscription is removed again in OnDestroy; the enabled-profile list is built once
	/// here, so ProfileManager must already hold its events.
	/// </summary>
	protected virtual void Start()
	{
		PhotonConnectionManager.Instance.OnPhotonPlayerConnectedEvent += PhotonPlayerConnected;
		PhotonConnectionManager.Instance.OnDisconnectedFromPhotonEvent += DisconnectedFromPhoton;
		PhotonConnectionManager.Instance.OnPhotonPlayerSettingsChangedEvent += PhotonPlayerChanged;
		PhotonConnectionManager.Instance.OnPhotonPlayerDisconnectedEvent += PhotonPlayerDisconnected;
		PhotonConnectionManager.Instance.OnLeftRoomEvent += HandleOnLeftRoomEvent;

		_eventProfileNames = new List<string>();
		
		foreach(string key in ProfileManager.Instance.Events.Keys)
		{
			if(ProfileManager.Instance.Events[key].IsEnabled)
			{
				_eventProfileNames.Add(key);
			}
		}
	}
	#endregion
	
	/// <summary>
	/// A null operation means Photon could not start the load, so the player leaves. Otherwise the
	/// timeout and the progress coroutine run side by side, and whichever reaches StartAfterDelay
	/// first sets _loadingCompleted.
	/// </summary>
	public virtual void LoadLevel(string levelName)
	{
		AsyncOperation operation = PhotonNetwork.LoadLevel(levelName);
		if (operation == null)
		{
			Logger.Error("Failed to load level: " + levelName);
			LeaveGame();
		}
		else
		{
			// Unity's overloaded equality makes this false once the component is destroyed, so no
			// coroutine is started on a dead object.
			if (this != null)
			{
				UIMatchLoadingPopup.ShowLoadingPopup();
				StartCoroutine(LoadingTimeout());
				StartCoroutine(LoadLevelCoroutine(operation));
			}
		}
	}

	/// <summary>
	/// Copies the async progress (0 to 1) into LevelLoadedProgress each frame, waits the buffer
	/// time, then sets 1 and begins the handshake.
	/// </summary>
	protected IEnumerator LoadLevelCoroutine(AsyncOperation operation)
	{
		if (operation == null)
		{
			Logger.Error("Load level error.");
			LeaveGame();
			yield break;
		}
		
		// At the start of the loading
		_levelLoadedProgress = 0;

		// While the operation is not complete
		while (!operation.isDone)
		{
			_levelLoadedProgress = operation.progress;
			yield return null;
		}

		yield return new WaitForSeconds(LOAD_LEVEL_BUFFER_TIME);

		_levelLoadedProgress = 1;
		LoadingCompleted();
	}

	/// <summary>
	/// If the room already records LoadingCompleted, the other clients have finished the handshake,
	/// so this late joiner raises its own connected event and starts at once. Otherwise it
	/// announces itself to all clients, itself included, through ConnectedToMatchRPC.
	/// </summary>
	private void LoadingCompleted()
	{
		Room currRoom = PhotonNetwork.room;
		bool otherPlayerFinishedLoading = false;
		if (currRoom.customProperties.ContainsKey("LoadingCompleted"))
		{
			otherPlayerFinishedLoading = (bool) currRoom.customProperties["LoadingCompleted"];
		}

		if (!otherPlayerFinishedLoading)
		{
			_photonView.RPC("ConnectedToMatchRPC", PhotonTargets.All, PhotonNetwork.player);
		}
		else
		{
			if (_playerConnectedToMatch != null)
			{
				_playerConnectedToMatch(PhotonNetwork.player);
			}

			StartCoroutine(StartAfterDelay());
		}
	}

	/// <summary>
	/// Counted only while loading is in progress; each client keeps its own list, so every client
	/// reaches the player count on its own.
	/// </summary>
	[PunRPC]
	protected void ConnectedToMatchRPC(PhotonPlayer player)
	{
		if (_loadingCompleted == false)
		{
			_playersConnectedToMatch.Add(player.ID);

			if (_playerConnectedToMatch != null)
			{
				_playerConnectedToMatch(player);
			}

			CheckPlayerConnectedCount();
		}
	}

	/// <summary>
	/// Once reported players reach the room's player count, the master stores LoadingCompleted in
	/// the room for late joiners and every client starts locally; with 4 players in the room, the
	/// fourth report triggers it.
	/// </summary>
	private void CheckPlayerConnectedCount()
	{
		if (_playersConnectedToMatch.Count >= PhotonNetwork.room.playerCount)
		{
			if (PhotonNetwork.isMasterClient)
			{
				ExitGames.Client.Photon.Hashtable roomProperties = new ExitGames.Client.Photon.Hashtable();
				roomProperties.Add("LoadingCompleted", true);
				PhotonNetwork.room.SetCustomProperties(roomProperties);
			}

			StopCoroutine(LoadingTimeout());
			StartCoroutine(StartAfterDelay());
		}
	}

	/// <summary>
	/// Fallback so a client is not stuck on the loading screen if a report never arrives: after 10
	/// seconds it starts unless the handshake already did.
	/// </summary>
	private IEnumerator LoadingTimeout()
	{
		yield return new WaitForSeconds(LOADING_SCREEN_TIMEOUT);

		if(_loadingCompleted == false)
		{
			StartCoroutine(StartAfterDelay());
		}
	}

	/// <summary>
	/// Marks loading done before waiting, so later handshake or timeout paths see it. After 2
	/// seconds it gives the local player control, removes invincibility, announces the start,
	/// rebuilds the HUD and closes the loading popup; the local player component and current
	/// profile must exist.
	/// </summary>
	private IEnumerator StartAfterDelay()
	{
		_loadingCompleted = true;
		yield return new WaitForSeconds(LOADING_SCREEN_DELAY);
		GameObjectManager.Instance.LocalPlayerComponent.ToggleControllability(true);
		GameObjectManager.Instance.LocalPlayerComponent.SetInvincible(false);

		ChampionProfile playerProfile = LoadoutManager.Instance.GetCurrentPlayerProfile();
		AnnouncerManager.Instance.AnnounceGameStart();

		HudManager.Instance.ClearHuds();
		Hud.CreateHUD(GameObjectManager.Instance.LocalPlayer, playerProfile.PlayerInputStrategyType);

		// Close the Activity Indicator Popup
		UIMatchLoadingPopup.DestroyLoadingPopup();
	}
	
	/// <summary>
	/// Drives the clock every frame until the game ends; IsTimed chooses countdown or count-up.
	/// </summary>
	protected virtual void Update()
	{
		if(!_gameEnded)
		{
			if(IsTimed)
			{
				CountDownTime();
			}
			else
			{
				CountUpTime();
			}
		}
	}
	/// <summary>
	/// Remaining time is start + length - now, clamped at 0; e.g. start 100, length 300, now 250
	/// gives 150. The warning sound plays once on reaching MatchTimeWarningTime. The master sets
	/// NotEnoughTimeLeft below half the length (below 150 for 300 seconds). The time then goes to
	/// listeners, and announcements and match end are checked.
	/// </summary>
	protected void CountDownTime()
	{
		float gameTime = (float)(MatchStartTime + MatchLength - PhotonNetwork.time) ;
		
		if(gameTime <= 0)
		{
			gameTime = 0;
		}
		else if(gameTime <= MatchTimeWarningTime && !_hasPlayedTimeWarningSound)
		{
			_hasPlayedTimeWarningSound = true;
			PlayTimeWarningSound();
		}

		if(PhotonNetwork.isMasterClient && MatchHasStarted && !NotEnoughTimeLeft)
		{
			if (gameTime < MatchLength / 2.0f)
			{
				// Edits the room's existing property table and sends it back, keeping the other
				// properties.
				ExitGames.Client.Photon.Hashtable roomProperties = PhotonNetwork.room.customProperties;
				roomProperties["NotEnoughTimeLeft"] = true;
				PhotonNetwork.room.SetCustomProperties(roomProperties);

				NotEnoughTimeLeft = true;
			}
		}

		if(_updateGameTime != null)
		{
			_updateGameTime(gameTime, _showingRedTime);
		}

		CheckTimeAnnouncement(gameTime);
		CheckEndOfMatchTime();
	}
	
	/// <summary>
	/// Elapsed time since MatchStartTime; the time announcement fires while the whole-second value
	/// is a multiple of 60, such as 0, 60 or 120.
	/// </summary>
	protected void CountUpTime()
	{
		float gameTime = (float)(PhotonNetwork.time - MatchStartTime);
		
		if(_updateGameTime != null)
		{
			_updateGameTime(gameTime, _showingRedTime);		
		}
		
		if((int)gameTime % 60 == 0 && _displayTimeAnnouncement != null)
		{
			_displayTimeAnnouncement();
		}
	}
	
	/// <summary>
	/// Only the master ends a match on time, and only when a start time and positive length are
	/// set; EndMatch then informs the other clients.
	/// </summary>
	protected void CheckEndOfMatchTime()
	{
		if(PhotonNetwork.isMasterClient && MatchStartTime != 0 && 
			MatchLength > 0 && PhotonNetwork.time > MatchStartTime + MatchLength && !_gameEnded)
		{
			EndMatch((int)CheckWinner());
		}
	}
	
	/// <summary>
	/// Walks TimeAnnouncementValues from the last index down to 0. With values [10, 30, 60],
	/// StartMatch sets index 2 and threshold 60. Below 60 an announcement fires, the index becomes
	/// 1 and the threshold 30. Below 30 the index becomes 0 and the threshold 10. Below 10 red time
	/// turns on and the threshold becomes -1, which is never reached because times at or below 0
	/// return first.
	/// </summary>
	protected void CheckTimeAnnouncement(float time)
	{
		//we end before we announce
		if(time <= 0) return;
		if(time < _nextDisplayTimeAnnouncementTime)
		{
			if(_displayTimeAnnouncement != null)
			{
				_displayTimeAnnouncement();
			}
			
			_showingRedTime = _displayTimeIndex == 0;
			
			_displayTimeIndex--;
		
			if(_displayTimeIndex > -1)
			{
				_nextDisplayTimeAnnouncementTime = BBLGameManager.Instance.TimeAnnouncementValues[_displayTimeIndex];
			}
			else
			{
				_nextDisplayTimeAnnouncementTime = -1.0f;
			}
		}
	}

	/// <summary>
	/// Teams 0 and 1 must exist. With players on both sides kills decide; otherwise the side still
	/// holding players wins. Spectator means no winner, which LocalPlayerMatchResults reports as a
	/// draw.
	/// </summary>
	public virtual Enums.TeamNumbers CheckWinner()
	{
		Enums.TeamNumbers winningTeam = Enums.TeamNumbers.Spectator;
		if(Teams[0].PlayerCount > 0 && Teams[1].PlayerCount > 0)
		{
			winningTeam = WinnerFromGameStats();
		}
		else
		{
			winningTeam = WinnerFromStayingInMatch();
		}

		return winningTeam;
	}

	/// <summary>
	/// More kills wins; with equal kills and both teams populated neither branch matches, so 5 to 5
	/// returns Spectator.
	/// </summary>
	protected virtual Enums.TeamNumbers WinnerFromGameStats()
	{
		Enums.TeamNumbers winningTeam = Enums.TeamNumbers.Spectator;
		if(Teams[0].Kills > Teams[1].Kills || Teams[1].PlayerCount == 0)
		{
			winningTeam = Enums.TeamNumbers.One;
		}
		else if(Teams[0].Kills < Teams[1].Kills || Teams[0].PlayerCount == 0)
		{
			winningTeam = Enums.TeamNumbers.Two;
		}

		return winningTeam;
	}

	/// <summary>
	/// Returns the opposite of the first empty team in index order: an empty team 0 gives Two,
	/// otherwise an empty team 1 gives One; Spectator if neither is empty.
	/// </summary>
	protected Enums.TeamNumbers WinnerFromStayingInMatch()
	{
		for (int i = 0; i < Teams.Count; i++)
		{
			if (Teams.ContainsKey(i) && Teams[i].PlayerCount < 1)
			{
				int teamId = 0;
				if (i == 0)
				{
					teamId = (int)Enums.TeamNumbers.Two;
				}
				else if (i == 1)
				{
					teamId = (int)Enums.TeamNumbers.One;
				}

				return (Enums.TeamNumbers)teamId;
			}
		}

		return Enums.TeamNumbers.Spectator;
	}

	/// <summary>
	/// Builds NumberOfTeams teams with IDs from 0, colouring team i by the i-th name in TeamColors,
	/// so NumberOfTeams must not exceed that name count. Calling it again replaces every team and
	/// its counts.
	/// </summary>
	public virtual void Initialize()
	{
		string [] teamColorsNames = Enum.GetNames(typeof(Enums.TeamColors));
		
		_teams = new Dictionary<int, Team>(NumberOfTeams);
		for(int i = 0; i < NumberOfTeams; ++i)
		{
			Team currentTeam = new Team();
			currentTeam.TeamId = i;
			currentTeam.TeamColor = GetColor((Enums.TeamColors)Enum.Parse(typeof(Enums.TeamColors), teamColorsNames[i]));
			_teams.Add(i, currentTeam);
		}
		

	}
	
	public virtual void SetupLevel()
	{
		//overload
	}
	
	/// <summary>
	/// IDs come from the same counter as SpawnEvent, so both kinds of event share one ID space.
	/// </summary>
	public virtual int AddEvent(GameObject eventToAdd)
	{
		int eventId = _nextEventId;
		_idToEvent.Add(eventId, eventToAdd);
		_nextEventId++;
		
		return eventId;
	}
	
	/// <summary>
	/// The dictionary indexer throws KeyNotFoundException for IDs never registered or already
	/// removed.
	/// </summary>
	public virtual GameObject GetEventById(int eventId)
	{
		return _idToEvent[eventId];
	}
	
	/// <summary>
	/// Only forgets the ID and leaves the object itself in place; returns false for an unknown ID.
	/// </summary>
	public virtual bool DestroyEvent(int eventId)
	{
		if(_idToEvent.ContainsKey(eventId))
		{
			_idToEvent.Remove(eventId);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Clears the map but not _nextEventId, so new IDs keep counting upward.
	/// </summary>
	public virtual void ClearAllEvents()
	{
		_idToEvent.Clear();
	}
	
	/// <summary>
	/// Red maps to red; every other value, Blue included, maps to blue.
	/// </summary>
	protected virtual Color GetColor(Enums.TeamColors colorEnum)
	{
		Color colorReturned = Color.black;
		switch(colorEnum)
		{
		case Enums.TeamColors.Red:
			colorReturned = Color.red;
			break;
		case Enums.TeamColors.Blue:
			colorReturned = Color.blue;
			break;
		default:
			colorReturned = Color.blue;
			break;
		}
		
		return colorReturned;
	}
	
	/// <summary>
	/// Runs on every client from StartGameRoutine. It writes the start flags to the room and
	/// records ranked info when the room has a Rank property; the local player must then already be
	/// in _playerIdToTeamId. It resets kill coins, clock state and kill history, and sets the first
	/// announcement threshold for timed matches.
	/// </summary>
	public virtual void StartMatch(int matchEndPoint, double matchStartTime, float matchLength = 0)
	{
		ExitGames.Client.Photon.Hashtable roomProperties = new ExitGames.Client.Photon.Hashtable();
		roomProperties.Add("HasEnded", false);
		roomProperties.Add("Started", true);
		roomProperties.Add("NotEnoughTimeLeft", false);

		PhotonNetwork.room.SetCustomProperties(roomProperties);

		if(PhotonNetwork.room.customProperties.ContainsKey("Rank"))
		{
			MatchMakingManager.SetTeamRanks();
			MatchMakingManager.SaveRoomInfo(PhotonNetwork.room, _playerIdToTeamId[PhotonNetwork.player.ID]);
		}

		KillCoins = 0;
		MatchEndPoint = matchEndPoint;
		MatchStartTime = matchStartTime;
		MatchHasStarted = true;
		NotEnoughTimeLeft = false;
		MatchLength = matchLength;
		_hasPlayedTimeWarningSound = false;

		PlayerInfoManager.Instance.ClearKillHistory();
		
		_showingRedTime = false;
		
		Dictionary<string, string> flurryMatchEventString = new Dictionary<string, string>();
		ChampionProfile playerProfile = LoadoutManager.Instance.GetCurrentPlayerProfile();
		if(playerProfile != null)
		{
			flurryMatchEventString.Add("PLAYER", playerProfile.Name);
		}
		
		SkinProfile skinProfile = LoadoutManager.Instance.GetEquippedSkin();
		if(skinProfile != null)
		{
			flurryMatchEventString.Add("Skin", skinProfile.Name);
		}

		Enums.WeaponSlots[] weaponNames = Enum.GetValues(typeof(Enums.WeaponSlots)) as Enums.WeaponSlots[];
		foreach(Enums.WeaponSlots weaponEnumName in weaponNames)
		{
			if(LoadoutManager.Instance.GetEquippedWeapon(Enums.WeaponSlots.Primary) != null)
			{
				flurryMatchEventString.Add(weaponEnumName.ToString(), LoadoutManager.Instance.GetEquippedWeapon(Enums.WeaponSlots.Primary).Name);
			}
		}
		
		if(LoginManager.IsLoggedIn == true)
		{
		}
		
		// Starts from the last entry; CheckTimeAnnouncement moves toward index 0, so the list must
		// not be empty.
		if(IsTimed)
		{
			_displayTimeIndex = BBLGameManager.Instance.TimeAnnouncementValues.Count - 1;
			_nextDisplayTimeAnnouncementTime = BBLGameManager.Instance.TimeAnnouncementValues[_displayTimeIndex];
		}

		BBLGameManager.Instance.MatchStarted();
	}

	/// <summary>
	/// Writes a MatchStartTime COUNTDOWN_TIME seconds ahead before sending StartGameRPC to all
	/// clients, this one included, whose StartGameRoutine reads it back.
	/// </summary>
	public virtual void StartGame()
	{
		ExitGames.Client.Photon.Hashtable roomProperties = new ExitGames.Client.Photon.Hashtable();
		roomProperties.Add("Started", true);
		roomProperties.Add("HasEnded", false);
		roomProperties.Add("NotEnoughTimeLeft", false);

		// Announce that we are starting the match in a countdown.
		roomProperties.Add("MatchStartTime", PhotonNetwork.time + COUNTDOWN_TIME);

		PhotonNetwork.room.SetCustomProperties(roomProperties);

		_photonView.RPC("StartGameRPC", PhotonTargets.All);
	}

	/// <summary>
	/// On each client: raises the countdown event, reads start time and end point from room
	/// properties, and waits until the shared start time. It then removes the old local player and
	/// zeroes team stats, and the master clears scene objects. Finally it starts the match and
	/// loads the level.
	/// </summary>
	private IEnumerator StartGameRoutine()
	{
		if (PhotonNetwork.room != null)
        {
			if (_countdownToMatchStarted != null)
			{
				_countdownToMatchStarted();
			}

			MatchStartTime = (double)PhotonNetwork.room.customProperties["MatchStartTime"];
			MatchEndPoint = (int)PhotonNetwork.room.customProperties["MatchEndPoint"];

			// This is the time left before we start the match
			float waitTime = (float)(MatchStartTime - PhotonNetwork.time);
			// With MatchStartTime 510 and network time 502 the wait is 8 seconds, so clients
			// finish waiting at about the same network time.
			yield return new WaitForSeconds(waitTime);

			_gameEnded = false;
			
			GameObjectManager.Instance.DestroyGameObject(GameObjectManager.Instance.LocalPlayer);
			
			if(Teams != null)
			{
				foreach(Team team in Teams.Values)
				{
					team.Kills = 0;
					team.Deaths = 0;
					team.FlagsCaptured = 0;
				}
				
				if(PhotonNetwork.isMasterClient)
				{
					DestroySceneObjects();
				}
					
				StartMatch(MatchEndPoint, MatchStartTime, MatchLength);
				
				LoadLevel(GameSettingsManager.Instance.LevelName);
			}
        }
	}

	/// <summary>
	/// Destroys the owner of every scene ID that still has one; reached only on the master from
	/// StartGameRoutine.
	/// </summary>
	private void DestroySceneObjects()
	{
        var sceneIds = IdManager.Instance.SceneIdDictionary;
		foreach(KeyValuePair<int, Identification> keyValuePair in sceneIds)
        {
			if(keyValuePair.Value.OwnerGameObject != null)
			{
				GameObjectManager.Instance.DestroyGameObject(keyValuePair.Value.OwnerGameObject);
			}
		}
	}

	/// <summary>
	/// Finds victim and attacker teams from each player's Team property, then lets scene IDs
	/// override names for non-player combatants. If the attacker is not a player, or the victim
	/// killed themselves (the victim branch matches first, so the attacker's team stays -1), the
	/// kill goes to the victim's opponents: a team-0 victim gives team 1 a kill.
	/// </summary>
	public virtual void OnDeathByPlayer(DamageInfo info)
	{
		int victimTeamId = 0;
		int attackerTeamId = -1;
		string victimName = string.Empty;
		string attackerName = string.Empty;

		Identification tempId;
		foreach(PhotonPlayer photonPlayer in PhotonNetwork.playerList)
		{
			tempId = IdManager.Instance.GetPlayerId(photonPlayer.ID);
			
			if(tempId == null)
			{
				Logger.Error("could not find player: " + photonPlayer.ID);
				continue;
			}
			
			if(tempId.UniqueId == info.VictimId)
			{
				victimTeamId = (int)photonPlayer.customProperties["Team"];
				victimName = tempId.Name;
			}
			else if(tempId.UniqueId == info.AttackerId)
			{
				attackerTeamId = (int)photonPlayer.customProperties["Team"];
				attackerName = tempId.Name;
			}
		}

		// Check Local enemies
		tempId = IdManager.Instance.GetSceneId(info.VictimId);
		if (tempId != null) 
		{ 
			victimName = tempId.Name;
		}

		tempId = IdManager.Instance.GetSceneId(info.AttackerId);
		if (tempId != null) 
		{
			attackerName = tempId.Name;
		}

		if(attackerTeamId == -1)
		{
			if(victimTeamId == 0)
			{
				Teams[1].Kills += 1;
			}
			else if(victimTeamId == 1)
			{
				Teams[0].Kills += 1;
			}
		}
		else
		{
			Teams[attackerTeamId].Kills += 1;
		}
		
		if(Teams.ContainsKey(victimTeamId))
		{
			Teams[victimTeamId].Deaths += 1;
		}

		PlayerInfoManager.Instance.RecordKill(attackerName, victimName);
		AchievementManager.Instance.CheckKillAchievements(info.VictimId, info.AttackerId);

		if(_playerKilled != null)
		{
			_playerKilled(info);
		}
	}

	/// <summary>
	/// Ignores captors with no team and captured team IDs not in Teams; otherwise credits the
	/// captor's team, announces a random message and records the capture. The capturer ID must be
	/// in the player list, or First throws.
	/// </summary>
	public virtual void FlagCapturedByPlayer(int capturedTeamId, int capturerId)
	{
		Team captorTeam = BBLGameManager.Instance.GetPlayerTeam(capturerId);
		int captorTeamId = -1;
		if(captorTeam != null)
		{
			captorTeamId = captorTeam.TeamId;
		}
		
		if(captorTeamId <= -1)
		{
			Logger.Warning("Captor does not belong to a team!");
			return;
		}
		
		if(Teams == null || !Teams.ContainsKey(capturedTeamId))
		{
			return;
		}
		
		Teams[captorTeamId].FlagsCaptured += 1;
		PhotonPlayer captorPlayer = PhotonNetwork.playerList.Where(pp => capturerId == pp.ID).First();
		string announcement = string.Format(_capturedMessages[UnityEngine.Random.Range(0, _capturedMessages.Length)], captorPlayer.name, Team.GetTeamColorNameFromID(capturedTeamId));
		MakeAnnouncement(announcement);
		
		PlayerInfoManager.Instance.RecordFlagCapture(captorPlayer.name);
		AchievementManager.Instance.CheckFlagCaptureAchievements(capturerId);
	}
	
	public virtual void FlagCaptureCheck(int captorViewid)
	{
		//Override this method in subclasses
	}
	
	public virtual void UpdateCurrentScore()
	{
		//Override in subclasses
	}
	
	/// <summary>
	/// Requested exit: drops the cloud-script handlers, marks the leave so the left-room callback
	/// shows no removal popup, ends the game locally, stops coroutines, destroys the local player,
	/// leaves the room and frees unused assets.
	/// </summary>
	public virtual void LeaveGame()
	{
		CloudCodeManager.RunCloudScriptSucceeded -= HandleCloudScriptSucceeded;
		CloudCodeManager.RunCloudScriptFailed -= MatchEndRewardsFailed;
		_playerLeftRoom = true;
		_gameEnded = true;
		KillCoins = 0;

		Dictionary<string, string> flurryMatchEventString = new Dictionary<string, string>();
		flurryMatchEventString.Add("arena", Application.loadedLevelName);
		flurryMatchEventString.Add("Kills", PlayerInfoManager.Instance.Kills(PhotonNetwork.playerName).ToString());
		flurryMatchEventString.Add("Deaths", PlayerInfoManager.Instance.Deaths(PhotonNetwork.playerName).ToString());
		flurryMatchEventString.Add("HighKS", PlayerInfoManager.Instance.GetHighestKillStreak(PhotonNetwork.playerName).ToString());
		flurryMatchEventString.Add("NumberKS", PlayerInfoManager.Instance.GetNumberOfKillStreaks(PhotonNetwork.playerName).ToString());
		flurryMatchEventString.Add("NumberDK", PlayerInfoManager.Instance.GetNumberOfDoubleKills(PhotonNetwork.playerName).ToString());
		flurryMatchEventString.Add("Duration", GameEnded == true ? MatchLength.ToString() : (PhotonNetwork.time - MatchStartTime).ToString());
		
		if(LoginManager.IsLoggedIn == true)
		{
		}

		StopAllCoroutines();

		GameObjectManager.Instance.DestroyGameObject(GameObjectManager.Instance.LocalPlayer);

		PhotonConnectionManager.Instance.LeaveRoom();

		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	/// <summary>
	/// Leaves the game from main menu.
	/// </summary>
	public void LeaveGameFromMainMenu()
	{
		// Marks the leave as requested like LeaveGame, but keeps the cloud-script subscriptions,
		// kill coins and loaded assets.
		_playerLeftRoom = true;
		_gameEnded = true;

		StopAllCoroutines();

		GameObjectManager.Instance.DestroyGameObject(GameObjectManager.Instance.LocalPlayer);

		PhotonConnectionManager.Instance.LeaveRoom();
	}
	
	/// <summary>
	/// Callback of the removal popup in HandleOnLeftRoomEvent; clears local state and loads the
	/// main menu without leaving the room again.
	/// </summary>
	public void BootedFromGame()
	{
		KillCoins = 0;

		StopAllCoroutines();

		GameObjectManager.Instance.DestroyGameObject(GameObjectManager.Instance.LocalPlayer);

		Resources.UnloadUnusedAssets();
		System.GC.Collect();

		SceneLoader.LoadMainMenu();
	}
	
	/// <summary>
	/// Positive amounts count as gains and zero or negative ones as uses for achievements; both
	/// then change the balance.
	/// </summary>
	public void ChangeKillCoins(int amount)
	{
		if (amount > 0)
        {
            AchievementManager.Instance.CheckKillCoinGainedAchievements(amount);
        }
        else
        {
            AchievementManager.Instance.CheckKillCoinUseAchievements(amount);
        }

        UpdateKillCoinsWithoutProgression(amount);
	}
	
	/// <summary>
	/// Adds without achievement checks and reports the new total; 10 then -4 leaves 6.
	/// </summary>
	public void UpdateKillCoinsWithoutProgression(int increment)
	{
		KillCoins += increment;
		
		if(_killCoinsUpdate != null)
		{
			_killCoinsUpdate(KillCoins);
		}
	}

	public virtual void MakeAnnouncement(string announcement)
	{
		if(_annoncement != null)
		{
			_annoncement(announcement);
		}
	}
	
	/// <summary>
	/// Null for unmapped players; a mapped ID must point to an existing team.
	/// </summary>
	public virtual Team GetPlayerTeam(int networkPlayerId)
	{
		if(!_playerIdToTeamId.ContainsKey(networkPlayerId))
		{
			return null;
		}
		return Teams[_playerIdToTeamId[networkPlayerId]];
	}
	
	/// <summary>
	/// Removes the player from the old team when already mapped, updates the map, adds them to the
	/// new team, raises both team events, then recolours the player object if it exists. Assigning
	/// the same team again removes and re-adds the player.
	/// </summary>
	public virtual void SetPlayerTeam(PhotonPlayer player, int teamId)
	{
		if(_playerIdToTeamId.ContainsKey(player.ID))
		{
			Team playerTeam = GetPlayerTeam(player.ID);
			Teams[playerTeam.TeamId].RemovePlayer(player);

			_playerIdToTeamId[player.ID] = teamId;
		}
		else
		{
			_playerIdToTeamId.Add(player.ID, teamId);
		}

		Teams[teamId].AddPlayer(player);

		if(_teamsUpdated != null)
		{
			_teamsUpdated();
		}

		if(PlayerChangedTeam != null)
		{
			PlayerChangedTeam(player);
		}

		// Update the Player's team color
		Identification playerId = IdManager.Instance.GetPlayerId(player.ID);
		if (playerId != null && playerId.OwnerGameObject != null)
		{
			Player playerComponent = playerId.OwnerGameObject.GetComponent<Player>();
			if (playerComponent != null)
			{
				playerComponent.CurrentTeamColor = _teams[teamId].TeamColor;
			}
		}
	}
	
	/// <summary>
	/// Null for unknown IDs, so callers can test for a team before indexing.
	/// </summary>
	public virtual Team GetTeam(int teamId)
	{
		if(!Teams.ContainsKey(teamId))
		{
			return null;
		}
		
		return Teams[teamId];
	}

	/// <summary>
	/// Current a team id can be used as red or blue. I am using this method to unassign a player from a team in the GameMode.
	/// When we add the spectator mode, we can add teamId 2 (Spectator :) to the player. That will help us know if the player is still in game
	/// and will make it easier for players to switch teams/become spectator.
	/// </summary>
	/// <param name="player">Photon player meta data we will add a team id to and store on the server.</param>
	public virtual void RemovePlayerFromTeam(PhotonPlayer player)
	{
		// Writing -1 to the Team property makes PhotonPlayerChanged skip this player, since it
		// only acts on values of 0 or more.
		if (_playerIdToTeamId.ContainsKey(player.ID))
		{
			int teamId = _playerIdToTeamId[player.ID];
			Teams[teamId].RemovePlayer(player, true);
			ExitGames.Client.Photon.Hashtable playerProperties = player.customProperties;
			playerProperties["Team"] = -1;
			player.SetCustomProperties(playerProperties);
	
			if(_teamsUpdated != null)
			{
				_teamsUpdated();
			}
		}
	}
	#region Sound
	/// <summary>
	/// Play time warning sound, this is done locally so that we don't play it twice when master client lets
	/// </summary>
	protected void PlayTimeWarningSound()
	{
		//still need to play locally
		AudioClip clip = ObmeLorResources.Instance.Load("Sounds/" + GameMode.TIME_WARNING_SOUND) as AudioClip;
		// A clip missing from Sounds/ is skipped with no sound and no log.
		if(clip != null)
		{
			AudioManager.Instance.PlayAudioClip(clip, 1.0f);
		}
	}
	#endregion

	#region Events
	/// <summary>
	/// Destroys each spawned event still alive and clears the map, freeing every spawn point; IDs
	/// in _idToEvent are left as they are.
	/// </summary>
	public void StopEvents()
	{
		StopCoroutine(SPAWN_EVENT_ROUTINE_NAME);

		foreach(KeyValuePair<GameObject, Transform> kvp in _spawnedEvents)
		{
			if(kvp.Key != null)
			{
				GameObjectManager.Instance.DestroyGameObject(kvp.Key);
			}
		}

		_spawnedEvents.Clear();
	}

	/// <summary>
	/// Waits a random time between the minimum and maximum spawn times, 30 to 60 seconds by
	/// default, before the first spawn and between later ones, until the game ends.
	/// </summary>
	protected IEnumerator SpawnEventRoutine()
	{
		float waitDuration = UnityEngine.Random.Range(_minimumEventSpawnTime, _maximumEventSpawnTime);
		yield return new WaitForSeconds(waitDuration);

		while(!_gameEnded)
		{
			SpawnEvent();

			waitDuration = UnityEngine.Random.Range(_minimumEventSpawnTime, _maximumEventSpawnTime);
			yield return new WaitForSeconds(waitDuration);
		}
	}

	/// <summary>
	/// Logs and skips when there is no level, no event spawn point, no enabled profile, or no free
	/// point. Otherwise it creates the next profile's prefab at a free point with the next event ID
	/// and registers it. It hooks the event's death to free the point, advances the profile index
	/// with wrap-around (three profiles go 0, 1, 2, 0), and raises EventSpawned, with null when the
	/// object has no EventBase.
	/// </summary>
	private void SpawnEvent()
	{
		if(Level.Instance == null)
		{
			Logger.Warning("GameMode: Can't spawn event, level is null.");
			return;
		}

		if(Level.Instance.GetMapObjects(typeof(EventSpawn)).Count <= 0)
		{
			Logger.Warning("GameMode: Cant spawn event, levels eventSpawnPoint count is 0");
			return;
		}
		
		if(_eventProfileNames.Count <= 0) 
		{
			Logger.Error("No keys in the events dictionary");
			return;
		}
		
		EventProfile nextEvent = ProfileManager.Instance.Events[_eventProfileNames[_eventProfileIndex]];
		Transform spawnPoint = GetAvailableEventSpawnPoint();

		if(spawnPoint == null)
		{
			Logger.Warning("Spawn points are taken up, not spawning another event.");
			return;
		}

		// Create the game object
		GameObject instantiatedEvent = GameObjectManager.Instance.CreateSceneObject("Events/" + nextEvent.PrefabName, spawnPoint.position, spawnPoint.rotation, nextEvent.GameItemId, _nextEventId);
		if (instantiatedEvent == null)
		{
			Logger.Error("event game object is null!");
			return;
		}
		_idToEvent.Add(_nextEventId, instantiatedEvent);
		_nextEventId++;
		
		_spawnedEvents.Add(instantiatedEvent, spawnPoint);

		// Get the event component to hook into the events death.
		EventBase eventComponent = instantiatedEvent.GetComponent<EventBase>();
		if(eventComponent != null)
		{
			eventComponent.EventDeath += HandleEventComponentEventDeath;
		}
		
		_eventProfileIndex++;
		if(_eventProfileIndex >= _eventProfileNames.Count)
		{
			_eventProfileIndex = 0;
		}
		
		if(_eventSpawned != null)
		{
			_eventSpawned(eventComponent);
		}
	}

	/// <summary>
	/// Removes points held by live events and picks a random remaining one; the integer
	/// Random.Range excludes its upper bound, so the index stays in range, and null means every
	/// point is taken.
	/// </summary>
	private Transform GetAvailableEventSpawnPoint()
	{
		if(Level.Instance == null)
		{
			Logger.Error("CurrentLevel is null, can't get event spawn point");
		}

		List<Transform> points = new List<Transform>(Level.Instance.GetMapObjects(typeof(EventSpawn)));

		// Remove the event spawn points that are active
		foreach(KeyValuePair<GameObject, Transform> kvp in _spawnedEvents)
		{
			if(points.Contains(kvp.Value))
			{
				points.Remove(kvp.Value);
			}
		}

		// If there are no available event spawn points we do not want to spawn any more.
		if(points.Count == 0)
		{
			return null;
		}

		return points[UnityEngine.Random.Range(0, points.Count)];
	}

	/// <summary>
	/// Frees the spawn point of an event that died; unknown objects are ignored.
	/// </summary>
	private void HandleEventComponentEventDeath(GameObject obj)
	{
		if(_spawnedEvents.ContainsKey(obj))
		{
			_spawnedEvents.Remove(obj);
		}
	}
	#endregion

	#region Announcements
	/// <summary>
	/// Names the team by comparing its colour with GetColor's results, keeping the default label
	/// for any other colour, and sends the formatted text to all clients, this one included.
	/// </summary>
	protected void MakeGameEndWarning(Color teamColor, string amountLabelText, int matchPointWarning)
	{
		string teamString = "[000000] none[-]";

		if(teamColor == GetColor(Enums.TeamColors.Blue))
		{
			teamString = BLUE_TEAM;
		}
		else if(teamColor == GetColor(Enums.TeamColors.Red))
		{
			teamString = RED_TEAM;
		}

		_photonView.RPC(MAKE_END_GAME_WARNING_ANNOUNCEMENT_RPC, PhotonTargets.All, string.Format(END_GAME_WARNING, teamString,
			matchPointWarning, amountLabelText));
	}

	#endregion

	/// <summary>
	/// Safely cleanup after self
	/// </summary>
	protected virtual void OnDestroy()
	{
		// Removes exactly the handlers added in Start, so the connection manager keeps no
		// reference to a destroyed mode.
		PhotonConnectionManager.Instance.OnPhotonPlayerConnectedEvent -= PhotonPlayerConnected;
		PhotonConnectionManager.Instance.OnDisconnectedFromPhotonEvent -= DisconnectedFromPhoton;
		PhotonConnectionManager.Instance.OnPhotonPlayerSettingsChangedEvent -= PhotonPlayerChanged;
		PhotonConnectionManager.Instance.OnPhotonPlayerDisconnectedEvent -= PhotonPlayerDisconnected;
		PhotonConnectionManager.Instance.OnLeftRoomEvent -= HandleOnLeftRoomEvent;
	}

	/// <summary>
	/// Only DeathMatch and CaptureTheFlag have an MVP rule; every other type returns an empty
	/// string.
	/// </summary>
	public string GetMostValuablePlayer()
	{
		string mvp = string.Empty;
		switch(Type)
		{
		case Enums.GameModeType.DeathMatch:
			mvp = PlayerInfoManager.Instance.GetDeathMatchMostValuablePlayer();
			break;
		case Enums.GameModeType.CaptureTheFlag:
			mvp = PlayerInfoManager.Instance.GetCaptureTheFlagMostValuablePlayer();
			break;
		}

		return mvp;
	}

	/// <summary>
	/// Popup callback after a disconnect or a reward failure; the component destroys itself after
	/// starting the login scene load.
	/// </summary>
	private void LoadLoginScene()
	{
		GameObjectManager.Instance.DestroyGameObject(GameObjectManager.Instance.LocalPlayer);
		SceneLoader.LoadLogin();
		Destroy(this);
	}
	
	/// <summary>
	/// The master sends the current score to each joining player through SendScore, which
	/// subclasses fill in.
	/// </summary>
	protected virtual void PhotonPlayerConnected(PhotonPlayer player)
	{
		Logger.Debug("player joined playerID: " + player.ID + " local id " + PhotonNetwork.player.ID);
		
		if(PhotonNetwork.isMasterClient)
		{
			SendScore(player);
		}
	}
	
	/// <summary>
	/// Closes the loading popup if loading never completed, stops every coroutine, hides displays,
	/// and shows an error whose confirmation returns to login.
	/// </summary>
	protected virtual void DisconnectedFromPhoton()
	{
		if (_loadingCompleted == false)
		{
			UIMatchLoadingPopup.DestroyLoadingPopup();
		}

		StopAllCoroutines();

		ObjectDisplayer.HideAll();
		UIConfirmMenu.CreateErrorPopup("You have been disconnected from the server.", LoadLoginScene);
	}

	/// <summary>
	/// Acts only on Team values of 0 or more that differ from the team already recorded, so
	/// repeated property updates do not reassign the player.
	/// </summary>
	protected virtual void PhotonPlayerChanged(PhotonPlayer player)
	{
		ExitGames.Client.Photon.Hashtable playerProperties = player.customProperties;
		if(playerProperties.ContainsKey("Team") && (int)playerProperties["Team"] >= 0)
		{
			if(GetPlayerTeam(player.ID) != GetTeam((int)playerProperties["Team"]))
			{
				SetPlayerTeam(player, (int)playerProperties["Team"]);
			}
		}
	}

	/// <summary>
	/// Clears IDs and the local player however the room was left; the removal popup appears only
	/// when neither leave method set _playerLeftRoom.
	/// </summary>
	protected virtual void HandleOnLeftRoomEvent()
	{
		StopAllCoroutines();

		// Clear Lists for the next match
		IdManager.Instance.ClearLists();

		GameObjectManager.Instance.DestroyGameObject(GameObjectManager.Instance.LocalPlayer);

		if(_playerLeftRoom == false)
		{
			UIConfirmMenu.CreateInfoPopup("You have been removed from the game.", BootedFromGame);
		}
	}
	/// <summary>
	/// Removes the player from any team listing them and checks whether the match should end.
	/// During loading it also drops them from the handshake and rechecks, because the room's player
	/// count has just fallen and the remaining reports may now be enough.
	/// </summary>
	protected virtual void PhotonPlayerDisconnected(PhotonPlayer player)
	{
		for (int i = 0; i < _teams.Count; i++)
		{
			if (_teams[i].Teammates.Contains(player))
			{
				_teams[i].RemovePlayer(player, true);

				if (_teamsUpdated != null)
				{
					_teamsUpdated();
				}
			}
		}

		TryEndGameFromLackOfPlayers();

		if (_loadingCompleted == false)
		{
			if (_playersConnectedToMatch.Contains(player.ID))
			{
				_playersConnectedToMatch.Remove(player.ID);
			}

			CheckPlayerConnectedCount();
		}
	}

	/// <summary>
	/// Master only, once the room is Started and the start time has passed: if team 0 or team 1 is
	/// empty, CheckWinner picks the side still holding players and the match ends; a Spectator
	/// result leaves it running.
	/// </summary>
	private void TryEndGameFromLackOfPlayers()
	{
		if (PhotonNetwork.room != null && (bool) PhotonNetwork.room.customProperties["Started"] == true)
		{
			if (PhotonNetwork.isMasterClient && PhotonNetwork.time > MatchStartTime)
			{
				if (Teams[0].PlayerCount < 1 || Teams[1].PlayerCount < 1)
				{
					if (_loadingCompleted == false)
					{
						UIMatchLoadingPopup.DestroyLoadingPopup();
					}

					Enums.TeamNumbers winningTeam = CheckWinner();
					if (winningTeam != Enums.TeamNumbers.Spectator)
					{
						EndMatch((int)winningTeam);
					}
				}
			}
		}
	}

	protected virtual void OnMasterClientSwitched(PhotonPlayer newMc)
	{

	}

	/// <summary>
	/// The _gameEnded guard lets this run once. The master marks the room ended and drops
	/// MatchStartTime. The RPC goes only to other clients, while this client calls EndMatchRPC
	/// directly and so ends without waiting on the network.
	/// </summary>
	protected virtual void EndMatch(int winningTeam)
	{
		if(!_gameEnded)
		{
			if(PhotonNetwork.isMasterClient)
			{
				ExitGames.Client.Photon.Hashtable roomProperties = PhotonNetwork.room.customProperties;
				roomProperties["Started"] = false;
				roomProperties["HasEnded"] = true;
				roomProperties.Remove("MatchStartTime");
				PhotonNetwork.room.SetCustomProperties(roomProperties);
			}

			if (_photonView != null)
			{
				PhotonNetwork.RPC(_photonView, END_MATCH_RPC, PhotonTargets.Others, false, winningTeam);
				EndMatchRPC(winningTeam);
			}
		}
	}

	/// <summary>
	/// Every client heals its local player when on the sender's team; the sender must be mapped to
	/// a team.
	/// </summary>
	public void ActivateTeamHealConsumable(float amount)
	{
		_photonView.RPC(TEAM_HEAL_RPC_METHOD_NAME, PhotonTargets.All, GetPlayerTeam(PhotonNetwork.player.ID).TeamId, amount);
	}

	/// <summary>
	/// Same pattern for kill coins, skipped when the local player has no team.
	/// </summary>
	public void IncrementTeamKillCoins(int amount)
	{
		Team team = GetPlayerTeam(PhotonNetwork.player.ID);
		if (team != null)
		{
			_photonView.RPC(INCREMENT_TEAM_KILL_COINS_RPC_METHOD_NAME, PhotonTargets.All, GetPlayerTeam(PhotonNetwork.player.ID).TeamId, amount);
		}
	}

	/// <summary>
	/// Locks the local player and makes it invincible, skipping any component that is missing.
	/// </summary>
	private void DisableLocalPlayer()
	{
		// disable any local stuff
		if(GameObjectManager.Instance.LocalPlayer != null)
		{
			Player localPlayer = GameObjectManager.Instance.LocalPlayer.GetComponent<Player>();
			Health localPlayerHealth = GameObjectManager.Instance.LocalPlayer.GetComponent<Health>();
			if (localPlayer != null)
			{
				localPlayer.IsControllable = false;
			}
			if (localPlayerHealth != null) 
			{
				localPlayerHealth.IsInvincible = true;
			}
		}
	}

	/// <summary>
	/// Records the end time with BBLGameManager before raising OnMatchEnded, then sends the
	/// progression-completed tracking event.
	/// </summary>
	protected void CallMatchEndedEvent(Enums.TeamNumbers winningTeam)
	{
		BBLGameManager.Instance.DetermineMatchEndTime();

		if (_matchEnded != null)
		{
			_matchEnded(winningTeam);
		}

		EventTrackingManager.SendProgressionCompletedEvent();
	}

	#region RPCCalls
	/// <summary>
	/// Invoked on every client by StartGame's RPC.
	/// </summary>
	[PunRPC]
	protected void StartGameRPC()
	{
		StartCoroutine(StartGameRoutine());
	}

	/// <summary>
	/// Only the first call raises end-match achievements and OnMatchEnded. The remaining steps run
	/// on each call: record the result for the local team, disable the player, clear events, stop
	/// coroutines (the event spawn routine included), set progress to 1, clear paths, send the
	/// cloud script, and reset the game type.
	/// </summary>
	[PunRPC]
	//called on all client/server to keep the gamestates for all players the same
	protected virtual void EndMatchRPC(int winningTeam)
	{
		MatchHasStarted = false;

		if (!_gameEnded)
		{
			_gameEnded = true;
			AchievementManager.Instance.CheckEndMatchAchievements();
			CallMatchEndedEvent((Enums.TeamNumbers)winningTeam);
		}

		if (PhotonNetwork.player != null && PhotonNetwork.player.customProperties.ContainsKey("Team"))
		{
			int team = (int)PhotonNetwork.player.customProperties["Team"];
			PlayerInfoManager.Instance.RecordMatchEnd(winningTeam, team);
		}

		DisableLocalPlayer();
	
		ClearAllEvents();
		StopAllCoroutines();

		_levelLoadedProgress = 1.0f;
		iTweenPath.paths.Clear();

		SendMatchEndCloudScript();
		BBLGameManager.Instance.CurrentGameType = ObmeLorEngine.Core.Enums.GameType.Unknown;
	}

	/// <summary>
	/// A non-empty PrivateMatch room property marks the match private; the success and failure
	/// handlers are attached after the request is sent.
	/// </summary>
	private void SendMatchEndCloudScript()
	{
		bool isPrivate = !string.IsNullOrEmpty((string)PhotonNetwork.room.customProperties["PrivateMatch"]);
		CloudCodeManager.MatchCompleted(LocalPlayerMatchResults(), PlayerInfoManager.Instance.Kills(PhotonNetwork.playerName),
			PlayerInfoManager.Instance.Deaths(PhotonNetwork.playerName), PlayerInfoManager.Instance.GetHighestKillStreak(PhotonNetwork.playerName),
			CharacterManager.GetCharactersId(LoadoutManager.Instance.GetCurrentPlayerProfile().ChampionOwner), isPrivate);

		CloudCodeManager.RunCloudScriptSucceeded += HandleCloudScriptSucceeded;
		CloudCodeManager.RunCloudScriptFailed += MatchEndRewardsFailed;
	}

	/// <summary>
	/// Compares the winner with the local player's team; a Spectator result becomes a draw.
	/// </summary>
	protected string LocalPlayerMatchResults()
	{
		Enums.TeamNumbers winningTeam = CheckWinner();
		
		if((int)winningTeam == PhotonNetwork.player.TeamId())
		{
			return "won";
		}
		else if(winningTeam == Enums.TeamNumbers.Spectator)
		{
			return "draw";
		}
		
		return "lost";
	}

	/// <summary>
	/// Reacts only to MatchCompleted: it detaches both handlers, parses and reports the reward,
	/// then waits for the user statistics fetch to show the report or fail through
	/// MatchEndRewardsFailed.
	/// </summary>
	protected void HandleCloudScriptSucceeded(Enums.CloudCodeFunctionNames functionName, string results)
	{
		if(functionName == Enums.CloudCodeFunctionNames.MatchCompleted)
		{
			CloudCodeManager.RunCloudScriptSucceeded -= HandleCloudScriptSucceeded;
			CloudCodeManager.RunCloudScriptFailed -= MatchEndRewardsFailed;

			_matchCurrencyReward = ParseCurrencyReward(results);
			EventTrackingManager.SendResourceGainEvent(_matchCurrencyReward, Enums.CurrencyType.SoftCurrency, EventTrackingManager.ResourceItemTypes.Reward, "matchComplete");
			UserStatisticsManager.FetchUsersStatisticsSucceeded += TryShowAfterActionReportMenu;
			UserStatisticsManager.FetchUsersStatisticsFailed += MatchEndRewardsFailed;
		}
	}

	/// <summary>
	/// Expects a JSON object whose currencyEarned value deserializes as an int; a missing key gives
	/// 0.
	/// </summary>
	private int ParseCurrencyReward(string rewardResults)
	{
		Dictionary<string, object> results = (Dictionary<string, object>) JsonReader.Deserialize(rewardResults, typeof(Dictionary<string, object>));

		if(results.ContainsKey(CURRENCY_EARNED_KEY))
		{
			return (int)results[CURRENCY_EARNED_KEY];
		}

		return 0;
	}

	/// <summary>
	/// Shared by the cloud-script and statistics stages; it removes all four subscriptions so
	/// neither can fire later, then shows the error with a return to login.
	/// </summary>
	protected void MatchEndRewardsFailed(string error)
	{
		CloudCodeManager.RunCloudScriptSucceeded -= HandleCloudScriptSucceeded;
		CloudCodeManager.RunCloudScriptFailed -= MatchEndRewardsFailed;

		UserStatisticsManager.FetchUsersStatisticsSucceeded -= TryShowAfterActionReportMenu;
		UserStatisticsManager.FetchUsersStatisticsFailed -= MatchEndRewardsFailed;

		UIConfirmMenu.CreateErrorPopup(error, LoadLoginScene);
	}

	/// <summary>
	/// Unsubscribes first so the popups appear once; shows nothing when the MainMenu scene is
	/// already loaded.
	/// </summary>
	private void TryShowAfterActionReportMenu(object notUsed = null)
	{
		UserStatisticsManager.FetchUsersStatisticsSucceeded -= TryShowAfterActionReportMenu;
		UserStatisticsManager.FetchUsersStatisticsFailed -= MatchEndRewardsFailed;

		if (LoginManager.IsLoggedIn)
		{
		}
		
		if (Application.loadedLevelName != "MainMenu")
		{
			UIMatchEndPopup.CreatePopup();
			UIMatchEndRewardsPopup.CreatePopup(_matchCurrencyReward);
		}
	}

	/// <summary>
	/// Each client heals only its own local player, and only when its team matches the sent team.
	/// </summary>
	[PunRPC]
	protected void ActivateTeamHealConsumableRPC(int team, float amount)
	{
		int myTeam = GetPlayerTeam(PhotonNetwork.player.ID).TeamId;
		if(myTeam == team)
		{
			GameObjectManager.Instance.LocalPlayer.GetComponent<Health>().Heal(amount, false);
		}
	}

	[PunRPC]
	protected void IncrementTeamKillCoinsRPC(int team, int amount)
	{
		int myTeam = GetPlayerTeam(PhotonNetwork.player.ID).TeamId;
		if(myTeam == team)
		{
			ChangeKillCoins(amount);
		}
	}
	
	/// <summary>
	/// Plays the beep when the clip loads, then announces the text on this client.
	/// </summary>
	[PunRPC]
	protected void MakeEndGameWarningAnnouncementRPC(string announcement)
	{
		AudioClip clip = ObmeLorResources.Instance.Load("Sounds/" + END_GAME_WARNING_AUDIO) as AudioClip;
		if(clip != null)
		{
			AudioManager.Instance.PlayAudioClip(clip, 1.0f);
		}

		MakeAnnouncement(announcement);
	}

	/// <summary>
	/// Receives scores and per-player kill and death tables under the SYNC_SCORE_RPC name;
	/// subclasses supply the body.
	/// </summary>
	[PunRPC]
	protected virtual void SyncScore(int teamOneScore, int teamTwoScore, ExitGames.Client.Photon.Hashtable kills, ExitGames.Client.Photon.Hashtable deaths)
	{
		//Write this over in the sub-class
	}
	#endregion

	/// <summary>
	/// Called only on the master from PhotonPlayerConnected, to send the score to one joining
	/// player.
	/// </summary>
	protected virtual void SendScore(PhotonPlayer player)
	{
		//Write this over in the sub-class
	}
	#region Constants

	/// <summary>
	/// Fixed ranked settings: death match, 25 points, 300 seconds, 2 teams, 8 players, no friendly
	/// fire.
	/// </summary>
	public const Enums.GameModeType RANKED_GAME_MODE = Enums.GameModeType.DeathMatch;
	public const int RANKED_POINT_LIMIT = 25;
	public const int RANKED_TIME_LIMIT = 300;
	public const int RANKED_TEAM_COUNT = 2;
	public const int RANKED_PLAYER_COUNT = 8;
	public const bool RANKED_FRIENDLY_FIRE = false;

	#endregion
}
