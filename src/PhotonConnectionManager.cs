/*
 * Keeps a single persistent Photon connection manager that turns connect, disconnect, room and
 * offline-mode requests into queued actions and runs them one at a time in a coroutine. The public
 * wrapper methods only enqueue work. ExecuteActionQueue takes each action in order and waits for
 * its routine to finish before starting the next. A Disconnect request empties the queue and stops
 * every running routine before it is queued. Photon callbacks set the join-failure flag that the
 * room routines wait on, push the local player's custom properties after connecting, and re-raise
 * each callback as a C# event for other systems.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

using ExitGames.Client.Photon;

public class PhotonConnectionManager : MonoBehaviour
{
    public const string APPID = "YOUR_PHOTON_APP_ID";
    const string PHOTON_CLOUD_SERVER = "app-us.exitgamescloud.com"; //us
    const int PHOTON_CLOUD_PORT = 5055;

    public event Action   OnConnectedToPhotonEvent;
    public event Action<Room> OnCreatedRoomEvent;
    public event Action<Room> OnJoinedRoomEvent;
    public event Action   OnLeftRoomEvent;
    public event Action<PhotonPlayer> OnPhotonPlayerConnectedEvent;
    public event Action<PhotonPlayer> OnPhotonPlayerDisconnectedEvent;
    public event Action<PhotonPlayer> OnPhotonPlayerSettingsChangedEvent;
    public event Action<DisconnectCause> OnConnectionFailEvent;
    public event Action<DisconnectCause> OnFailedToConnectToPhotonEvent;
    public event Action OnPhotonJoinRoomFailedEvent;
    public event Action OnPhotonRandomJoinFailedEvent;
    public event Action OnPhotonCreateRoomFailedEvent;
    public event Action<PhotonPlayer> OnMasterClientSwitchedEvent;
    public event Action   OnDisconnectedFromPhotonEvent;

    public string PhotonCustomAuthenticationToken;

    /// <summary>
    /// Pending actions in FIFO order; _currentAction is non-null while the queue runner is active,
    /// which tells EnqueueAction not to start a second runner.
    /// </summary>
    LinkedList<PhotonAction> _actionQueue = new LinkedList<PhotonAction>();
    PhotonAction _currentAction;

    /// <summary>
    /// Set only by the create-room and join-room failure callbacks, and cleared by the room
    /// routines right after they send a request, so that WaitUntilJoiningOrFailedToJoinRoutine can
    /// end on a failure as well as on reaching Joining.
    /// </summary>
    bool _joinRoomFailed = false;

    enum PhotonActionEnum
    {
        Connect,
        Disconnect,
        CreateRoom,
        JoinRoomWithName,
        LeaveRoom,
        SetOfflineMode
    }

    /// <summary>
    /// One queued request; Data is a Room for CreateRoom, a room name string for JoinRoomWithName,
    /// a boxed bool for SetOfflineMode and null otherwise.
    /// </summary>
    class PhotonAction
    {
        public PhotonActionEnum ActionType;
        public object Data;

        public PhotonAction(PhotonActionEnum actionType, object data)
        {
            ActionType = actionType;
            Data = data;
        }
    }

    static PhotonConnectionManager _instance;
    public static PhotonConnectionManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // Created lazily on first access and kept across scene loads; the "Manager" tag
                // must be defined in the project, because Unity throws when assigning an unknown
                // tag.
                var go = new GameObject("PhotonConnectionManager");

                //! Called only singleton is persistent i.e. if this we want singleton to be per room DO NOT call this
                DontDestroyOnLoad(go);

                _instance = go.AddComponent<PhotonConnectionManager>();
                _instance.tag = "Manager";
            }
            return _instance;
        }
    }

    public bool CanCreateGame
	{
		get
		{
			// True only while sitting in the lobby, which is the same state
			// WaitUntilInLobbyRoutine waits for before creating or joining.
			return (PhotonNetwork.connectionStateDetailed == PeerState.JoinedLobby);
		}
	}

    void Awake()
    {
        // The login path runs both on the user-properties event and right away if a user is
        // already logged in, so a manager first created after login still connects.
        UserManager.UserPropertiesFilled += HandleLogIn;
        BBLGameManager.Instance.OnWillPause += TryLeaveRoom;

        if (LoginManager.IsLoggedIn)
        {
            HandleLogIn();
        }
    }

    void TryLeaveRoom()
    {
        // Pausing drops the whole connection rather than just leaving the room, and it calls
        // Photon directly, so any queued actions are not cleared.
        if(PhotonNetwork.connected && PhotonNetwork.room != null)
        {
            PhotonNetwork.Disconnect();
        }
    }

    void HandleLogIn()
    {
        if(!PhotonNetwork.offlineMode)
        {
            // The queued Disconnect clears anything pending before the Connect is queued, so the
            // reconnect uses the new player name; in offline mode only the name changes.
            DisconnectFromPhoton();
        }

        SetPlayerName(UserManager.CurrentUser.GamerTag);

        if(!PhotonNetwork.offlineMode)
		{
			ConnectToPhoton();
		}
    }

    void HandleLogOut()
    {
        if(!PhotonNetwork.offlineMode)
        {
            DisconnectFromPhoton();
        }

        SetPlayerName(UserManager.AnonymousUser.GamerTag);

        if(!PhotonNetwork.offlineMode)
		{
			ConnectToPhoton();
		}
    }

    void EnqueueAction(PhotonAction action)
    {
        // A Disconnect pre-empts everything: StopAllCoroutines also ends any nested routine
        // started by this component, such as a wait for the lobby.
        if(action.ActionType == PhotonActionEnum.Disconnect)
        {
            _actionQueue.Clear();
            _currentAction = null;
            StopAllCoroutines();
        }

        _actionQueue.AddLast(action);

        // The runner executes up to its first yield inside StartCoroutine and sets _currentAction
        // there, so further calls in the same frame only append to the queue.
        if(_currentAction == null)
        {
            StartCoroutine(ExecuteActionQueue());
        }
    }

    IEnumerator ExecuteActionQueue()
    {
        while(_actionQueue.Count > 0)
        {
            _currentAction = _actionQueue.First.Value;
            // The action is removed before it runs, so anything enqueued while it is running lands
            // behind the remaining actions.
            _actionQueue.RemoveFirst();

            switch(_currentAction.ActionType)
            {
                case(PhotonActionEnum.Connect):
                {
                    // Yielding on the nested coroutine makes the runner wait until that routine
                    // has completely finished.
                    yield return StartCoroutine(ConnectRoutine());
                    break;
                }

                case(PhotonActionEnum.Disconnect):
                {
                    yield return StartCoroutine(DisconnectRoutine());
                    break;
                }

                case(PhotonActionEnum.CreateRoom):
                {
                    yield return StartCoroutine(CreateRoomRoutine(_currentAction.Data as Room));
                    break;
                }

                case(PhotonActionEnum.JoinRoomWithName):
                {
                    yield return StartCoroutine(JoinRoomRoutine(_currentAction.Data as string));
                    break;
                }

                case(PhotonActionEnum.LeaveRoom):
                {
                    yield return StartCoroutine(LeaveRoomRoutine());
                    break;
                }

                case(PhotonActionEnum.SetOfflineMode):
                {
                    // Unboxing the bool is valid because only SetOfflineMode enqueues this action
                    // type, and it always passes a bool.
                    yield return StartCoroutine(SetOfflineModeRoutine((bool)_currentAction.Data));
                    break;
                }
            }
        }

        _currentAction = null;
    }

    IEnumerator ConnectRoutine()
    {
        if(PhotonNetwork.offlineMode)
        {
            PhotonNetwork.offlineMode = false;
        }

        // Waits out transitional states so that the Disconnected check below sees a settled state.
        while(PhotonNetwork.connectionState == ConnectionState.InitializingApplication ||
            PhotonNetwork.connectionState == ConnectionState.Disconnecting ||
            PhotonNetwork.connectionState == ConnectionState.Connecting)
        {
            yield return null;
        }

        // Connects only from Disconnected and only with a token; otherwise, for example when
        // already connected, the routine ends without doing anything.
        if(PhotonNetwork.connectionState == ConnectionState.Disconnected &&
            !ObmeLorStringUtils.IsNullOrEmpty(PhotonCustomAuthenticationToken))
        {
            SetPlayerName(UserManager.CurrentUser.GamerTag);

            //! This is super important - we do not need to set authentication value for offline mode
            //! Do not think that we can pass same auth type for both - it will break offline mode connection
            PhotonNetwork.AuthValues = new AuthenticationValues();
            PhotonNetwork.AuthValues.AuthType = CustomAuthenticationType.Custom;
            //This auth parameter does not do anything but is required for deprecated WebRPC endpoints
            PhotonNetwork.AuthValues.AddAuthParameter("username", UserManager.CurrentUser.UserId);
            PhotonNetwork.AuthValues.AddAuthParameter("Token", PhotonCustomAuthenticationToken);
            //Even though is is deprecated, we should still set the UserId in AuthValues for proper verification
            PhotonNetwork.AuthValues.UserId = UserManager.CurrentUser.UserId;

            string masterServerAddress = PHOTON_CLOUD_SERVER;
            int masterServerPort = PHOTON_CLOUD_PORT;
            string appId = APPID;

            // The routine returns as soon as the request is sent, without waiting for the result;
            // routines that need the lobby wait for it themselves. The version string is the game
            // version with "Release" appended, so version 12 becomes "12Release".
            PhotonNetwork.ConnectToMaster(masterServerAddress, masterServerPort, appId, BBLGameManager.Instance.PhotonNetworkGameVersion.ToString() + "Release");
        }
    }

    IEnumerator DisconnectRoutine()
    {
        while(PhotonNetwork.connectionState == ConnectionState.InitializingApplication ||
            PhotonNetwork.connectionState == ConnectionState.Disconnecting ||
            PhotonNetwork.connectionState == ConnectionState.Connecting)
        {
            yield return null;
        }

        // Only issues the disconnect and does not wait for Disconnected; SetOfflineModeRoutine
        // does that wait itself.
        if(PhotonNetwork.connectionState == ConnectionState.Connected)
        {
            PhotonNetwork.Disconnect();
        }
    }

    IEnumerator CreateRoomRoutine(Room room)
    {
        yield return StartCoroutine(WaitUntilInLobbyRoutine());

        PhotonNetwork.CreateRoom(room.name, room.visible, room.open, room.maxPlayers, room.customProperties, room.propertiesListedInLobby);
        // Cleared after the request, so a failure left over from an earlier request cannot end
        // this wait; it completes on Joining, not Joined.
        _joinRoomFailed = false;

        yield return StartCoroutine(WaitUntilJoiningOrFailedToJoinRoutine());
    }

    IEnumerator JoinRoomRoutine(string roomName)
    {
        yield return StartCoroutine(WaitUntilInLobbyRoutine());

        PhotonNetwork.JoinRoom(roomName);
        _joinRoomFailed = false;

        yield return StartCoroutine(WaitUntilJoiningOrFailedToJoinRoutine());
    }

    IEnumerator LeaveRoomRoutine()
    {
        // Waiting out Joining lets a leave queued right behind a join act on the join's outcome;
        // if the join failed there is no room, and nothing is sent.
        while(PhotonNetwork.connectionStateDetailed == PeerState.Joining)
        {
            yield return null;
        }
        if(PhotonNetwork.connectionStateDetailed == PeerState.Joined)
        {
            PhotonNetwork.LeaveRoom();
        }
    }

    IEnumerator SetOfflineModeRoutine(bool offlineMode)
    {
        // Nothing happens when the mode already matches. Turning offline on disconnects first and
        // waits for a full Disconnected; turning it off only flips the flag, and ConnectRoutine
        // also clears it.
        if(PhotonNetwork.offlineMode != offlineMode)
        {
            if(offlineMode)
            {
                yield return StartCoroutine(DisconnectRoutine());

                while(PhotonNetwork.connectionState != ConnectionState.Disconnected)
                {
                    yield return null;
                }
            }
            PhotonNetwork.offlineMode = offlineMode;
        }
    }

    IEnumerator WaitUntilInLobbyRoutine()
    {
        // Polls once per frame, reconnecting when disconnected and leaving any joined room.
        // Without a token ConnectRoutine does nothing, and the loop keeps polling until a
        // Disconnect action stops it.
        while(PhotonNetwork.connectionStateDetailed != PeerState.JoinedLobby)
        {
            if(PhotonNetwork.connectionState == ConnectionState.Disconnected)
            {
                yield return StartCoroutine(ConnectRoutine());
            }
            if(PhotonNetwork.connectionStateDetailed == PeerState.Joined)
            {
                yield return StartCoroutine(LeaveRoomRoutine());
            }
            yield return null;
        }
    }

    IEnumerator WaitUntilJoiningOrFailedToJoinRoutine()
    {
        // Ends as soon as Photon reports Joining or a failure callback sets _joinRoomFailed; the
        // random-join failure callback does not set the flag.
        while(PhotonNetwork.connectionStateDetailed != PeerState.Joining && !_joinRoomFailed)
        {
            yield return null;
        }
    }

    /********
     *
     *  WRAPPER API
     * 
     *         ************/
    public void ConnectToPhoton()
    {
        EnqueueAction(new PhotonAction(PhotonActionEnum.Connect, null));
    }

    public void DisconnectFromPhoton()
    {
        EnqueueAction(new PhotonAction(PhotonActionEnum.Disconnect, null));
    }

    public void CreateRoom(Room room)
    {
		EnqueueAction(new PhotonAction(PhotonActionEnum.CreateRoom, room));
    }

    public void JoinRoom(string roomName, bool leaveIfInRoom = false)
    {
        // With leaveIfInRoom, a leave is queued ahead of the join. Otherwise the request is
        // dropped silently when the player is already joining or in a room.
        if(leaveIfInRoom)
        {
            EnqueueAction(new PhotonAction(PhotonActionEnum.LeaveRoom, null));
            EnqueueAction(new PhotonAction(PhotonActionEnum.JoinRoomWithName, roomName));
        }
        else if(PhotonNetwork.connectionStateDetailed != PeerState.Joining &&
         PhotonNetwork.connectionStateDetailed != PeerState.Joined)
        {
            EnqueueAction(new PhotonAction(PhotonActionEnum.JoinRoomWithName, roomName));
        }
    }

    public void LeaveRoom()
    {
        EnqueueAction(new PhotonAction(PhotonActionEnum.LeaveRoom, null));
    }
    
    public void SetOfflineMode(bool offlineMode)
    {
        EnqueueAction(new PhotonAction(PhotonActionEnum.SetOfflineMode, offlineMode));
    }

    public void KickPlayer(PhotonPlayer playerToKick)
    {
        // Goes straight to Photon and bypasses the action queue.
        PhotonNetwork.CloseConnection(playerToKick);
    }

    /******
     *
     *  LOCAL PLAYER
     *
     *
     * ******/
    public void SetPlayerName(string name)
    {
        if(name == UserManager.AnonymousUser.GamerTag)
        {
            // Anonymous names get a random four-digit suffix; Random.Range with ints excludes
            // 9999, so the value is 1 to 9998, and 42 becomes "0042".
            name += string.Format("{0:0000}", UnityEngine.Random.Range(1, 9999));
        }

        PhotonNetwork.playerName = name;
    }

    public void SetupPlayerProfile()
    {
        // Each setter changes keys in the local player's current custom-property table and then
        // sends the whole table back to Photon.
        var hashtable = PhotonNetwork.player.customProperties;

        var stats = PlayerInfoManager.Instance.LocalPlayerStats;

        stats.UserId = UserManager.CurrentUser.UserId;
        stats.GamerTag = UserManager.CurrentUser.GamerTag;
        // Refreshes the shared local stats object from the current user before it is serialized
        // into the "PlayerProfile" key.
        stats.PlayerLevel = ExperienceManager.PlayerCurrentLevel;

        hashtable["PlayerProfile"] = stats.GetHashtable();
        hashtable["Loadout"] = LoadoutManager.Instance.SerializeCurrentLoadout();

        PhotonNetwork.SetPlayerCustomProperties(hashtable);
    }

    public void SetPlayerLoadout()
    {
        var hashtable = PhotonNetwork.player.customProperties;

        hashtable["Loadout"] = LoadoutManager.Instance.SerializeCurrentLoadout();

        PhotonNetwork.SetPlayerCustomProperties(hashtable);
    }

    public void SetPlayerRank()
    {
        var hashtable = PhotonNetwork.player.customProperties;

        hashtable["Rank"] = PlayerInfoManager.Instance.PlayerRank;

        PhotonNetwork.SetPlayerCustomProperties(hashtable);
    }
    
    public void SetWeeklyChallengeScore()
    {
        var hashtable = PhotonNetwork.player.customProperties;

        hashtable["WeeklyChallengeScore"] = PlayerInfoManager.Instance.PlayerWeeklyChallengeScore;

        PhotonNetwork.SetPlayerCustomProperties(hashtable);
    }

    /****
     *
     *  PEER EVENTS
     *
     * ********/
    void OnConnectedToPhoton()
    {
        // Photon calls these callbacks by name; each one re-raises a C# event, and a null check
        // skips it when there are no subscribers.
        if(OnConnectedToPhotonEvent != null)
            OnConnectedToPhotonEvent();

		Debug.Log("PHOTON PLAYERS ONLINE: " + PhotonNetwork.countOfPlayers + "\n In Game: " + PhotonNetwork.countOfPlayersInRooms);

        // Publishes profile and loadout on every successful connection, so other players see
        // current properties after each reconnect.
        SetupPlayerProfile();
    }

    protected void OnConnectionFail(DisconnectCause cause)
    {
        Logger.Debug("connection failed cause: " + cause);
        if(OnConnectionFailEvent != null)
            OnConnectionFailEvent.Invoke(cause);
    }

    protected void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        Logger.Debug("failed to connect cause: " + cause);
        if(OnFailedToConnectToPhotonEvent != null)
            OnFailedToConnectToPhotonEvent.Invoke(cause);
    }

    void OnDisconnectedFromPhoton()
    {
        if(OnDisconnectedFromPhotonEvent != null)
            OnDisconnectedFromPhotonEvent.Invoke();
    }

    void OnJoinedLobby()
    {
    }

    void OnCreatedRoom()
	{
		if(OnCreatedRoomEvent != null)
            OnCreatedRoomEvent(PhotonNetwork.room);
	}

    protected void OnPhotonCreateRoomFailed()
	{
        // Reuses the join-failure flag, which lets CreateRoomRoutine's wait end on a failed
        // create.
        _joinRoomFailed = true;
        if(OnPhotonCreateRoomFailedEvent != null)
            OnPhotonCreateRoomFailedEvent();
    }

    void OnJoinedRoom()
	{
        if(OnJoinedRoomEvent != null)
            OnJoinedRoomEvent(PhotonNetwork.room);
    }
    
    protected void OnPhotonRandomJoinFailed()
    {
        if(OnPhotonRandomJoinFailedEvent != null)
            OnPhotonRandomJoinFailedEvent();
    }

    protected void OnPhotonJoinRoomFailed()
    {
        _joinRoomFailed = true;
        if(OnPhotonJoinRoomFailedEvent != null)
            OnPhotonJoinRoomFailedEvent();
    }

    void OnLeftRoom()
    {
        if(OnLeftRoomEvent != null)
            OnLeftRoomEvent();
    }

    void OnPhotonPlayerConnected(PhotonPlayer otherPlayer)
    {
        // Records the newcomer's stats before subscribers are notified, so handlers can rely on
        // the profile being present.
        PlayerInfoManager.Instance.AddPlayerStatsProfile(otherPlayer);

        if(OnPhotonPlayerConnectedEvent != null)
            OnPhotonPlayerConnectedEvent(otherPlayer);
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        if(OnPhotonPlayerDisconnectedEvent != null)
            OnPhotonPlayerDisconnectedEvent(otherPlayer);
    }
    
    void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
    {
        if(OnPhotonPlayerSettingsChangedEvent != null)
            OnPhotonPlayerSettingsChangedEvent(playerAndUpdatedProps[0] as PhotonPlayer);
    }

    void OnMasterClientSwitched(PhotonPlayer player)
	{
        if(OnMasterClientSwitchedEvent != null)
            OnMasterClientSwitchedEvent(player);
	}

}
