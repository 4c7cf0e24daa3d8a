using System.Collections.Generic;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;

/// <summary>
/// Faults found reading src/Enums/DamageElement.cs .. src/MeleeWeaponProfile.cs, each through the game's own code:
/// level data with a filled area (LevelPart, FilledAreaManager, FilledArea) and quick play (MatchMakingManager).
/// </summary>
public class Scan1Tests
{
    private const float TIMEOUT_SECONDS = TestGame.TIMEOUT_SECONDS;

    #region level data

    /// <summary>The level the game starts from its level text (its inspector holds the TextAsset).</summary>
    private static Level LoadLevel(string json)
    {
        var go = new GameObject("Level");
        go.SetActive(false);
        Level level = go.AddComponent<Level>();
        TestGame.SetField(level, "_levelJson", new TextAsset(json));
        go.SetActive(true);
        return level;
    }

    private static GameObject AddRockPrefab()
    {
        var rock = new GameObject("Rock");
        rock.AddComponent<MeshRenderer>();
        EngineHost.AddResource("Rock", rock);
        return rock;
    }

    [Fact]
    public void AFilledAreaSavedWithTheLevelLoadsBackWithItsPropsAndTheGroupsAfterIt()
    {
        // Made in the editor: an area filled with two rocks (as FilledAreaManager.FillArea leaves it: a "Filled Area"
        // under the group, the rocks its children), and a team spawn, whose group is written after the filled areas.
        EngineHost.Reset();
        GameObject rock = AddRockPrefab();
        Level made = LoadLevel("{}");
        var area = new GameObject("Filled Area");
        area.AddComponent<FilledArea>();
        area.transform.parent = made.LevelPart.Config.groups[typeof(FilledArea)].gameObject.transform;
        foreach (Vector3 position in new[] { new Vector3(3f, 1f, 2f), new Vector3(-4f, 0f, 5f) })
        {
            var prop = (GameObject)Object.Instantiate(rock);
            prop.transform.position = position;
            prop.transform.parent = area.transform;
        }
        made.LevelPart.GetManager(typeof(TeamSpawn)).AddAtPosition(new Vector3(1f, 0f, 2f)).GetComponent<TeamSpawn>().Team = 1;
        string json = made.LevelPart.Serialize();

        EngineHost.Reset();
        AddRockPrefab();
        Level level = LoadLevel(json);

        Transform areas = level.LevelPart.Config.groups[typeof(FilledArea)].gameObject.transform;
        Transform loaded = Assert.Single(areas.GetComponentsInChildren<FilledArea>()).transform;
        Assert.Equal(2, loaded.childCount);
        Assert.Equal("Rock(Clone)", loaded.GetChild(0).name);
        Assert.Equal(new Vector3(3f, 1f, 2f), loaded.GetChild(0).position);
        Assert.Equal(new Vector3(-4f, 0f, 5f), loaded.GetChild(1).position);
        Transform spawn = Assert.Single(level.GetMapObjects(typeof(TeamSpawn)));
        Assert.Equal(1, spawn.GetComponent<TeamSpawn>().Team);
        Assert.Equal(json, level.LevelPart.Serialize());
    }

    #endregion

    #region quick play

    /// <summary>The GameManager prefab (BBLGameManager.Instance) with the PhotonView its RPCs go through and the time
    /// announcements its inspector holds.</summary>
    private static void AddGameManagerPrefab()
    {
        var prefab = new GameObject("GameManager");
        prefab.SetActive(false);
        prefab.AddComponent<PhotonView>();
        TestGame.SetField(prefab.AddComponent<BBLGameManager>(), "_timeAnnouncement", new List<float> { 60f, 30f, 10f });
        EngineHost.AddResource("GameManager", prefab);
        prefab.SetActive(true);
    }

    private static void QuickPlayUntilInARoom()
    {
        MatchMakingManager.AutoJoinGame();
        Assert.True(EngineHost.RunUntil(() => PhotonNetwork.room != null && BBLGameManager.Instance.Teams != null, TIMEOUT_SECONDS),
            "no room was joined");
        EngineHost.Step();   // the game mode's Start
    }

    [Fact]
    public void QuickPlayPassesOverAGameRoomPastHalfTime()
    {
        TestGame.LogInAsGuest(addAssets: AddGameManagerPrefab);
        Assert.True(EngineHost.RunUntil(() => PhotonNetwork.insideLobby, TIMEOUT_SECONDS), "the lobby was not reached");

        // Quick play makes a room; another player of the game joins it; the master's match clock then marks it as
        // having too little time left (GameMode.CountDownTime at half time).
        QuickPlayUntilInARoom();
        string oldRoom = PhotonNetwork.room.name;
        PhotonServer.AddRemotePlayer(oldRoom, "Rival", new Hashtable {
            { "Team", (int)Enums.TeamColors.Blue }, { "Loadout", PhotonNetwork.player.customProperties["Loadout"] }
        });
        PhotonNetwork.room.SetCustomProperties(new Hashtable { { "NotEnoughTimeLeft", true } });

        // Back to the menu (the room stays, the rival is in it), then quick play again.
        typeof(MainMenuSceneController).GetProperty("_currentState", BindingFlags.Static | BindingFlags.NonPublic)
            .SetValue(null, Enums.MainMenuState.Home);
        Assert.True(EngineHost.RunUntil(() => PhotonNetwork.room == null && PhotonNetwork.insideLobby, TIMEOUT_SECONDS),
            "the room was not left");
        Assert.Contains(PhotonNetwork.GetRoomList(), r => r.name == oldRoom);
        QuickPlayUntilInARoom();

        Assert.NotEqual(oldRoom, PhotonNetwork.room.name);
        Assert.StartsWith("Game", PhotonNetwork.room.name);
        Assert.Equal(1, PhotonNetwork.room.playerCount);
    }

    #endregion
}
