/*
 * Drives an automated player through Photon matchmaking: after a random start delay it connects
 * under a random gamer tag, looks for a recent AI room that has a free slot, and either joins that
 * room or creates a deathmatch room of its own. ChangeState records the new state, picks that
 * state's handler and calls the handler once, straight away. Handlers can call ChangeState in
 * turn, so one entry can chain Connecting into FindingRoom and then None. Photon callbacks
 * (disconnect, joined room, room list update) re-enter the machine, and each handler works only
 * from the current Photon room list and connection state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using ObmeLor.Common;

using ObmeLorEngine.Core;

using Hashtable = ExitGames.Client.Photon.Hashtable;

public class AIAutomationScript : MonoBehaviour 
{
	#region Private/Protected Members

	/// <summary>
	/// Handler for the current state. It runs once, on entry to that state, and not every frame, so
	/// repeating a state's work needs another ChangeState call.
	/// </summary>
	private delegate void StateDelegate();

	#endregion

	#region Constants
	/// <summary>
	/// Fixed settings used only when this client creates its own room; when it joins an existing
	/// room, only the level name is copied from that room.
	/// </summary>
	private const int NUM_TEAMS = 2;
	private const Enums.GameModeType GAME_MODE_TYPE = Enums.GameModeType.DeathMatch;
	private const bool FRIENDLY_FIRE = true;
	private const float MATCH_LENGTH = 180;
	private const int POINTS_NEEDED_TO_WIN_MATCH = 0;
	/// <summary>
	/// Written to the "AIRoom" room property, which FindingRoom requires to be true before it will
	/// join a room.
	/// </summary>
	private const bool IS_AI_ROOM = true;
	#endregion

	#region Public Properties

	public AIAutomationState State { get; set; }

	#endregion
	
	#region Private Data Members

	private StateDelegate _stateMethod;
	private bool _roomListReceived;
	/// <summary>
	/// Keys exposed in lobby listings through customRoomPropertiesForLobby; FindingRoom reads
	/// "AIRoom" and "Level" from listed rooms, so those two keys must stay in this list.
	/// </summary>
	private string[] _publiclyViewedRoomProperties =
	{
		"TeamCount",
		"GameMode",
		"FF",
		"Level",
		"Started",
		"PrivateMatch",
		"Invites",
		"AIRoom",
		"MatchLength",
		"MatchEndPoint",
	};
	#endregion
	
	#region Private Functions
	
	/// <summary>
	/// Changes the state.
	/// </summary>
	/// <param name="nextState">Next state.</param>
	private void ChangeState(AIAutomationState nextState)
	{
		// State is set before the switch because a handler may call ChangeState again, nesting a
		// call that moves State further on.
		State = nextState;
		
		switch(State)
		{
		case AIAutomationState.None:
			_stateMethod = null;

			break;
			
		case AIAutomationState.Connecting:
			_stateMethod = Connecting;
			break;
			
		case AIAutomationState.FindingRoom:
			_stateMethod = FindingRoom;
			break;
			
		case AIAutomationState.JoiningRoom:
			_stateMethod = JoiningRoom;
			break;

		default:
			Logger.Warning("AIAScript.cs, ChangeState(AIAutomationState): Unknown state: " + State.ToString());
			break;
		}
		
		// None leaves no handler, so nothing runs until a later ChangeState call.
		if(_stateMethod != null)
		{
			_stateMethod();
		}
	}
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		// Leaves any current game and idles in None until Start's delay has passed.
		BBLGameManager.Instance.LeaveGame(false);
		ChangeState(AIAutomationState.None);
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	/// <returns>The start.</returns>
	private IEnumerator Start()
	{
		// Waits a random 8 to 16 seconds before the first connect attempt.
		yield return new WaitForSeconds(UnityEngine.Random.Range (8f, 16f));
		ChangeState(AIAutomationState.Connecting);
		BBLGameManager.Instance.GameState = ObmeLorEngine.Core.Enums.GameState.MatchmakingStart;
	}
	
	/// <summary>
	/// Connecting this instance.
	/// </summary>
	private void Connecting()
	{
		if(!PhotonNetwork.connected)
		{
			// Random.Range with int bounds excludes the upper bound, so tags run from AIUser0 to
			// AIUser299, and two clients can get the same tag.
			UserManager.CurrentUser.GamerTag = "AIUser" + UnityEngine.Random.Range (0, 300);
			PhotonConnectionManager.Instance.ConnectToPhoton();
			// Stays in Connecting; once Photon sends a room list, OnReceivedRoomListUpdate moves
			// the machine on to FindingRoom.
			return;
		}

		ChangeState(AIAutomationState.FindingRoom);
	}

	/// <summary>
	/// Finds the room.
	/// </summary>
	private void FindingRoom()
	{
		// Check if there is a match created within the last 90 (extended) seconds
		Hashtable customProperties = new Hashtable();
		RoomInfo[] roomList = PhotonNetwork.GetRoomList();
		string selectedRoomName = string.Empty;
		foreach(RoomInfo roomInfo in roomList)
		{
			Hashtable properties = roomInfo.customProperties;

			if(properties.ContainsKey("AIRoom"))
			{
				bool aiRoom = (bool)properties["AIRoom"];
				// A room with no MatchStartTime is treated as started now, so its age is 0 and it
				// counts as fresh.
				double matchStartTime = properties.ContainsKey("MatchStartTime") ?
					(float)properties["MatchStartTime"] : PhotonNetwork.time;

				// Takes the first listed room that qualifies. For example, a room stamped at time
				// 1000 is still joinable at 1085 (85 < 90), but not at 1095.
				if( aiRoom &&
					roomInfo.playerCount < roomInfo.maxPlayers &&
					PhotonNetwork.time - matchStartTime < 90)
				{
					customProperties = properties;
					selectedRoomName = roomInfo.name;
					break;
				}
			}
		}

		if(selectedRoomName != string.Empty)
		{	
			// Copies the host's level before joining. The state stays FindingRoom until
			// OnJoinedRoom switches it to JoiningRoom.
			GameSettingsManager.Instance.LevelName = (string)customProperties["Level"];
			PhotonConnectionManager.Instance.JoinRoom(selectedRoomName, false);
		}
		else
		{
			// Picks a level uniformly from the dictionary keys, which needs at least one entry for
			// levels[0..Count) to be valid.
			List<string> levels = new List<string>();
			levels.AddRange(Constants.SceneNames.LevelNames.LevelDictionary.Keys);
			// Resets first so that values from an earlier match do not carry over into the
			// overrides below.
			GameSettingsManager.Instance.ResetGameSettings();
			GameSettingsManager.Instance.MatchLength = MATCH_LENGTH;
			GameSettingsManager.Instance.CurrentGameMode = GAME_MODE_TYPE;
			GameSettingsManager.Instance.LevelName = levels[UnityEngine.Random.Range (0, levels.Count)];
			GameSettingsManager.Instance.PointLimit = POINTS_NEEDED_TO_WIN_MATCH;
			GameSettingsManager.Instance.GameStarted = false;
			GameSettingsManager.Instance.NumberOfTeams = NUM_TEAMS;
			GameSettingsManager.Instance.FriendlyFire = FRIENDLY_FIRE;
			// Reads the settings only after they have been set above, so the room properties
			// reflect these overrides.
			Hashtable properties = GameSettingsManager.Instance.GetRoomProperties();
			properties["AIRoom"] = IS_AI_ROOM;
			BBLGameManager.Instance.SetGameState(ObmeLorEngine.Core.Enums.GameState.MatchmakingStart);	
			// Created as MatchMakingManager creates a room, stamped with its creation time; the server
			// names it.
			properties["MatchStartTime"] = PhotonNetwork.time;
			RoomOptions roomOptions = new RoomOptions();
			roomOptions.customRoomProperties = properties;
			roomOptions.customRoomPropertiesForLobby = _publiclyViewedRoomProperties;
			// Other AI clients join only while playerCount is below this cap of 8.
			roomOptions.maxPlayers = 8;
			PhotonConnectionManager.Instance.CreateRoom(new Room(null, roomOptions));

			// Idles after requesting the room; OnJoinedRoom resumes the machine.
			ChangeState(AIAutomationState.None);
		}
	}

	/// <summary>
	/// Joins the room.
	/// </summary>
	private void JoiningRoom()
	{
	}

	/// <summary>
	/// User has exited match.
	/// </summary>
	private void MatchEnded()
	{
		// Restarting at Connecting skips straight to FindingRoom if the client is still connected.
		ChangeState(AIAutomationState.Connecting);
	}
	
	/// <summary>
	/// Raises the disconnected from photon event.
	/// </summary>
	private void OnDisconnectedFromPhoton()
	{
		ChangeState(AIAutomationState.Connecting);
	}

	/// <summary>
	/// Raises the joined room event.
	/// </summary>
	private void OnJoinedRoom()
	{
		Logger.Debug("Joined Room");

		// ParseBoolean returns a nullable bool, so a missing or unparsable value compares unequal
		// to true and the match is not started here.
		if(PhotonNetwork.room != null && PhotonNetwork.room.customProperties.ContainsKey("Started"))
		{
			if(Parsers.ParseBoolean(PhotonNetwork.room.customProperties["Started"]) == true)
			{
				BBLGameManager.Instance.MatchStarted();
			}
		}

		ChangeState(AIAutomationState.JoiningRoom);
	}

	/// <summary>
	/// Raises the received room list update event.
	/// </summary>
	private void OnReceivedRoomListUpdate()
	{
		Logger.Debug("Room list received");

		if(_roomListReceived == false)
		{
			_roomListReceived = true;
		}

		// Every room list update reruns FindingRoom, whatever the current state is.
		ChangeState(AIAutomationState.FindingRoom);
	}
	#endregion

	/// <summary>
	/// JoiningRoom has an empty handler; leaving it depends on ChangeState being called from a
	/// callback.
	/// </summary>
	public enum AIAutomationState
	{
		None,
		Connecting,
		FindingRoom,
		JoiningRoom,
	}
}
