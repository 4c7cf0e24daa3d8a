using UnityEngine;
using Xunit;

/// <summary>
/// Level data saved and loaded through the game's own code: a filled area with its props (LevelPart, FilledAreaManager,
/// FilledArea), a key the game does not know, and teleporters linked to each other (TeleporterManager).
/// </summary>
public class LevelDataTests
{
    [Fact]
    public void AFilledAreaSavedWithTheLevelLoadsBackWithItsPropsAndTheGroupsAfterIt()
    {
        // Made in the editor: an area filled with two rocks (as FilledAreaManager.FillArea leaves it: a "Filled Area"
        // under the group, the rocks its children), and a team spawn, whose group is written after the filled areas.
        EngineHost.Reset();
        GameObject rock = TestGame.AddRockPrefab();
        Level made = TestGame.LoadLevel("{}");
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
        TestGame.AddRockPrefab();
        Level level = TestGame.LoadLevel(json);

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

    [Fact]
    public void LevelDataWithAKeyTheGameDoesNotKnowStillLoadsItsObjects()
    {
        EngineHost.Reset();
        Level made = TestGame.LoadLevel("{}");
        made.LevelPart.GetManager(typeof(TeamSpawn)).AddAtPosition(new Vector3(1f, 0f, 2f)).GetComponent<TeamSpawn>().Team = 1;
        string json = made.LevelPart.Serialize();

        EngineHost.Reset();
        Level level = TestGame.LoadLevel("{\"editorNote\":{\"tags\":[1,2]},\"version\":3," + json.Substring(1));

        Transform spawn = Assert.Single(level.GetMapObjects(typeof(TeamSpawn)));
        Assert.Equal(1, spawn.GetComponent<TeamSpawn>().Team);
    }

    [Fact]
    public void TeleportersLoadedFromASavedLevelStayPutAndLinkToEachOther()
    {
        EngineHost.Reset();
        new LevelPartEditorConfig().Initialize();
        var manager = new TeleporterManager();
        string json = "[{\"name\":\"A\",\"position.x\":0,\"position.y\":0,\"position.z\":0,\"isOneWay\":false,\"destiny.name\":\"B\",\"destiny.x\":10,\"destiny.y\":0,\"destiny.z\":5},"
            + "{\"name\":\"B\",\"position.x\":10,\"position.y\":0,\"position.z\":5,\"isOneWay\":false,\"destiny.name\":\"A\",\"destiny.x\":0,\"destiny.y\":0,\"destiny.z\":0}]";
        manager.Populate(new ObmeLor.Common.JsonParser.JsonReader(json));

        var teleporters = (System.Collections.Generic.List<Teleporter>)manager.Objects;
        Assert.Equal(Vector3.zero, teleporters[0].transform.position);
        Assert.Equal(new Vector3(10f, 0f, 5f), teleporters[1].transform.position);
        Assert.Same(teleporters[1].transform, teleporters[0].Destination);
        Assert.Same(teleporters[0].transform, teleporters[1].Destination);
    }
}
