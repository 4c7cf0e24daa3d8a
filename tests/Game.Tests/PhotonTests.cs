using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;

/// <summary>
/// Photon through the game's own PhotonConnectionManager: online, the player logged in through PlayFab connects with
/// the Photon token PlayFab issued, creates a room and is joined to it; offline, the local room runs the game's Flag
/// RPCs on the spot.
/// </summary>
public class PhotonTests
{
    private const float TIMEOUT_SECONDS = TestGame.TIMEOUT_SECONDS;

    /// <summary>Logs in with the device id; the game's PlayFabLogin hands the Photon token to PhotonConnectionManager,
    /// which then connects by itself.</summary>
    private static void LogIn()
    {
        TestGame.Reset();

        LoginManager.Init();
        UserManager.Init();

        LoginManager.LoginSeamlessly();
        Assert.True(EngineHost.RunUntil(() => LoginManager.IsLoggedIn, TIMEOUT_SECONDS), "the login did not finish");
    }

    /// <summary>The room settings as the game's own room creation fills them; BBLGameManager leaves a room without them.</summary>
    private static Hashtable TrainingRoomProperties()
    {
        GameSettingsManager settings = GameSettingsManager.Instance;
        settings.ResetGameSettings();
        settings.CurrentGameMode = Enums.GameModeType.Training;
        settings.LevelName = "TutorialRange";
        settings.NumberOfTeams = 1;
        settings.FriendlyFire = false;
        settings.GameStarted = false;
        settings.MatchLength = 0f;
        settings.PointLimit = 0;
        Hashtable properties = settings.GetRoomProperties();
        properties["MatchStartTime"] = PhotonNetwork.time;
        return properties;
    }

    [Fact]
    public void LoggedInPlayerConnectsWithItsPlayFabTokenAndCreatesAndJoinsARoom()
    {
        LogIn();
        Assert.True(EngineHost.RunUntil(() => PhotonNetwork.insideLobby, TIMEOUT_SECONDS), "the lobby was not reached");
        Assert.Equal(CustomAuthenticationType.Custom, PhotonNetwork.AuthValues.AuthType);

        Room created = null;
        Room joined = null;
        System.Action<Room> onCreated = r => created = r;
        System.Action<Room> onJoined = r => joined = r;
        PhotonConnectionManager.Instance.OnCreatedRoomEvent += onCreated;
        PhotonConnectionManager.Instance.OnJoinedRoomEvent += onJoined;

        var options = new RoomOptions { maxPlayers = 8, customRoomProperties = TrainingRoomProperties(), customRoomPropertiesForLobby = new[] { "Level" } };
        PhotonConnectionManager.Instance.CreateRoom(new Room("Photon test room", options));
        bool inRoom = EngineHost.RunUntil(() => joined != null, TIMEOUT_SECONDS);
        PhotonConnectionManager.Instance.OnCreatedRoomEvent -= onCreated;
        PhotonConnectionManager.Instance.OnJoinedRoomEvent -= onJoined;

        Assert.True(inRoom, "the room was not joined");
        Assert.Same(created, joined);
        Assert.Equal("Photon test room", PhotonNetwork.room.name);
        Assert.Equal(PeerState.Joined, PhotonNetwork.connectionStateDetailed);
        Assert.True(PhotonNetwork.isMasterClient);
        Assert.Equal(new[] { PhotonNetwork.player }, PhotonNetwork.playerList);

        PhotonPlayer connected = null;
        System.Action<PhotonPlayer> onConnected = p => connected = p;
        PhotonConnectionManager.Instance.OnPhotonPlayerConnectedEvent += onConnected;
        PhotonPlayer rival = PhotonServer.AddRemotePlayer("Photon test room", "Rival");
        PhotonConnectionManager.Instance.OnPhotonPlayerConnectedEvent -= onConnected;
        Assert.Same(rival, connected);
        Assert.Equal(2, PhotonNetwork.room.playerCount);
    }

    [Fact]
    public void OfflineRoomRunsTheFlagRpcsOfAnInstantiatedFlag()
    {
        TestGame.Reset();

        PhotonConnectionManager.Instance.SetOfflineMode(true);
        Assert.True(EngineHost.RunUntil(() => PhotonNetwork.offlineMode, TIMEOUT_SECONDS), "offline mode was not set");
        Assert.True(PhotonNetwork.connected);

        // PhotonConnectionManager's room routines wait for the lobby, which offline mode has not; PUN's offline room
        // comes from CreateRoom itself.
        Hashtable properties = TrainingRoomProperties();
        Assert.True(PhotonNetwork.CreateRoom("Offline", false, false, 1, properties, new string[0]));
        Assert.Equal("Offline", PhotonNetwork.room.name);
        Assert.Equal(PeerState.Joined, PhotonNetwork.connectionStateDetailed);
        Assert.True(PhotonNetwork.isMasterClient);

        var prefab = new GameObject("Flag");
        prefab.AddComponent<PhotonView>();
        prefab.AddComponent<Flag>();
        EngineHost.AddResource("Flags/Flag", prefab);

        var spawn = new Vector3(1f, 0f, 2f);
        GameObject flagObject = PhotonNetwork.Instantiate("Flags/Flag", spawn, Quaternion.identity, 0, spawn, 1);
        var flag = flagObject.GetComponent<Flag>();
        Assert.Equal(spawn, flag.FlagSpawn);
        Assert.Equal(1, flag.TeamId);
        Assert.True(flagObject.GetPhotonView().isMine);
        EngineHost.Step();

        // A flag dropped where there is no ground sends its own ResetFlagPosition RPC, which puts it back at its spawn.
        flagObject.GetPhotonView().RPC("DropFlag", PhotonTargets.All, new Vector3(5f, 0f, 5f), "Rival");
        Assert.False(flag.IsDropped);
        Assert.Equal(spawn, flagObject.transform.position);

        // RPCs to the others are not run here.
        var carried = new Vector3(3f, 0f, 3f);
        flag.SetPosition(carried);
        flagObject.GetPhotonView().RPC("DropFlag", PhotonTargets.Others, new Vector3(5f, 0f, 5f), "Rival");
        Assert.Equal(carried, flagObject.transform.position);
    }
}
