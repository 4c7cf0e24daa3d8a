/*
 * Loads and saves filled areas as a JSON array, marks a placement volume, and scatters prefabs
 * inside it. AddAtPosition, through SetObjectProperties, turns the new object into a translucent
 * 5-unit cube and stores it as the config's area to fill. FillArea then casts rays down from that
 * cube's top at random points and places a default or randomly chosen prefab at each hit, with
 * random yaw and scale. It parents them under a new Filled Area object and destroys the cube.
 * Serialize reads the scene group's children rather than the object list.
 */
using UnityEngine;
using ObmeLor.Common.JsonParser;

public class FilledAreaManager : LevelPartObjectManager<FilledArea>
{
    public FilledAreaManager () : base ()
    {

    }

    public override void Populate (JsonReader reader)
    {
        // The first Read steps onto the array's opening token; the loop then handles one entry per
        // pass until ArrayEnd.
        reader.Read ();
        while (reader.Read() && reader.Token != JsonToken.ArrayEnd) {
            GameObject go = new GameObject("Filled Area");
            FilledArea filledArea = go.AddComponent<FilledArea>();

            filledArea.LoadedAssets = _config.loadedAssets;
            // Advances once more before FilledArea.Populate, which reads the rest of this entry
            // itself.
            reader.Read();
            filledArea.Populate(reader);

            // Parenting under the FilledArea group is what lets Serialize find loaded areas again,
            // since they are not added to the object list.
            go.transform.parent = _config.groups[typeof(FilledArea)].gameObject.transform;
        }
    }

    public override void Serialize (JsonWriter writer)
    {
        writer.WriteArrayStart();

        FilledArea filledArea;
        Group group = _config.groups[typeof(FilledArea)];
        foreach ( Transform tr in group.gameObject.transform )
        {
            filledArea = tr.GetComponent<FilledArea>();
            writer.Write( filledArea.Serialize() );
        }

        writer.WriteArrayEnd();
    }

    public override void ShowGUI ()
    {

    }

    public void ListRandomPrefabs()
    {

    }

    public void DefaultFillerMode()
    {

    }

    public void RandFillerMode()
    {

    }

    public void FillArea(bool random)
    {
        if ( _config.areaToFill == null )
        {
            Logger.Error(_config.emptyAreaError);
            return;
        }

        // The area's localScale is treated as its full extent. A scale of (10,2,6) at (0,1,0)
        // starts rays at y = 2, with x in [-5,5] and z in [-3,3].
        Vector3 foundSize = _config.areaToFill.transform.localScale;
        Vector3 foundPosition = _config.areaToFill.transform.position;

        Vector3 rayPosition = new Vector3 (0f, foundPosition.y + foundSize.y / 2, 0f);

        float fillerDensity = _config.fillerDensity;
        float minRandomScale = _config.minRandomScale;
        float maxRandomScale = _config.maxRandomScale;

        GameObject group = new GameObject("Filled Area");
        group.AddComponent(typeof(FilledArea));
        group.transform.parent = _config.groups[typeof(FilledArea)].gameObject.transform;

        // fillerDensity is a float, so a positive value gives ceil(fillerDensity) attempts (2.5
        // gives 3). A ray that hits nothing places no object and is not retried.
        for(int i = 0; i < fillerDensity; i++)
        {
            rayPosition.x = foundPosition.x + Random.Range(-foundSize.x / 2, foundSize.x / 2);
            rayPosition.z = foundPosition.z + Random.Range(-foundSize.z / 2, foundSize.z / 2);

            RaycastHit hit;
            if ( Physics.Raycast(rayPosition, Vector3.down, out hit) )
            {
                GameObject go;
                if ( random )
                {
                    // Integer Random.Range excludes the upper bound, so index covers 0 to Count-1.
                    int index = Random.Range(0, _config.randomStaticPrefabs.Count);
                    go = InstantiateElement( _config.randomStaticPrefabs[index] );
                } else
                {
                    go = InstantiateElement( _config.staticElementPrefab );
                }
                go.transform.position = hit.point;

                // Only the yaw is randomized; the instance keeps its own x and z rotation.
                float rotation = Random.Range(0f, 360f);
                Vector3 rotationEuler = go.transform.eulerAngles;
                rotationEuler.y = rotation;
                go.transform.eulerAngles = rotationEuler;

                float scale = Random.Range(minRandomScale, maxRandomScale);
                // Multiplies the prefab's own scale, so a prefab at (1,2,1) with factor 1.5
                // becomes (1.5,3,1.5).
                go.transform.localScale *= scale;

                go.transform.parent = group.transform;
            }
        }

        // Removes the placement cube once every attempt has been made.
        Object.DestroyImmediate(_config.areaToFill);
    }

    public override FilledArea SetObjectProperties (FilledArea obj)
    {
        // The temporary cube only lends its shared mesh and a material to copy; it is destroyed
        // once the area holds both.
        GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
        Mesh mesh = cube.GetComponent<MeshFilter>().sharedMesh;
        Material tmpMaterial = new Material (cube.GetComponent<Renderer>().sharedMaterial);

        tmpMaterial.shader = Shader.Find("Transparent/Diffuse");
        tmpMaterial.color = Color.white;
        Color meshColor = tmpMaterial.color;
        // An alpha of 0.4 under the transparent shader makes the volume see-through.
        meshColor.a = 0.4f;
        tmpMaterial.color = meshColor;

        obj.gameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
        obj.gameObject.AddComponent<MeshRenderer>();
        obj.gameObject.GetComponent<Renderer>().material = tmpMaterial;
        Object.DestroyImmediate(cube);

        obj.gameObject.transform.localScale = new Vector3 (5, 5, 5);

        // Registers this object as the volume FillArea will use; a later placement replaces it.
        _config.areaToFill = obj.gameObject;
        return obj;
    }

    /// <summary>
    /// Logs the config's error and returns null for a missing prefab.
    /// </summary>
    private GameObject InstantiateElement(GameObject prefab)
    {
        if ( prefab == null )
        {
            Logger.Error(_config.noPrefabError);
            return null;
        }

        return (GameObject) Object.Instantiate(prefab);
    }
}
