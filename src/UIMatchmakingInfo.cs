/*
 * Drives the matchmaking lobby panel. Awake subscribes to menu-state and Photon room events. On
 * joining a room, the panel shows the room name, arena image, match length and point limit,
 * rebuilds the player plates whenever teams update, and tries to start. Only the master client
 * starts a game: automatically once the room holds _playerCountToStart players and GAME_STARTED is
 * false, or through the start button, which only the master client sees in rooms with a non-empty
 * private-match property. Update shows a countdown to MATCH_START_TIME. On the master client, once
 * the room has aged past a configured time, it lowers the required count to a configured minimum
 * and tries again. Teams are evened out before each start.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class UIMatchmakingInfo : UIBaseComponentController {
    private const string MATCH_START_TEXT = "MATCH STARTS IN... ";
    /// <summary>
    /// Matches a hyphenated hex GUID; used with IgnoreCase to strip such ids from the displayed
    /// room name.
    /// </summary>
    private const string GUID_REGEX_PATTERN = "[A-F0-9]{8}(?:-[A-F0-9]{4}){3}-[A-F0-9]{12}";
    private const string SECONDS_TEXT = " secs";
    /// <summary>
    /// Players required until the room ages; restored on leaving a room.
    /// </summary>
    private const int DEFAULT_PLAYER_COUNT_TO_START = 8;

    private int _playerCountToStart;
    /// <summary>
    /// Set once per room on the master client, so CheckRoomAge lowers the threshold only once;
    /// cleared on leaving.
    /// </summary>
    private bool _roomIsAged;
    private float _timeToAgeRoom;
    /// <summary>
    /// Once the start button is pressed, TrySetStartButtonActive stops touching the button.
    /// </summary>
    private bool _matchStarting;

    [SerializeField]
    private Text _roomNameText;
    [SerializeField]
    private Text _matchTimeLimitText;
    [SerializeField]
    private Text _matchPointLimitText;
    [SerializeField]
    private Text _countdownTimerText;
    [SerializeField]
    private Button _startButton;
    [SerializeField]
    private Image _levelImage;
    [SerializeField]
    private UIMatchmakingPlate[] _playerTabsTeam1;
    [SerializeField]
    private UIMatchmakingPlate[] _playerTabsTeam2;

    private void Awake() {
        _playerCountToStart = DEFAULT_PLAYER_COUNT_TO_START;
        _matchStarting = false;
        _roomIsAged = false;
        // Parsed with the invariant culture so a decimal point reads the same on every locale; a
        // value that is not a number throws here.
        _timeToAgeRoom = float.Parse(ConfigDataManager.GetConfigData(Enums.ConfigDataKeys.timeToAgeRoom), CultureInfo.InvariantCulture);

        MainMenuSceneController.MainMenuStateChanged += HandleMainMenuStateChanged;
        PhotonConnectionManager.Instance.OnJoinedRoomEvent += HandleJoinedRoom;
        PhotonConnectionManager.Instance.OnJoinedRoomEvent += RebuildPlayerPlates;
        PhotonConnectionManager.Instance.OnLeftRoomEvent += HandleLeftRoom;
        PhotonConnectionManager.Instance.OnPhotonPlayerConnectedEvent += TryStartGame;
        PhotonConnectionManager.Instance.OnJoinedRoomEvent += TrySetStartButtonActive;
        PhotonConnectionManager.Instance.OnPhotonPlayerDisconnectedEvent += TrySetStartButtonActive;
        _startButton.onClick.AddListener(HandleStartPressed);
        // Called once at wake-up so the button state is correct before any room event arrives.
        TrySetStartButtonActive();
    }

    private void TrySetStartButtonActive(object notUsed = null) {
        if (!_matchStarting) {
            // The button is hidden first and re-shown only for the master client in a private
            // match; every other case leaves it hidden.
            _startButton.gameObject.SetActive(false);
            if (PhotonNetwork.room != null) {
                string privateMatch = (string)PhotonNetwork.room.customProperties[Constants.ObmeLorPhotonProperties.Room.PRIVATE_MATCH];

                // A null or empty private-match value leaves the button hidden.
                if (!string.IsNullOrEmpty(privateMatch)) {
                    _startButton.gameObject.SetActive(PhotonNetwork.isMasterClient);
                }
            }
        }
    }

    private void OnDestroy() {
        MainMenuSceneController.MainMenuStateChanged -= HandleMainMenuStateChanged;
        PhotonConnectionManager.Instance.OnJoinedRoomEvent -= HandleJoinedRoom;
        PhotonConnectionManager.Instance.OnJoinedRoomEvent -= RebuildPlayerPlates;
        PhotonConnectionManager.Instance.OnLeftRoomEvent -= HandleLeftRoom;
        // TeamsUpdated is subscribed only in HandleJoinedRoom. Removing it here covers destruction
        // while still in a room, and removing a handler that was never added does nothing.
        BBLGameManager.Instance.TeamsUpdated -= RebuildPlayerPlates;
        PhotonConnectionManager.Instance.OnPhotonPlayerConnectedEvent -= TryStartGame;
        PhotonConnectionManager.Instance.OnPhotonPlayerDisconnectedEvent -= TrySetStartButtonActive;
        PhotonConnectionManager.Instance.OnJoinedRoomEvent -= TrySetStartButtonActive;
    }

    private void TryStartGame(object notUsed = null) {
        // GAME_STARTED is unboxed straight to bool, so the property must be present whenever the
        // master client meets the player threshold.
        if (PhotonNetwork.isMasterClient && PhotonNetwork.room.playerCount >= _playerCountToStart && !(bool)PhotonNetwork.room.customProperties[Constants.ObmeLorPhotonProperties.Room.GAME_STARTED]) {
            BalanceTeamCount();
            BBLGameManager.Instance.StartGame();
        }
    }

    private void RebuildPlayerPlates() {
        RebuildPlayerPlates(null);
    }

    private void RebuildPlayerPlates(object notUsed = null) {
        // Every plate is cleared first so PopulateNextPlate fills each grid from its start, in
        // roster order.
        ResetAllPlates();
        foreach (Team team in BBLGameManager.Instance.Teams.Values) {
            // Teams are matched by colour name, so a team with any other name gets no plates.
            if (team.TeamColorName == Enums.TeamColors.Blue.ToString()) {
                foreach (PhotonPlayer teammate in team.Teammates) {
                    PopulateNextPlate(_playerTabsTeam1, teammate);
                }
            } else if (team.TeamColorName == Enums.TeamColors.Red.ToString()) {
                foreach (PhotonPlayer teammate in team.Teammates) {
                    PopulateNextPlate(_playerTabsTeam2, teammate);
                }
            }
        } 
    }

    private void ResetAllPlates() {
        foreach (UIMatchmakingPlate playerPlate in _playerTabsTeam1) {
            playerPlate.Reset();
        }

        foreach (UIMatchmakingPlate playerPlate in _playerTabsTeam2) {
            playerPlate.Reset();
        }
    }

    private void PopulateNextPlate(UIMatchmakingPlate[] teamGrid, PhotonPlayer player) {
        // The player takes the first empty plate; if every plate is filled, the player is not
        // shown.
        foreach (UIMatchmakingPlate playerPlate in teamGrid) {
            if (!playerPlate.Populated) {
                playerPlate.Populate(player);
                return;
            }
        }
    }

    private void HandleMainMenuStateChanged(Enums.MainMenuState updatedState) {
        switch (updatedState) {
            case Enums.MainMenuState.Matchmaking:
                ShowAndEnableInteractionAndRaycasts();
                break;
            case Enums.MainMenuState.Home:
            case Enums.MainMenuState.CustomizeChampion:
            case Enums.MainMenuState.IAP:
                HideAndDisableInteractionAndRaycasts();
                break;
            default:
                // Any state not listed throws, so new menu states must be added to this switch.
                throw new UnityException("Unrecognizable main menue state: " + updatedState.ToString() + " Has this switch been updated?");
        }
    }

    private void HandleJoinedRoom(Room roomJoined) {
        // Added on each join and removed in HandleLeftRoom, so each join/leave pair adds and
        // removes one handler.
        BBLGameManager.Instance.TeamsUpdated += RebuildPlayerPlates;
        DisplayRoomInfo();
        TryStartGame();
    }

    private void DisplayRoomInfo() {
        ExitGames.Client.Photon.Hashtable hashtable = PhotonNetwork.room.customProperties;
        if (hashtable.ContainsKey(Constants.ObmeLorPhotonProperties.Room.LEVEL)) {
            string levelName = (string)hashtable[Constants.ObmeLorPhotonProperties.Room.LEVEL];
            // For example, a room named "Fun Room " followed by a GUID is shown as "Fun Room ".
            _roomNameText.text = Regex.Replace(PhotonNetwork.room.name, GUID_REGEX_PATTERN, string.Empty, RegexOptions.IgnoreCase);
            _levelImage.sprite = ObmeLorResources.Instance.Load<Sprite>("GUI/Icons/Arenas/" + levelName);
            _levelImage.enabled = true;
        }

        if (hashtable.ContainsKey(Constants.ObmeLorPhotonProperties.Room.MATCH_LENGTH)) {
            // The stored length is divided by 60 for display: 300 shows 5, and 90 shows 1.5. This
            // parse uses the current culture.
            float matchLength = float.Parse(hashtable[Constants.ObmeLorPhotonProperties.Room.MATCH_LENGTH].ToString()) / 60f;
            _matchTimeLimitText.text = matchLength.ToString();
       }

        if (hashtable.ContainsKey(Constants.ObmeLorPhotonProperties.Room.MATCH_END_POINT)) {
            _matchPointLimitText.text = hashtable[Constants.ObmeLorPhotonProperties.Room.MATCH_END_POINT].ToString();
       }
    }

    private void HandleLeftRoom() {
        BBLGameManager.Instance.TeamsUpdated -= RebuildPlayerPlates;
        ResetAllPlates();
        _roomNameText.text = string.Empty;
        _matchTimeLimitText.text = string.Empty;
        _matchPointLimitText.text = string.Empty;
        _countdownTimerText.text = string.Empty;
        _levelImage.enabled = false;
        _playerCountToStart = DEFAULT_PLAYER_COUNT_TO_START;
        _roomIsAged = false;
    }

    private void HandleStartPressed() {
        BalanceTeamCount();
        // Set before StartGame so later join or disconnect events cannot show the button again.
        _matchStarting = true;
        _startButton.gameObject.TrySetActive(false);
        BBLGameManager.Instance.StartGame();
    }

    private void Update() {
        if (PhotonNetwork.room != null && PhotonNetwork.room.customProperties.ContainsKey(Constants.ObmeLorPhotonProperties.Room.MATCH_START_TIME)) {
            double matchStartTime = (double)PhotonNetwork.room.customProperties[Constants.ObmeLorPhotonProperties.Room.MATCH_START_TIME];
            UpdateCountDownTimer(matchStartTime);

            if (PhotonNetwork.isMasterClient && !_roomIsAged) {
                CheckRoomAge(matchStartTime);
            }
        }
    }

    private void UpdateCountDownTimer(double matchStartTime) { 
        // Once the start time has passed the label is blank; otherwise whole seconds are shown
        // truncated, so 12.8 seconds left reads "MATCH STARTS IN... 12 secs".
        if (matchStartTime < PhotonNetwork.time) {
            _countdownTimerText.text = string.Empty;
        }
        else {
            int countDownTime = (int)(matchStartTime - PhotonNetwork.time);
            _countdownTimerText.text = string.Concat(MATCH_START_TEXT, countDownTime.ToString(), SECONDS_TEXT);
        }
    }

    private void CheckRoomAge(double matchStartTime) { 
        // Age is measured from MATCH_START_TIME, not from room creation, using Photon's shared
        // clock.
        double timeSinceCreation = PhotonNetwork.time - matchStartTime;
        if (timeSinceCreation >= _timeToAgeRoom) {
            _roomIsAged = true;
            // The lowered threshold comes from config and is parsed with the current culture; the
            // retry may start the game at once.
            _playerCountToStart = int.Parse(ConfigDataManager.GetConfigData(Enums.ConfigDataKeys.minimumStartingPlayers));
            TryStartGame();
        }
    }

    private void BalanceTeamCount() {
        // Only the master client rebalances, so one client drives the team switches.
        if (PhotonNetwork.isMasterClient) {
            Team blueTeam = BBLGameManager.Instance.Teams[(int)Enums.TeamColors.Blue];
            Team redTeam = BBLGameManager.Instance.Teams[(int)Enums.TeamColors.Red];

            if(Math.Abs(blueTeam.PlayerCount - redTeam.PlayerCount) > 1) {
                // Gaps of 1 or less are left alone. Example: blue 2, red 7 gives a gap of 5, so
                // difference is 5/2 = 2. Red's first two teammates move to blue, leaving 4 against
                // 5. A move happens only if the larger team's roster has more members than
                // difference.
                int difference = Math.Abs(blueTeam.PlayerCount - redTeam.PlayerCount) / 2;
                bool blueIsSmaller = blueTeam.PlayerCount < redTeam.PlayerCount;

                if (blueIsSmaller) {
                    if (redTeam.Teammates.Count > difference) {
                        for(int i = 0; i < difference; i++) {
                            PhotonPlayer playerToSwitch = redTeam.Teammates[i];
                            BBLGameManager.Instance.SwitchTeam(playerToSwitch, (int)Enums.TeamColors.Blue);
                        }
                    }
                }
                else if(blueTeam.Teammates.Count > difference) {
                    for (int i = 0; i < difference; i++) {
                        PhotonPlayer playerToSwitch = blueTeam.Teammates[i];
                        BBLGameManager.Instance.SwitchTeam(playerToSwitch, (int)Enums.TeamColors.Red);
                    }
                }
            }
        }
    }
}
