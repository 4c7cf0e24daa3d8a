/*
 * Holds the editor's shared settings. Initialize maps each placeable object type to a scene parent
 * object used to group it. Initialize is the only place that sets the static instance, so it must
 * run before Instance is read. The two type lists name the same types in the same order, with each
 * manager at the same position as its object type.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;

/// <summary>
/// Binds a group's display name to its scene parent object and to whether its label is shown.
/// </summary>
[Serializable]
public struct Group
{
    public string groupName;
    public GameObject gameObject;
    public bool showLabel;

    public Group(string name, GameObject obj, bool label)
    {
        groupName = name;
        gameObject = obj;
        showLabel = label;
    }
}

// Configs in order to keep the editor simpler
[Serializable]
public class LevelPartEditorConfig
{
    private static LevelPartEditorConfig _instance;
    public static LevelPartEditorConfig Instance
    {
        get { return _instance; }
    }

    public void Initialize()
    {
        _instance = this;

        // An existing dictionary is kept, so the showLabel values stored in it are still there
        // when Initialize runs again.
        if (groups == null)
        {
            groups = new Dictionary<Type, Group>();
        }

        foreach (Type type in ObjectTypes)
        {
            string name = type.ToString();
            // Splits the camel-case type name and adds an s, so EnemySpawn becomes "Enemy Spawns".
            // That name is also the one searched for in the scene.
            name = Regex.Replace(name, "([a-z])([A-Z])", "$1 $2") + "s";

            GameObject group = GameObject.Find(name);
            // An existing entry is always rebuilt. If the scene object is missing, a new one is
            // created and the label is turned off; if it is found, the stored showLabel is kept.
            if (groups.ContainsKey(type))
            {
                if (group == null)
                {
                    groups.Remove(type);
                    groups.Add(type, new Group(name, new GameObject(name), false));
                }
                else
                {
                    bool value = groups[type].showLabel;
                    groups.Remove(type);
                    groups.Add(type, new Group(name, group, value));
                }
            }
            else
            {
                if (group == null)
                {
                    groups.Add(type, new Group(name, new GameObject(name), false));
                }
                else
                {
                    groups.Add(type, new Group(name, group, false));
                }
            }
        }

        // Each call starts a new empty list, so assets loaded earlier are no longer listed.
        loadedAssets = new List<UnityEngine.Object>();
    }

    /// <summary>
    /// exportPath lies under a Resources folder, and loadPath names the same folder relative to
    /// Resources.
    /// </summary>
    public static string exportPath = "Assets/Resources/LevelPartData";
    public static string loadPath = "LevelPartData/";


    public static List<Type> ObjectTypes = new List<Type>()
    {
        typeof(EnemySpawn), typeof(StaticElement), typeof(DynamicElement), 
        typeof(FilledArea), typeof(FlagSpawn), typeof(TeamSpawn), 
        typeof(ConnectionPoint), typeof(Treasure), typeof(Teleporter),
        typeof(PathObject), typeof(TargetSpawn), typeof(EventSpawn),
        typeof(FlagDepositSpawn)
    };

    public static List<Type> ObjectManagerTypes = new List<Type>()
    {
        typeof(EnemySpawnManager), typeof(StaticElementsManager), typeof(DynamicElementManager),
        typeof(FilledAreaManager), typeof(FlagSpawnManager), typeof(TeamSpawnManager),
        typeof(ConnectionPointManager), typeof(TreasureManager), typeof(TeleporterManager), 
        typeof(PathObjectManager), typeof(TargetSpawnManager), typeof(EventSpawnManager),
        typeof(FlagDepositSpawnManager)
    };

    public System.Type currentObjectType;

    public bool showOnlyTerrain;

    public bool visualMode = true;

    public ElementMode staticMode;

    public GameObject staticElementPrefab;

    public List<GameObject> staticPrefabs;

    public int selectedPrefabIndex;

    public GameObject areaToFill;

    public float fillerDensity;

    public List<GameObject> randomStaticPrefabs;

    public string emptyAreaError = "Area to Fill not find, click on the Scene to create one";

    public string noPrefabError = "No prefab selected. Add a prefab by dragging it to the drop field";

    public string prefabNotFoundError = "Prefab not found. Make sure the prefab is in a Resources folders. Prefab name: ";

    public float minRandomScale = 0.5f;

    public float maxRandomScale = 1.5f;

    public List<UnityEngine.Object> loadedAssets;

    public Dictionary<Type, Group> groups;
}
