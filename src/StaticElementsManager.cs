/*
 * Manages static scenery elements built from prefabs. Populate reads each entry's prefabName and
 * finds the prefab in the config's loaded assets or through Resources.Load. It instantiates the
 * prefab or, when none is found, makes an empty object with a 1x2x1 cube inside as a placeholder;
 * StaticElement then reads the rest of the entry. AddAtPosition picks the default prefab or a
 * random one by the config's mode. Serialize writes each element's own serialized value into one
 * array.
 */
using UnityEngine;
using System.Collections.Generic;
using ObmeLor.Common.JsonParser;

public class StaticElementsManager : LevelPartObjectManager<StaticElement>
{
    private static Dictionary<string, int> _dependIndex;

    public StaticElementsManager () : base ()
    {

    }

    public override void Serialize (JsonWriter writer)
    {
        writer.WriteArrayStart();

        foreach (StaticElement se in _objects)
        {
            writer.Write(se.Serialize());
        }

        writer.WriteArrayEnd();
    }

    public override void Populate (JsonReader reader)
    {
        GameObject go = null;
        string missingPrefabs = string.Empty;
        // Steps onto the array start; each loop pass handles one entry object.
        reader.Read();
        while (reader.Read() && reader.Token != JsonToken.ArrayEnd)
        {
            bool showPrimitive = false;
            // Reads the entry's first property name, which has to be prefabName for an element to
            // be built.
            reader.Read();

            switch ((string)reader.Value)
            {
                case "prefabName":
                    reader.Read();

                    // The name is used both for the lookup and as the placeholder's GameObject
                    // name.
                    string prefabName = reader.Value.ToString();
                    if ( prefabName != null )
                    {
                        // Lookup order is already loaded assets first, then Resources; a Resources
                        // find is added to the list passed in.
                        Object prefabTemplate = FindPrefab(prefabName, _config.loadedAssets);
                        if ( prefabTemplate != null )
                        {
                            go = InstantiateElement(prefabTemplate);
                        } else {
                            go = new GameObject(prefabName);
                            showPrimitive = true;
                            missingPrefabs += (prefabName + ", ");
                        }
                    } else
                    {
                        throw new JsonException("Invalid 'prefabName' value in 'LevelPart.Populate'");
                    }

                    StaticElement staticElement = go.AddComponent(typeof(StaticElement)) as StaticElement;
                    _objects.Add(staticElement);
                    // The component reads the remaining properties of the entry from the same
                    // reader.
                    staticElement.Populate(reader);

                    go.transform.parent = _config.groups[typeof(StaticElement)].gameObject.transform;
                    break;

                default:
                    // An entry whose first key is something else creates no object and is only
                    // logged.
                    Logger.Debug("Error reading prefab");
                    break;
            }

            // The placeholder cube is added after Populate, so it is placed at the element's
            // position as loaded.
            if ( showPrimitive )
            {
                GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
                cube.transform.localScale = new Vector3 (1, 2, 1);
                cube.transform.parent = go.transform;
                cube.transform.position = go.transform.position;
            }
        }
    }

    public override void ShowGUI ()
    {

    }

    public void ListRandomPrefabs()
    {

    }

    public override void UpdateObjects()
    {
        List<StaticElement> tmpObjects = new List<StaticElement>();
        Group group = _config.groups[typeof(StaticElement)];

        foreach ( Transform tr in group.gameObject.transform )
        {
            tmpObjects.Add(tr.gameObject.GetComponent<StaticElement>());
        }
        _objects = tmpObjects;
    }

    public override GameObject AddAtPosition(Vector3 position)
    {
        GameObject go = null;

        // Any other mode leaves go null, and nothing is added.
        switch ( _config.staticMode )
        {
            case ElementMode.Default:
                go = InstantiateElement(_config.staticElementPrefab);
                break;
            case ElementMode.Rand:
                // Integer Random.Range excludes the upper bound, so every prefab in the list can
                // be chosen.
                int index = Random.Range(0, _config.randomStaticPrefabs.Count);
                go = InstantiateElement(_config.randomStaticPrefabs[index]);
                break;
        }

        if ( go != null )
        {
            // The new element is registered in the list and parented in the group, so both
            // Serialize and UpdateObjects see it.
            StaticElement staticElement = go.AddComponent(typeof(StaticElement)) as StaticElement;
            _objects.Add(staticElement);

            go.transform.parent = _config.groups[typeof(StaticElement)].gameObject.transform;
            go.transform.position = position;
        }

        return go;
    }

    public override void ShowLabel (GUIStyle style)
    {
    }

    public int Count()
    {
        return _objects.Count;
    }

    public void DefaultMode()
    {

    }

    public void RandomMode()
    {

    }

    /// <summary>
    /// Logs at debug level and returns null for a missing prefab; an Instantiate result that is not
    /// a GameObject also becomes null through as.
    /// </summary>
    private GameObject InstantiateElement(Object prefab)
    {
        if ( prefab == null )
        {
            Logger.Debug(_config.noPrefabError);
            return null;
        }

        return Object.Instantiate(prefab) as GameObject;
    }

    /// <summary>
    /// Returns the first asset whose name matches exactly; otherwise loads from a Resources folder
    /// and adds the result to the list.
    /// </summary>
    public Object FindPrefab(string name, List<Object> loadedAssets)
    {
        if ( loadedAssets != null )
        {
            foreach ( Object obj in loadedAssets )
            {
                if ( obj.name == name )
                {
                    return obj;
                }
            }
        } else
        {
            // A null list is replaced by a local one, so a Resources find is not kept anywhere the
            // caller can see.
            loadedAssets = new List<Object>();
        }

        Object prefabTemplate = Resources.Load(name);

        if ( prefabTemplate != null )
        {
            loadedAssets.Add(prefabTemplate);
        } else
        {
            // Nothing is added when Resources has no asset by that name.
            return null;
        }

        return prefabTemplate;
    }
}
