using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using ObmeLor.Common;
using UnityEngine;

/// <summary>
/// Matchmaking entry points shared by the menus. All state is static, so one search or room request
/// is expected at a time; the failure event wraps a private delegate so callers can only subscribe
/// and unsubscribe.
/// </summary>
public static class MatchMakingManager {
  public static event Action MatchMakingFailed {
    add { _matchMakingFailed += value; }
    remove { _matchMakingFailed -= value; }
  }

  private const char SPLIT_CHAR = '|';

  private const string FAILED_NO_ROOMS = "There are no games available.";
  private const string FAILED_FILTER = "There are no games matching your current filters.";
  private const string NOT_CONNECTED = "Cannot start matchmaking unless connected to servers.";
  private const string CHALLENGE_ROOM_NAME = "WeeklyChallengeRoom";
  private const string DEFAULT_ROOM_NAME = "Game";

  /// <summary>
  /// Rating constants: BASE and the 1600 divisor shape the win expectation, and BASE_POINT_MODIFIER
  /// plus any streak bonus is the most points one match can move.
  /// </summary>
  private const float BASE = 10f;
  private const float BASE_POINT_MODIFIER = 20f;
  private const int DEFAULT_POINT_LOSS = 10;
  private const int THREE_STREAK = 3;
  private const int FIVE_STREAK = 5;
  private const int THREE_WIN_STREAK_BONUS = 2;
  private const int FIVE_WIN_STREAK_BONUS = 5;
  private const int THREE_LOSS_STREAK_BONUS = -2;
  private const int FIVE_LOSS_STREAK_BONUS = -3;

  private static Action _joinRoomFailed;

  private static bool _errorPopupActive;

  private static string _errorMessage = FAILED_NO_ROOMS;

  #region public
  // List of room properties to have shown on the public/lobby room list
  // This keeps MatchMaking quicker and less bandwidth intensive, since not all
  // room properties need to be shown here
  private static string[] _publiclyViewedRoomProperties = new string[] {
    "TeamCount",
    "GameMode",
    "FF",
    "Level",
    "Started",
    "PrivateMatch",
    "Invites",
    "MatchLength",
    "MatchEndPoint",
    "IsChallenge",
    "Rank",
    "HasEnded",
    "NotEnoughTimeLeft"
  };

  // This KEY object is used in matchmaking to determine if a room was/is a private match
  public static bool CreatePrivateRoom = false;
  #endregion

  #region private
  // Calculates team ranks
  private static Dictionary<Enums.TeamColors, int> _teamRanks;

  private static bool _isMatchMaking = false;

  private static Dictionary<PhotonPlayer, int> _playerRanks = new Dictionary<PhotonPlayer, int>();
  /// <summary>
  /// Seat order for the rank-sorted list, alternating Red and Blue in pairs. With ranks sorted high
  /// to low, seats 0,3,4,7 go to Red and 1,2,5,6 to Blue, so each team gets one of the top two, one
  /// of the next two, and so on.
  /// </summary>
  private static readonly List<Enums.TeamColors> _teamsColorOrder = new List<Enums.TeamColors> {
    Enums.TeamColors.Red,
    Enums.TeamColors.Blue,
    Enums.TeamColors.Blue,
    Enums.TeamColors.Red,
    Enums.TeamColors.Red,
    Enums.TeamColors.Blue,
    Enums.TeamColors.Blue,
    Enums.TeamColors.Red
  };

  private static event Action _matchMakingFailed;
  #endregion

  public static void Init() {
    _errorPopupActive = false;
    // Remove before adding so calling Init more than once never leaves the handler subscribed
    // twice.
    MainMenuSceneController.MainMenuStateChanged -= HandleMenuStateChanged;
    MainMenuSceneController.MainMenuStateChanged += HandleMenuStateChanged;
  }

  /// <summary>
  /// Handles all the events necessary to create and join a room.
  /// </summary>
  public static void AutoJoinGame() {
    // Display right away so as not to get on AB players nerves
    NetworkProgressIndicator.ShowIndicator(BBLGameManager.Instance,
      "Communicating with the server...", true, 15f);

    // A private room is always created fresh; otherwise a random join is tried first and a new
    // room is only created through the failure callback.
    if(CreatePrivateRoom)
      CreateNewRoom(true);
    else
      JoinRandomRoom(() => CreateNewRoom());
  }

  #region internals
  /// <summary>
  /// Leaves our game room when navigating back to main menu.
  /// </summary>
  /// <param name="state">State.</param>
  private static void HandleMenuStateChanged(Enums.MainMenuState state) {
    // Leaving any matchmaking menu state while still in a room tears the room down, so a
    // half-joined room is not left open.
    if(state != Enums.MainMenuState.Matchmaking && PhotonNetwork.room != null)
      LeaveRoomAndCleanup();
  }

  /// <summary>
  /// Sets the game as back to main menu state and leaves the current game room.
  /// </summary>
  private static void LeaveRoomAndCleanup() {
    BBLGameManager.Instance.SetGameState(ObmeLorEngine.Core.Enums.GameState.MainMenu);
    BBLGameManager.Instance.LeaveGameFromMainMenu();
  }

  /// <summary>
  /// Creates the new room.
  /// </summary>
  private static void CreateNewRoom(bool isPrivate = false) {
    // Select a random level.
    List<string> levelNames =
      new List<string>(Constants.SceneNames.LevelNames.LevelDictionary.Keys);

    // Generic game settings
    GameSettingsManager.Instance.ResetGameSettings();
    // Throws if the config value is missing or not an integer.
    GameSettingsManager.Instance.PointLimit =
      int.Parse(ConfigDataManager.GetConfigData(Enums.ConfigDataKeys.roomPointLimit));

    // Server uses seconds for match length.
    GameSettingsManager.Instance.MatchLength =
      (float.Parse(ConfigDataManager.GetConfigData(Enums.ConfigDataKeys.roomMatchLength), CultureInfo.InvariantCulture) *
        60f);
    // The random number and GUID keep casual room names distinct, so no collision check is done
    // here.
    GameSettingsManager.Instance.RoomName = GetUniqueRoomName();
    GameSettingsManager.Instance.LevelName =
      levelNames[UnityEngine.Random.Range(0, levelNames.Count)];
    GameSettingsManager.Instance.NumberOfTeams = 2;
    GameSettingsManager.Instance.CurrentGameMode = Enums.GameModeType.DeathMatch;
    // A random GUID password marks the room as private; FilterRooms skips rooms whose PrivateMatch
    // value is not empty.
    GameSettingsManager.Instance.Password = isPrivate ? Guid.NewGuid().ToString() : string.Empty;
    GameSettingsManager.Instance.FriendlyFire = false;
    GameSettingsManager.Instance.GameStarted = false;

    // Listen for room create/join events.
    PhotonConnectionManager.Instance.OnCreatedRoomEvent += CreatedRoom;
    // Each handler unsubscribes itself when it fires; only one of the two fires per attempt, so
    // the other stays attached until its own event occurs.
    PhotonConnectionManager.Instance.OnPhotonCreateRoomFailedEvent += CreateRoomFailed;

    // Set game state to connecting
    BBLGameManager.Instance.SetGameState(ObmeLorEngine.Core.Enums.GameState.Connecting);

    // Current game state
    var roomOptions = new RoomOptions();

    // Add all custom room properties
    roomOptions.customRoomProperties = GameSettingsManager.Instance.GetRoomProperties();

    // Keep array of properties we would like publicly viewable, keeping photon network efficient
    roomOptions.customRoomPropertiesForLobby = _publiclyViewedRoomProperties;

    // Room visible = YES, room open for others to join = YES, and match size (should be 8 players)
    roomOptions.isVisible = true;
    roomOptions.isOpen = true;
    // Ranked team balancing only runs when exactly this many players are present.
    roomOptions.maxPlayers = 8;

    // Finally, create the room
    var room = new Room(GameSettingsManager.Instance.RoomName, roomOptions);
    // Creating the room is asynchronous; CreatedRoom or CreateRoomFailed finishes the flow.
    PhotonConnectionManager.Instance.CreateRoom(room);
  }

  /// <summary>
  /// Fires when the room was created.
  /// </summary>
  private static void CreatedRoom(Room room) {
    PhotonConnectionManager.Instance.OnCreatedRoomEvent -= CreatedRoom;
    // After creation the join callbacks are wired so the progress indicator is dismissed on join
    // or an error is shown.
    PhotonConnectionManager.Instance.OnJoinedRoomEvent += JoinedRoom;
    PhotonConnectionManager.Instance.OnPhotonJoinRoomFailedEvent += JoinRoomFailed;

    // Add match start timestamp to room settings
    var match = room.customProperties;
    // Photon server time is shared across clients, so every player reads the same match start.
    match["MatchStartTime"] = PhotonNetwork.time;
    room.SetCustomProperties(match);
  }

  /// <summary>
  /// Fires when successfully joined a room.
  /// </summary>
  private static void JoinedRoom(Room room) {
    PhotonConnectionManager.Instance.OnJoinedRoomEvent -= JoinedRoom;

    NetworkProgressIndicator.DismissIndicator(BBLGameManager.Instance);
  }

  /// <summary>
  /// Fires when our player fails to join a room.
  /// </summary>
  private static void JoinRoomFailed() {
    PhotonConnectionManager.Instance.OnPhotonJoinRoomFailedEvent -= JoinRoomFailed;
    NetworkProgressIndicator.DismissIndicator(BBLGameManager.Instance);

    // If there is not a popup currently active, bring one up.
    // Can happen because PUN is weird and fires both OnJoinRoomFailed and OnJoinRandomRoomFailed
    if(!_errorPopupActive) {
      // The flag stays set until the popup's callback clears it in HandleMatchMakingFailed, so
      // repeated failures show one popup.
      _errorPopupActive = true;
      UIConfirmMenu.CreateErrorPopup("Failed to Join Room", HandleMatchMakingFailed, "Try Again");
    }
  }

  /// <summary>
  /// Called when creating a room failed.
  /// </summary>
  private static void CreateRoomFailed() {
    PhotonConnectionManager.Instance.OnPhotonCreateRoomFailedEvent -= CreateRoomFailed;
    NetworkProgressIndicator.DismissIndicator(BBLGameManager.Instance);

    // If there is not a popup currently active, bring one up.
    // Can happen because PUN is weird and fires both OnJoinRoomFailed and OnJoinRandomRoomFailed
    if(!_errorPopupActive) {
      _errorPopupActive = true;
      UIConfirmMenu.CreateErrorPopup("Failed to Create Room", HandleMatchMakingFailed, 
        "Try Again");
    }
  }

  /// <summary>
  /// Called when [matchmaking failed].
  /// </summary>
  private static void HandleMatchMakingFailed() {
    // Cleared before raising the event so a retry started by a listener can show a new popup.
    _errorPopupActive = false;

    if(_matchMakingFailed != null)
      _matchMakingFailed();
  }

  /// <summary>
  /// Filters the photon rooms based on the current game filters.
  /// </summary>
  private static List<RoomInfo> FilterPhotonRooms { get { return FilterRooms(); } }

  private static string GetUniqueRoomName() {
    int number = UnityEngine.Random.Range(100, 1000);
    string gameName = DEFAULT_ROOM_NAME + number.ToString() + Guid.NewGuid().ToString();

    return gameName;
  }

  /// <summary>
  /// Clears the weekly challenge player properties.
  /// </summary>
  private static void ClearWeeklyChallengeProperties() {
    ExitGames.Client.Photon.Hashtable properties = PhotonNetwork.player.customProperties;
    properties["HitEntrance"] = null;
    properties["ChallengeScore"] = null;
    properties["Ready"] = null;
    properties["Kills"] = null;

    PhotonNetwork.player.SetCustomProperties(properties);
  }
  #endregion


  #region weekly challenge
  public static void CreateChallengeRoom(bool inviteOnly = false) {
    // Need to clear the player properties here once more, so if they back out after joining the level,
    // they aren't holding on to old values.
    ClearWeeklyChallengeProperties();

    WeeklyChallengeProfile challenge = ProfileManager.Instance.WeeklyChallenge;

    // Generic game settings
    GameSettingsManager.Instance.ResetGameSettings();
    // A point limit of 0 is set because challenge rooms run on duration alone.
    GameSettingsManager.Instance.PointLimit = 0;
    GameSettingsManager.Instance.MatchLength = challenge.ChallengeProfile.Duration;
    GameSettingsManager.Instance.RoomName =
      GetUniqueMatchName(CHALLENGE_ROOM_NAME);
    GameSettingsManager.Instance.LevelName = challenge.ChallengeProfile.LevelName;
    GameSettingsManager.Instance.NumberOfTeams = 1;
    GameSettingsManager.Instance.CurrentGameMode = Enums.GameModeType.WeeklyChallenge;
    GameSettingsManager.Instance.FriendlyFire = false;
    GameSettingsManager.Instance.GameStarted = false;
    GameSettingsManager.Instance.IsChallenge = true;

    // An empty invite list makes the room invite-only with nobody invited yet.
    if(inviteOnly) {
      List<string> invites = new List<string>();
      GameSettingsManager.Instance.Invites = invites.ToArray();
    }

    // Finally, set GameState to connecting ... the rest is in BBLGameManager
    BBLGameManager.Instance.SetGameState(ObmeLorEngine.Core.Enums.GameState.Connecting);
  }

  /// <summary>
  /// Joins the weekly challenge room or creates one if there is none available
  /// </summary>
  public static void JoinWeeklyChallenge() {
    // Need to clear the player properties here once more, so if they back out after joining the level,
    // they aren't holding on to old values.
    ClearWeeklyChallengeProperties();

    List<RoomInfo> challengeRooms = GetChallengeRooms();

    // With no open challenge room this client creates one and becomes its host.
    if(challengeRooms == null || challengeRooms.Count == 0) {
      CreateChallengeRoom();
    }
    else {
      BBLGameManager.Instance.SetGameState(ObmeLorEngine.Core.Enums.GameState.Connecting);
      PhotonConnectionManager.Instance.JoinRoom(challengeRooms[UnityEngine.Random.Range(0, challengeRooms.Count)].name, false);
    }
  }

  /// <summary>
  /// Gets all challenge rooms with at least one opening and not already started.
  /// </summary>
  /// <returns></returns>
  private static List<RoomInfo> GetChallengeRooms() {
    // GetRoomList returns the cached lobby list, so results are only as fresh as the last lobby
    // update.
    List<RoomInfo> allRooms = new List<RoomInfo>(PhotonNetwork.GetRoomList());

    if(allRooms != null) {
      // Rooms lacking IsChallenge are dropped as well as those where it is false; the property is
      // parsed from its string form, so any non-boolean text throws.
      allRooms.RemoveAll(n => !n.customProperties.ContainsKey("IsChallenge") ||
                              bool.Parse(n.customProperties["IsChallenge"].ToString()) == false);

      allRooms.RemoveAll(n => n.customProperties.ContainsKey("Started") &&
                              bool.Parse(n.customProperties["Started"].ToString()) == true);

      allRooms.RemoveAll(n => n.customProperties.ContainsKey("HasEnded") &&
                              bool.Parse(n.customProperties["HasEnded"].ToString()) == true);

      // Full rooms are skipped so the join request is not sent to a room that would reject it.
      allRooms.RemoveAll(n => n.maxPlayers == n.playerCount);
    }

    return allRooms;
  }
  #endregion


  #region matchmaking
  /// <summary>
  /// Finds a room matching the currently selected game filters.
  /// </summary>
  private static List<RoomInfo> FilterRooms() {
    List<string> levelFilter = GameSettingsManager.Instance.FilterLevel;
    List<Enums.GameModeType> gameModeFilter = GameSettingsManager.Instance.FilterGameMode;

    // Reset on every call so a filter message from an earlier search does not persist.
    _errorMessage = FAILED_NO_ROOMS;

    List<RoomInfo> allRooms = new List<RoomInfo>(PhotonNetwork.GetRoomList());

    if(allRooms.Count == 0) {
      _errorMessage = FAILED_NO_ROOMS;
      // Null, not an empty list, signals no result; callers must check for both.
      return null;
    }

    // Remove all the Weekly Challenge rooms
    allRooms.RemoveAll(n => n.customProperties.ContainsKey("IsChallenge") &&
                            bool.Parse(n.customProperties["IsChallenge"].ToString()) == true);

    // remove all ranked rooms
    allRooms.RemoveAll(n => n.customProperties.ContainsKey("Rank"));

    if(levelFilter != null || gameModeFilter != null) {
      if(levelFilter != null) {
        // The room's Level must be a key in LevelDictionary or this lookup throws; the filter
        // compares the dictionary's value, not the raw key.
        allRooms.RemoveAll(n => !levelFilter.Contains(Constants.SceneNames.LevelNames.
          LevelDictionary[(string)n.customProperties["Level"]]));
      }

      if(gameModeFilter != null) {
        allRooms.RemoveAll(n => !gameModeFilter.Contains((Enums.GameModeType)Enum.Parse(typeof(
          Enums.GameModeType), (string)n.customProperties["GameMode"])));
      }
    }

    // The filter message is only used when filters emptied the list; rooms dropped afterwards for
    // being full or private still end with FAILED_NO_ROOMS.
    if(allRooms.Count == 0) {
      _errorMessage = FAILED_FILTER;
      return null;
    }

    // The cast assumes PrivateMatch is stored as a string; a missing key reads as empty and keeps
    // the room.
    allRooms.RemoveAll(n => !string.IsNullOrEmpty((string)n.customProperties["PrivateMatch"]));
    allRooms.RemoveAll(n => n.maxPlayers == n.playerCount);

    allRooms.RemoveAll(n => n.customProperties.ContainsKey("NotEnoughTimeLeft") && bool.Parse(n.customProperties["NotEnoughTimeLeft"].ToString()) == true);

    allRooms.RemoveAll(n => n.customProperties.ContainsKey("HasEnded") && bool.Parse(n.customProperties["HasEnded"].ToString()) == true);

    return allRooms;
  }

  /// <summary>
  /// Finds a random online room to join.
  /// </summary>
  /// <param name="joinFailed">Callback raised when failed.</param>
  public static void JoinRandomRoom(Action joinFailed) {
    // Stored so that the shared failure path below can invoke it once and clear it.
    _joinRoomFailed = joinFailed;

    // Make sure we are connected to the internet
    if(PhotonNetwork.connected) {
      List<RoomInfo> allRooms = FilterPhotonRooms;

      if(allRooms != null && allRooms.Count > 0) {
        // Now, try to join a room instead of creating one
        PhotonConnectionManager.Instance.OnPhotonJoinRoomFailedEvent += JoinRoomFailed;

        //try joining a room with players in it first.
        var room = allRooms.OrderByDescending(i => i.playerCount).FirstOrDefault();

        //null means all rooms have no players... pick one at random.
        room = room ?? allRooms[UnityEngine.Random.Range(0, allRooms.Count)];
        // The join is asynchronous, so the callback is cleared here and a later join failure is
        // handled by JoinRoomFailed instead.
        PhotonConnectionManager.Instance.JoinRoom(room.name, true);

        // Never allow the room to fail twice.
        _joinRoomFailed = null;

        return;
      }
    } else
      _errorMessage = NOT_CONNECTED;

    // Reached when not connected or no room passed the filters.
    if(_joinRoomFailed != null) {
      _joinRoomFailed();

      // never allow the callback to get called twice
      _joinRoomFailed = null;
    }
  }

  #endregion


  #region ranked
  public static void JoinRankedMatch(Action joinFailed = null) {
    _joinRoomFailed = joinFailed;

    // Make sure we are connected to the internet
    if(PhotonNetwork.connected) {
      // The list is always non-null here, so when connected the coroutine always starts and the
      // failure callback is not used.
      List<RoomInfo> allRooms =
        new List<RoomInfo>(PhotonNetwork.GetRoomList());
      if(allRooms != null) {
        BBLGameManager.Instance.StartCoroutine(RankedMatchMaking());
        _joinRoomFailed = null;

        return;
      }
    } else {
      _errorMessage = NOT_CONNECTED;
      UIConfirmMenu.CreateInfoPopup(_errorMessage, null, "Ok");
    }

    if(_joinRoomFailed != null) {
      _joinRoomFailed();

      // never allow the callback to get called twice
      _joinRoomFailed = null;
    }
  }

  private static IEnumerator RankedMatchMaking() {
    // Ranked search starts at rank plus or minus 100 for 30 seconds, then widens by 50 each side
    // every 15 seconds. A 1200 player searches 1100 to 1300, then 1050 to 1350 after 30 seconds,
    // then 1000 to 1400 after 45.
    double timeToWidenSearch = PhotonNetwork.time + 30; // x seconds from now
    int rank = PlayerInfoManager.Instance.PlayerRank;
    int min = rank - 100;
    int max = rank + 100;
    _isMatchMaking = true;

    while(_isMatchMaking) {
      // The range is searched once a second until the widening deadline passes.
      while(PhotonNetwork.time < timeToWidenSearch) {
        // StopMatchMaking ends the search on the next pass, at most one second later.
        if(!_isMatchMaking)
          break;

        bool createRoom = false;

        RoomInfo room = SearchRooms(min, max, rank, out createRoom);
        if(room != null) {
          BBLGameManager.Instance.SetGameState(ObmeLorEngine.Core.Enums.GameState.Connecting);
          PhotonConnectionManager.Instance.JoinRoom(room.name, false);
          // Join room
          yield break;
        }

        // create room
        if(createRoom) {
          CreateRankedMatch();
          yield break;
        }

        // wait a sec ... 
        yield return new WaitForSeconds(1);
      }

      min -= 50;
      max += 50;
      timeToWidenSearch = PhotonNetwork.time + 15;// add 15 seconds
    }
  }

  public static void StopMatchMaking() {
    _isMatchMaking = false;
  }

  private static RoomInfo SearchRooms(int minRank, int maxRank, int myRank, out bool createRoom) {
    // Ranks are floored at 0; the maximum has no cap.
    minRank = minRank <= 0 ? 0 : minRank;
    createRoom = false;
    RoomInfo preferredMatch = null;

    var allRooms = new List<RoomInfo>(PhotonNetwork.GetRoomList());
    if(allRooms != null) {
      // Remove all non ranked rooms
      allRooms.RemoveAll(n => !n.customProperties.ContainsKey("Rank"));

      // Remove rooms that are full
      allRooms.RemoveAll(n => n.playerCount == n.maxPlayers);

      // Remove rooms that have ended
      allRooms.RemoveAll(n => n.customProperties.ContainsKey("HasEnded") &&
                              bool.Parse(n.customProperties["HasEnded"].ToString()) == true);

      // Remove rooms that have started
      allRooms.RemoveAll(n => n.customProperties.ContainsKey("Started") &&
                              bool.Parse(n.customProperties["Started"].ToString()) == true);

      // A room is only created when no open ranked room exists at all. If rooms exist but none
      // fits the range, null is returned without creating, so the caller keeps waiting and
      // widening.
      if(allRooms.Count != 0) {
        // Remove rooms outside our elo ranges.
        allRooms.RemoveAll(n => int.Parse(n.customProperties["Rank"].ToString()) < minRank ||
                                int.Parse(n.customProperties["Rank"].ToString()) > maxRank);

        if(allRooms.Count > 0) {
          // The first match is the default; a later room only replaces it when it is both closer
          // in rank and has strictly more players, so the result depends on list order.
          preferredMatch = allRooms[0];

          // Now check other rooms to see if they are closer in ELO and also have at least 1 more player.
          foreach(var room in allRooms) {
            // Check to see if new room is closer in ELO and has more players
            if((GetDeltaRank(int.Parse(room.customProperties["Rank"].ToString()), myRank) <
                GetDeltaRank(int.Parse(preferredMatch.customProperties["Rank"].ToString()),
                  myRank)) && (room.playerCount > preferredMatch.playerCount))
              preferredMatch = room;
          }
        }
      } else {
        createRoom = true;
      }
    } else {
      createRoom = true;
    }
    return preferredMatch;
  }

  private static void CreateRankedMatch() {
    // Select a random level.
    List<string> levelNames = new List<string>(Constants.SceneNames.LevelNames.LevelDictionary.Keys);

    // Generic game settings
    GameSettingsManager.Instance.ResetGameSettings();
    // Ranked matches use fixed limits, not the config values used by casual rooms.
    GameSettingsManager.Instance.PointLimit = GameMode.RANKED_POINT_LIMIT;
    GameSettingsManager.Instance.MatchLength = GameMode.RANKED_TIME_LIMIT; //match end in 5 minutes
    GameSettingsManager.Instance.RoomName = GetUniqueMatchName(Guid.NewGuid().ToString());
    GameSettingsManager.Instance.NumberOfTeams = GameMode.RANKED_TEAM_COUNT;
    GameSettingsManager.Instance.CurrentGameMode = GameMode.RANKED_GAME_MODE;
    GameSettingsManager.Instance.FriendlyFire = GameMode.RANKED_FRIENDLY_FIRE;
    GameSettingsManager.Instance.GameStarted = false;
    GameSettingsManager.Instance.LevelName = levelNames[UnityEngine.Random.Range(0, levelNames.Count)];
    // The creator's rank becomes the room's Rank, which searchers compare against their own range.
    GameSettingsManager.Instance.Rank = PlayerInfoManager.Instance.PlayerRank;

    // Set game state to connecting
    BBLGameManager.Instance.SetGameState(ObmeLorEngine.Core.Enums.GameState.Connecting);
  }

  public static bool BalanceTeams() {
    // Returns false for unranked rooms or any count other than eight; players are still removed
    // from teams first, so a false return after the rank check leaves everyone unassigned.
    if(PhotonNetwork.room.customProperties.ContainsKey("Rank")) {
      var allPlayers = new List<PhotonPlayer>(PhotonNetwork.playerList);

      foreach(var player in allPlayers) {
        BBLGameManager.Instance.RemovePlayerFromTeam(player);
        SetPlayerRank(player);
      }

      //sort ranked player high to low
      for(int i = 0; i < allPlayers.Count; i++) {
        // Selection-style sort: after pass i, position i holds the highest remaining rank, giving
        // descending order.
        for(int j = i; j < allPlayers.Count; j++) {
          if(_playerRanks[allPlayers[j]] > _playerRanks[allPlayers[i]]) {
            var holder = allPlayers[i];
            allPlayers[i] = allPlayers[j];
            allPlayers[j] = holder;
          }
        }
      }

      if(allPlayers.Count == GameMode.RANKED_PLAYER_COUNT) {
        for(int i = 0; i < allPlayers.Count; i++) {
          BBLGameManager.Instance.AssignTeam(allPlayers[i].ID, (int)_teamsColorOrder[i]);
        }
        return true;
      }
    }

    return false;
  }

  public static void SetTeamRanks() {
    foreach(var player in PhotonNetwork.playerList) {
      SetPlayerRank(player);
    }

    // Team totals are rebuilt from scratch on each call, so players who left stop counting.
    if(PhotonNetwork.room.customProperties.ContainsKey("Rank")) {
      _teamRanks = new Dictionary<Enums.TeamColors, int>();

      foreach(var player in PhotonNetwork.playerList) {
        if(player.customProperties.ContainsKey("Team")) {  //wont always be on a team
          var rank = _playerRanks[player];
          // Assumes Team is stored as an int inside the object; another numeric type would throw
          // on unboxing.
          var team = (Enums.TeamColors)(int)player.customProperties["Team"];
          int value;
          if(!_teamRanks.TryGetValue(team, out value)) {
            _teamRanks.Add(team, rank);
          } else {
            _teamRanks[team] += rank;
          }
        }
      }
    }
  }

  private static int GetDeltaRank(int roomRank, int myRank) {
    return Mathf.Abs(roomRank - myRank);
  }

  private static void SetPlayerRank(PhotonPlayer player) {
    if(PhotonNetwork.room.customProperties.ContainsKey("Rank")) {
      int rank;
      if(!_playerRanks.TryGetValue(player, out rank)) {
        if(player.customProperties.ContainsKey("Rank")) {
          _playerRanks.Add(player, int.Parse(player.customProperties["Rank"].ToString()));
        } else {
          // Players without a Rank property are counted as 1000.
          _playerRanks.Add(player, 1000);
        }
      } else {
        if(player.customProperties.ContainsKey("Rank")) {
          _playerRanks[player] = int.Parse(player.customProperties["Rank"].ToString());
        } else {
          _playerRanks[player] = 1000;
        }
      }
    }
  }

  public static int GetTeamRanks(Enums.TeamColors color) {
    int rank = 0;
    if(PhotonNetwork.room.customProperties.ContainsKey("Rank")) {
      // A team with no recorded players returns 0, because TryGetValue sets the out value to
      // default on a miss.
      _teamRanks.TryGetValue(color, out rank);
    }
    return rank;
  }

  public static int GetRankChange(Enums.TeamColors winningTeam, Enums.TeamColors myTeam) {
    Enums.TeamColors enemyTeam = myTeam == Enums.TeamColors.Red ? Enums.TeamColors.Blue : Enums.TeamColors.Red;
    // Both teams must be present in _teamRanks, which SetTeamRanks must have built first, or this
    // throws. Score is the chance my team wins; the winner gains by the upset factor 1 - score and
    // the loser loses by its own expectation.
    float score = ELOCalculation(_teamRanks[myTeam], _teamRanks[enemyTeam], 1600);
    score = winningTeam == myTeam ? 1 - score : score;

    // With equal team totals, score is 0.5, so a player on a three-win streak gains (20 + 2) * 0.5
    // = 11; the cast truncates toward zero.
    float pointChange = (BASE_POINT_MODIFIER + WinStreakBonus()) * score;
    pointChange = winningTeam == myTeam ? pointChange : -pointChange;

    return (int)pointChange;
  }

  private static int WinStreakBonus() {
    int winStreak = PlayerInfoManager.Instance.WinStreak;

    if(winStreak < 0) {  //negative win streak
      if(winStreak <= -FIVE_STREAK)
        return FIVE_LOSS_STREAK_BONUS;
      if(winStreak <= -THREE_STREAK)
        return THREE_LOSS_STREAK_BONUS;
    } else {  //positive win streak
      if(winStreak >= FIVE_STREAK)
        return FIVE_WIN_STREAK_BONUS;
      if(winStreak >= THREE_STREAK)
        return THREE_WIN_STREAK_BONUS;
    }

    return 0;
  }

  private static float ELOCalculation(float myScore, float theirScore, float divisor) {
    // Standard logistic expectation: a team 1600 points higher has 1 / (1 + 10^-1), about 0.91.
    return 1 / (1 + Mathf.Pow(BASE, (theirScore - myScore) / divisor));
  }
  #endregion

  /// <summary>
  /// Saves the id and team of the room /player that left early (for punishment).
  /// </summary>
  public static void SaveRoomInfo(RoomInfo room, int myTeam) {
    // Stored as "name|team"; a room name that itself contains '|' splits into more than two parts
    // and CanRejoinRoom then returns false.
    var roomInfo = room.name + SPLIT_CHAR + myTeam;
    PlayerPrefs.SetString("RankedRoomData", roomInfo);
  }

  /// <summary>
  /// Returns if player can rejoin a match if they quit early.
  /// </summary>
  public static bool CanRejoinRoom(out RoomInfo room, out int teamNumber) {
    var roomName = string.Empty;
    var rejoinData = PlayerPrefs.GetString("RankedRoomData", string.Empty);
    teamNumber = -1;
    room = null;

    if(rejoinData != string.Empty) {
      bool hasRejoinChance = false;
      var roomData = rejoinData.Split(SPLIT_CHAR);

      if(roomData.Length == 2) {
        roomName = roomData[0];
        // Throws if the saved team text is not an integer.
        teamNumber = int.Parse(roomData[1]);
        hasRejoinChance = true;
      } else {
        return false;
      }

      var allRooms = new List<RoomInfo>(PhotonNetwork.GetRoomList());
      // Only a started room with the same name qualifies; the direct bool cast throws if Started
      // is stored as anything but a bool.
      room = allRooms.Find(n => n.customProperties.ContainsKey("Started") == true &&
                                (bool)n.customProperties["Started"] == true &&
                                n.name == roomName);

      // Match has ended, apply quit to elo and game minute penalties.
      if(room == null && hasRejoinChance)
        QuitMatchPenalty();
    }

    return room != null;
  }

  public static void QuitMatchPenalty() {
    PlayerPrefs.DeleteKey("RankedRoomData");
  }

  #region rooms

  /// <summary>
  /// Returns gameName unchanged if free, else appends the lowest free "(n)" from 1. With rooms "X"
  /// and "X(1)" present, "X(2)" is returned.
  /// </summary>
  public static string GetUniqueMatchName(string gameName) {
    // get all occurences of X, X(\d+) in the current room's name
    // remember that special characters like ( need to be escaped with \
    string roomNameRegex =
      Regex.Escape(gameName) + @"\(\d+\)|" + Regex.Escape(gameName);
    Regex roomNameMatcher = new Regex(roomNameRegex);

    // resolve collisions in room names
    HashSet<int> usedRoomIdentifiers = new HashSet<int>();
    bool usesDefaultName = false;

    // iterate over all existing matches: create a used ID for each match (ie X(1) -> 1; X -> 0)
    foreach(RoomInfo room in PhotonNetwork.GetRoomList()) {
      Match match = roomNameMatcher.Match(room.name);
      // The match must cover the whole name, so names that only contain gameName are ignored.
      if(match.Success && match.Index == 0 && match.Length == room.name.Length) {
        // room name is taken by an existing room.
        usesDefaultName = true;

        if(room.name.Length <= gameName.Length) continue;

        // Skips the "(" after the base name and the closing ")" to isolate the digits.
        int identifierStart = gameName.Length + 1;
        int identifierLength = room.name.Length - gameName.Length - 2;
        if(identifierLength <= 0 || identifierStart + identifierLength >= room.name.Length)
          continue;

        int roomIdentifier = -1;
        // put the identifier of the match into the used Identifier list
        if(int.TryParse(room.name.Substring(identifierStart, identifierLength), out roomIdentifier))
          usedRoomIdentifiers.Add(roomIdentifier);
      }
    }

    if(usesDefaultName) {
      // use the first free identifier for the room name
      for(int nextRoomNameIdentifier = 1; ; nextRoomNameIdentifier++)  {
        if(!usedRoomIdentifiers.Contains(nextRoomNameIdentifier))  {
          gameName = gameName + "(" + nextRoomNameIdentifier + ")";
          break;
        }
      }
    }

    return gameName;
  }
  #endregion
}
