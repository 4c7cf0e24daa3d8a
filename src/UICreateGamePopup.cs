/*
 * Popup that collects a room name, an optional password, an arena and one of two match lengths,
 * then creates a Photon room with those settings. Awake subscribes to the create-failed event,
 * hooks up the map grid and buttons, and selects the 240 limit. Start fills the grid with one icon
 * per level key. CreateGame writes the settings into GameSettingsManager, subscribes to the
 * created-room event and asks the connection manager to create the room. CreatedRoom stamps the
 * start time and waits for the join, which closes the popup. A failure re-enables the button and
 * shows an error.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using ObmeLorEngine.Core;
using UnityEngine;
using UnityEngine.UI;

public class UICreateGamePopup : UIBasePopup {
	private const string CREATE_ROOM_FAILED_MESSAGE = "Create Game Failed:\nCould not create game. Try using a different Game Name";
	private const string CREATING_ROOM_MESSAGE = "Creating Room...";
	private const float TIME_LIMIT_1 = 240;
	private const float TIME_LIMIT_2 = 360;

	[SerializeField]
	private InputField _nameInput;
	[SerializeField]
	private InputField _passwordInput;
	[SerializeField]
	private Button _createButton;
	[SerializeField]
	private UIScrollableClickableGrid _mapButtonsGrid;
	[SerializeField]
	private Button _time1Button;
	[SerializeField]
	private Button _time2Button;
	[SerializeField]
	private Text _mapName;

	private List<string> _maps;
	private string _selectedMap;
	private float _selectedTime;
	/// <summary>
	/// Room property keys exposed to the lobby listing, so lobby clients can read these values
	/// without joining the room.
	/// </summary>
	private string[] _publiclyViewedRoomPropertiesCustom = { "RoomName", "TeamCount", "GameMode", "FF", "Level", "Started", "PrivateMatch", "Invites", "MatchLength", "NotEnoughTimeLeft", "HasEnded", "MatchEndPoint" };

	private static ResourcesPrefab _popupPrefab = new ResourcesPrefab("GUI/UI_CreateGamePopup", false);

	public static void CreatePopup() {
		UIElementSpawner.CreateElementRenderedOnTop(_popupPrefab.Prefab, UICanvasType.Popup);
	}

	#region Unity Methods

	protected override void Awake() {
		base.Awake();

		// This subscription is removed in OnDestroy.
		PhotonConnectionManager.Instance.OnPhotonCreateRoomFailedEvent += CreateRoomFailed;
		_mapButtonsGrid.CellSelected += HandleMapCellSelected;
		// Level keys in the dictionary's order. A grid cell index maps to the key at the same
		// position, so this list and the sprite list built in Start must stay aligned.
		_maps = new List<string>(Constants.SceneNames.LevelNames.LevelDictionary.Keys);
		SubscribeToButtonEvents();
		SetDefaultValues();
	}

	private void SubscribeToButtonEvents() {
		_createButton.onClick.AddListener(CreateGame);
		_time1Button.onClick.AddListener(SwitchTimeLimit);
		_time2Button.onClick.AddListener(SwitchTimeLimit);
	}

	/// <summary>
	/// The selected time and the button states stay paired: the button for the current limit is not
	/// interactable.
	/// </summary>
	private void SetDefaultValues() {
		_selectedTime = TIME_LIMIT_1;

		_time1Button.interactable = false;
		_time2Button.interactable = true;
	}

	private void Start() {
		SetupMapSelectGrid();
	}

	private void SetupMapSelectGrid() {
		List<Sprite> textures = new List<Sprite>();

		foreach (string level in _maps) {
			textures.Add(ObmeLorResources.Instance.Load<Sprite>("GUI/Icons/Arenas/" + level));
		}

		_mapButtonsGrid.SetupGrids(new List<Sprite>(textures));
		_mapButtonsGrid.SetGridToIndex(1);
	}

	#endregion

	#region Event Methods

	private void HandleMapCellSelected(int index) {
		_selectedMap = _maps[index];
		_mapName.text = Constants.SceneNames.LevelNames.LevelDictionary[_selectedMap];
	}

	/// <summary>
	/// Either button swaps the limit. Only the button for the other limit can be clicked, so each
	/// press selects the limit that button stands for.
	/// </summary>
	private void SwitchTimeLimit() {
		if (_selectedTime == TIME_LIMIT_1) {
			_selectedTime = TIME_LIMIT_2;
			_time1Button.interactable = true;
			_time2Button.interactable = false;
		}
		else {
			_selectedTime = TIME_LIMIT_1;
			_time1Button.interactable = false;
			_time2Button.interactable = true;
		}
	}

	#endregion

	#region Room Creation

	/// <summary>
	/// Runs only while connected. Otherwise it shows a Reconnect error that loads the login scene,
	/// and closes this popup.
	/// </summary>
	private void CreateGame() {
		if (PhotonNetwork.connectionState == ConnectionState.Connected) {
			// Disabled to block a second request until CreateRoomFailed re-enables it or the join
			// closes the popup.
			_createButton.interactable = false;

			GameSettingsManager.Instance.ResetGameSettings();
			// The point limit comes from remote config as text; int.Parse throws if that text is
			// not a whole number.
			GameSettingsManager.Instance.PointLimit = int.Parse(ConfigDataManager.GetConfigData(Enums.ConfigDataKeys.roomPointLimit));
			GameSettingsManager.Instance.MatchLength = _selectedTime;
			GameSettingsManager.Instance.RoomName = GetUniqueRoomName();
			GameSettingsManager.Instance.LevelName = _selectedMap;
			GameSettingsManager.Instance.NumberOfTeams = 2;
			GameSettingsManager.Instance.CurrentGameMode = Enums.GameModeType.DeathMatch;
			GameSettingsManager.Instance.Password = _passwordInput.text.Trim();
			GameSettingsManager.Instance.FriendlyFire = false;
			GameSettingsManager.Instance.GameStarted = false;

			// Subscribed for each attempt and removed in CreatedRoom or CreateRoomFailed.
			PhotonConnectionManager.Instance.OnCreatedRoomEvent += CreatedRoom;

			BBLGameManager.Instance.SetGameState(ObmeLorEngine.Core.Enums.GameState.Loading);

			RoomOptions roomOptions = new RoomOptions(); 
			roomOptions.customRoomProperties = GameSettingsManager.Instance.GetRoomProperties();
			roomOptions.customRoomPropertiesForLobby = _publiclyViewedRoomPropertiesCustom;
			roomOptions.isVisible = true;
			roomOptions.isOpen = true;
			roomOptions.maxPlayers = 8;

			Room room = new Room(GameSettingsManager.Instance.RoomName, roomOptions); // creating a new room

			PhotonConnectionManager.Instance.CreateRoom(room);
			NetworkProgressIndicator.ShowIndicator(this, CREATING_ROOM_MESSAGE, true);
		}
		else {
			UIConfirmMenu.CreateErrorPopup("You have been disconnected from the server.", SceneLoader.LoadLogin, "Reconnect");
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Appends a new GUID so that identical input still gives distinct names. For example, empty
	/// input with the gamer tag Ace gives "Ace's Game" followed by a 36-character GUID.
	/// </summary>
	private string GetUniqueRoomName() {
		string roomName = _nameInput.text;

		if (string.IsNullOrEmpty(roomName)) {
			roomName = UserManager.CurrentUser.GamerTag + "'s Game";
		}

		return roomName + Guid.NewGuid();
	}

	/// <summary>
	/// Swaps from waiting for creation to waiting for the join. It then adds MatchStartTime from
	/// the Photon server clock to the room's properties and writes them back.
	/// </summary>
	private void CreatedRoom(Room room) {
		PhotonConnectionManager.Instance.OnCreatedRoomEvent -= CreatedRoom;
		PhotonConnectionManager.Instance.OnJoinedRoomEvent += JoinedRoom;

		// setting the start time
		ExitGames.Client.Photon.Hashtable roomProperties = room.customProperties;
		roomProperties["MatchStartTime"] = PhotonNetwork.time;
		room.SetCustomProperties(roomProperties);
	}

	/// <summary>
	/// Dismisses the indicator, re-enables the button, drops both room handlers and sets the game
	/// state to Complete, then shows the failure message.
	/// </summary>
	private void CreateRoomFailed() {
		NetworkProgressIndicator.DismissIndicator(this);
		_createButton.interactable = true;

		PhotonConnectionManager.Instance.OnJoinedRoomEvent -= JoinedRoom;
		PhotonConnectionManager.Instance.OnCreatedRoomEvent -= CreatedRoom;

		BBLGameManager.Instance.SetGameState(ObmeLorEngine.Core.Enums.GameState.Complete);

		UIConfirmMenu.CreateErrorPopup(CREATE_ROOM_FAILED_MESSAGE);
	}

	/// <summary>
	/// The join ends the flow. Destroying the popup runs OnDestroy, which removes the failure
	/// handler.
	/// </summary>
	private void JoinedRoom(Room room) {
		NetworkProgressIndicator.DismissIndicator(this);
		PhotonConnectionManager.Instance.OnJoinedRoomEvent -= JoinedRoom;

		Destroy(gameObject);
	}
	#endregion

	/// <summary>
	/// Dismissing here covers every path that closes the popup while the indicator is still
	/// showing.
	/// </summary>
	private void OnDestroy() {
		NetworkProgressIndicator.DismissIndicator(this);
		PhotonConnectionManager.Instance.OnPhotonCreateRoomFailedEvent -= CreateRoomFailed;
	}
}
