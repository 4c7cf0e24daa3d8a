using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;

/// <summary>
/// Photon through the game's own PhotonConnectionManager offline: the local room runs the game's Flag RPCs on the spot.
/// </summary>
public class PhotonTests
{
    private const float TIMEOUT_SECONDS = TestGame.TIMEOUT_SECONDS;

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
    }
}
