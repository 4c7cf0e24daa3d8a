/*
 * Popup that lists Photon rooms four per page. Refresh copies the room list, drops full rooms and
 * those flagged NotEnoughTimeLeft or HasEnded, returns to the first page and fills the plates.
 * Next and back move one page at a time and keep the arrow buttons matched to the page bounds.
 * Selecting a plate enables join. Joining rechecks the room against a fresh list, asks for a
 * password when the PrivateMatch property is non-empty, then asks the connection manager to join
 * while a progress indicator shows. A joined-room event starts the game and destroys the popup; a
 * failure shows an error and re-enables join.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIServerBrowserPopup : UIBasePopup
{
    /// <summary>
    /// Plates per page; _serverPlates needs at least this many entries because PopulateServerList
    /// indexes plates 0 through MAX_ROWS - 1.
    /// </summary>
    private const int MAX_ROWS = 4;

    private static ResourcesPrefab _popupPrefab = new ResourcesPrefab("GUI/UI_ServerBrowserPopup");

    [SerializeField]
    private UnityEngine.UI.Button _joinButton;

    [SerializeField]
    private UnityEngine.UI.Button _nextButton;

    [SerializeField]
    private UnityEngine.UI.Button _backButton;

    [SerializeField]
    private UnityEngine.UI.Button _refreshButton;

    [SerializeField]
    private UIServerPlate[] _serverPlates;

    /// <summary>
    /// Filtered snapshot taken at refresh; later server changes are not seen until refresh runs
    /// again.
    /// </summary>
    private List<RoomInfo> _roomList;
    private int _pageIndex;
    private int _totalPages;
    private RoomInfo _selectedServer;

    public static void CreatePopup()
    {
        UIElementSpawner.CreateElementRenderedOnTop(_popupPrefab.Prefab, UICanvasType.Popup);
    }

    protected override void Awake()
    {
        base.Awake();

        PhotonConnectionManager.Instance.OnJoinedRoomEvent += JoinedRoom;
        PhotonConnectionManager.Instance.OnPhotonJoinRoomFailedEvent += JoinRoomFailed;

        AddButtonListeners();

        foreach (var plate in _serverPlates)
        {
            plate.ServerSelected += ServerSelected;
        }
    }

    void AddButtonListeners()
    {
        _joinButton.onClick.AddListener(JoinGame);
        _nextButton.onClick.AddListener(NextPage);
        _backButton.onClick.AddListener(PreviousPage);
        _refreshButton.onClick.AddListener(RefreshServerList);
    }

    private void Start()
    {
        // The first fill happens in Start, after Awake has wired the buttons and plate selection.
        RefreshServerList();
    }

    void RefreshServerList()
    {
        ResetSelectedServer();

        _roomList = FilteredRooms();
        // Ceiling division: 9 rooms gives ceil(2.25) = 3 pages, 8 gives 2, and 0 gives 0, which
        // leaves next disabled.
        _totalPages = Mathf.CeilToInt((float)_roomList.Count / MAX_ROWS);

        _pageIndex = 0;
        _backButton.interactable = false;
        _nextButton.interactable = _totalPages > 1;

        PopulateServerList();
    }

    private static List<RoomInfo> FilteredRooms()
    {
        List<RoomInfo> rooms = new List<RoomInfo>(PhotonNetwork.GetRoomList());
        rooms.RemoveAll(n => n.maxPlayers == n.playerCount);
        // bool.Parse reads the property's string form, so a stored true becomes "True" and parses.
        rooms.RemoveAll(n => n.customProperties.ContainsKey("NotEnoughTimeLeft") && bool.Parse(n.customProperties["NotEnoughTimeLeft"].ToString()));
        rooms.RemoveAll(n => n.customProperties.ContainsKey("HasEnded") && bool.Parse(n.customProperties["HasEnded"].ToString()));

        return rooms;
    }

    private void PopulateServerList()
    {
        // Reactivates every plate first, because the previous page may have hidden some.
        foreach (var plate in _serverPlates)
        {
            plate.gameObject.SetActive(true);
        }

        // Update servers
        int serverIndex = 0;
        // For example, page index 2 of a 9-room list shows only room 8 on plate 0 and hides plates
        // 1 to 3.
        int startIndex = _pageIndex * MAX_ROWS;
        for (int i = startIndex; i < startIndex + MAX_ROWS; i++)
        {
            if (i < _roomList.Count && _roomList[i] != null)
            {
                _serverPlates[serverIndex].Populate(_roomList[i]);
            }
            else
            {
                _serverPlates[serverIndex].gameObject.SetActive(false);
            }
            serverIndex++;
        }
    }

    private void ServerSelected(RoomInfo selectedRoom)
    {
        _selectedServer = selectedRoom;
        _joinButton.interactable = true;
    }

    private void JoinGame()
    {
        if (_selectedServer != null)
        {
            // Rechecks against a fresh room list because the snapshot may be stale; on failure
            // RefreshServerList is passed as the info popup's callback.
            if (!SelectedServerIsAvailable() || GameIsNotJoinable())
            {
                UIConfirmMenu.CreateInfoPopup("Failed to join the game.", RefreshServerList, "Ok");
                return;
            }

            string password = (string)_selectedServer.customProperties["PrivateMatch"];

            // A null or empty password means an open room, which is joined directly.
            if (!string.IsNullOrEmpty(password)) // Password popup
            {
                var textPopup = UITextInputPopup.Create("Enter Password", "Password", true);
                if (textPopup == null) return;

                // The popup was created with destroyOnAccept true, so it closes after passing on
                // the text; a wrong password only shows an error, and the user must press join
                // again.
                textPopup.ValueEntered += TryJoinGameWithPassword;

                return;
            }

            StartJoiningRoom();
        }
    }

    private bool SelectedServerIsAvailable()
    {
        // Make sure selected game is still available
        bool selectedServerInAvailableList = false;

        RoomInfo[] roomList = PhotonNetwork.GetRoomList();
        foreach (RoomInfo room in roomList)
        {
            // Matches by room name and swaps in the fresh RoomInfo, so GameIsNotJoinable sees
            // current counts and properties.
            if (room.name == _selectedServer.name)
            {
                _selectedServer = room;
                selectedServerInAvailableList = true;
            }
        }

        return selectedServerInAvailableList;
    }

    private bool GameIsNotJoinable()
    {
        // Applies the same three exclusions as FilteredRooms to the refreshed selection.
        bool selectedServerHasMaxPlayers = _selectedServer.maxPlayers == _selectedServer.playerCount;
        bool timeLeftWasNotEnough = _selectedServer.customProperties.ContainsKey("NotEnoughTimeLeft") && bool.Parse(_selectedServer.customProperties["NotEnoughTimeLeft"].ToString());
        bool gameHasEnded = _selectedServer.customProperties.ContainsKey("HasEnded") && bool.Parse(_selectedServer.customProperties["HasEnded"].ToString());

        return selectedServerHasMaxPlayers || timeLeftWasNotEnough || gameHasEnded;
    }

    private void TryJoinGameWithPassword(string password)
    {
        // Reads the password from the selection again at submit time; Equals is an exact,
        // case-sensitive comparison.
        string serverPassword = (string)_selectedServer.customProperties["PrivateMatch"];
        if (serverPassword.Equals(password))
        {
            StartJoiningRoom();
        }
        else
        {
            UIConfirmMenu.CreateErrorPopup("Error: Invalid Password.", null, "Ok");
        }
    }

    private void StartJoiningRoom()
    {
        PhotonConnectionManager.Instance.JoinRoom(_selectedServer.name);
        NetworkProgressIndicator.ShowIndicator(this, "Joining Room...", false, 15f);
        // Join stays disabled until JoinRoomFailed re-enables it, which blocks repeat requests
        // while one is pending.
        _joinButton.interactable = false;
    }

    void NextPage()
    {
        ResetSelectedServer();

        // Moving forward from any page means a previous page exists, so back is enabled even
        // before the bounds check.
        _backButton.interactable = true;
        if (_pageIndex < _totalPages - 1)
        {
            _pageIndex++;
            PopulateServerList();

            if (_pageIndex == _totalPages - 1)
            {
                // On last page
                _nextButton.interactable = false;
            }
        }
    }

    void PreviousPage()
    {
        ResetSelectedServer();

        // Moving backward from any page means a later page exists, so next is enabled even before
        // the bounds check.
        _nextButton.interactable = true;
        if (_pageIndex > 0)
        {
            _pageIndex--;
            PopulateServerList();

            if (_pageIndex == 0)
            {
                // On first page
                _backButton.interactable = false;
            }
        }
    }

    /// <summary>
    /// Selection is tied to the page: every refresh and page change clears it and disables join
    /// until a plate is picked again.
    /// </summary>
    private void ResetSelectedServer()
    {
        _selectedServer = null;
        _joinButton.interactable = false;
    }

    private void JoinedRoom(Room room)
    {
        BBLGameManager.Instance.SetGameState(ObmeLorEngine.Core.Enums.GameState.Start);
        // Destroying the popup runs OnDestroy, which dismisses the indicator and removes the
        // connection subscriptions.
        Destroy(gameObject);
    }

    private void JoinRoomFailed()
    {
        NetworkProgressIndicator.DismissIndicator(this);

        // Uses the last known counts; !(playerCount < maxPlayers) counts both equal and over-full
        // as full.
        bool roomIsFull = _selectedServer != null && !(_selectedServer.playerCount < _selectedServer.maxPlayers);
        string errorString = roomIsFull ? "Failed to join game because it is full." : "Failed to join the game.";

        UIConfirmMenu.CreateErrorPopup(errorString, null, "Ok");
        _joinButton.interactable = true;
    }

    void OnDestroy()
    {
        // Dismissing here covers the popup being closed while a join is still pending.
        NetworkProgressIndicator.DismissIndicator(this);

        PhotonConnectionManager.Instance.OnJoinedRoomEvent -= JoinedRoom;
        PhotonConnectionManager.Instance.OnPhotonJoinRoomFailedEvent -= JoinRoomFailed;
    }
}
