/*
 * Manages named paths, each a LevelPath whose points are PathObject transforms. The inherited
 * object list is reused per path. Populate resets it for each path and lets the base loader fill
 * it, and Serialize refills it from each path's points before the base writer runs. AddAtPosition
 * appends to it and copies it into the current path, which is the path loaded last. Saved data is
 * one flat array of name, type and points-array triples.
 */
using System;
using System.Collections.Generic;
using ObmeLor.Common.JsonParser;
using UnityEngine;

public class PathObjectManager : LevelPartObjectManager<PathObject>
{
    private const string PATH_NAME_PROPERTY = "path name";

    private List<LevelPath> _paths;
    /// <summary>
    /// The path AddAtPosition extends; Populate sets it to each loaded path in turn, so the last
    /// one wins.
    /// </summary>
    private LevelPath _currentPath;
    private int _pathIndex;

    public PathObjectManager () : base ()
    {
        _paths = new List<LevelPath>();
    }

    public List<LevelPath> Paths
    {
        get { return _paths; }
    }

    public override PathObject SetObjectProperties (PathObject obj)
    {
        GameObject sphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
        Mesh mesh = sphere.GetComponent<MeshFilter>().sharedMesh;
        Material tmpMaterial = new Material (sphere.GetComponent<Renderer>().sharedMaterial);

        tmpMaterial.color = Color.grey;
        tmpMaterial.shader = Shader.Find("Self-Illumin/Diffuse");

        obj.gameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
        obj.gameObject.AddComponent<MeshRenderer>();
        obj.gameObject.GetComponent<Renderer>().material = tmpMaterial;

        UnityEngine.Object.DestroyImmediate(sphere, true);
        return obj;
    }

    public override void Populate (JsonReader reader)
    {
        reader.Read();
        while (reader.Read() && reader.Token != JsonToken.ArrayEnd)
        {
            // The current token is the path's name string, used as the GameObject name.
            GameObject go = new GameObject((string)reader.Value);
            _currentPath = go.AddComponent<LevelPath>();

            reader.Read();

            // The type is applied only when the next token is an integer; otherwise the path keeps
            // its default type.
            if ( reader.Token == JsonToken.Int )
                _currentPath.TypeOfPath = (Enums.PathType) (int) reader.Value;

            _paths.Add(_currentPath);
            _currentPath.transform.parent = _config.groups[typeof(PathObject)].gameObject.transform;

            // A fresh list per path keeps each path's points separate, since base.Populate appends
            // to _objects.
            _objects = new List<PathObject>();
            base.Populate(reader);

            // Converts the loaded points to transforms for the path, then calls Update on it.
            _currentPath.Points = PathToTransform(_objects);
            _currentPath.Update();
        }
    }

    public override void Serialize (JsonWriter writer)
    {
        writer.WriteArrayStart();

        foreach ( LevelPath path in _paths )
        {
            // Rebuilds _objects from this path's transforms so that base.Serialize writes its
            // points. The name and type go just before as bare values, in the order Populate reads
            // them.
            _objects = TransformToPath(path.Points);

            writer.Write(path.name);
            writer.Write((int)path.TypeOfPath);

            base.Serialize(writer);
        }

        writer.WriteArrayEnd();
    }

    public override GameObject AddAtPosition(Vector3 position)
    {
        GameObject go = null;

        // Nothing is placed and null is returned until a path has been loaded.
        if ( _currentPath != null )
        {
            go = base.AddAtPosition(position);

            // The whole list is copied, so the path gets every point added since it was loaded.
            _currentPath.Points = PathToTransform(_objects);
            _currentPath.Update();
        }

        return go;
    }

    public override void ShowGUI ()
    {

    }

    private List<PathObject> TransformToPath(List<Transform> list)
    {
        // Null entries, such as points whose objects were destroyed, are removed from the passed
        // list itself before converting.
        list.RemoveAll(n => n == null);
        List<PathObject> returnList = new List<PathObject>();

        for ( int i = 0 ; i < list.Count ; i++ )
        {
            returnList.Add(list[i].GetComponent<PathObject>());
        }

        return returnList;
    }

    private List<Transform> PathToTransform(List<PathObject> list)
    {
        list.RemoveAll(n => n == null);
        List<Transform> returnList = new List<Transform>();

        for ( int i = 0 ; i < list.Count ; i++ )
        {
            returnList.Add(list[i].transform);
        }

        return returnList;
    }

    public override void ShowLabel (GUIStyle style)
    {
    }

    public override void UpdateObjects ()
    {
        List<LevelPath> tmpList = new List<LevelPath>();
        Group group = _config.groups[typeof(PathObject)];

        // Each direct child of the group is taken as a path, and its own children, in hierarchy
        // order, become its points.
        foreach ( Transform tis in group.gameObject.transform )
        {
            tmpList.Add( tis.GetComponent<LevelPath>() );

            List<Transform> tmpTransform = new List<Transform>();
            foreach ( Transform tp in tis ) { tmpTransform.Add(tp); }
            tis.GetComponent<LevelPath>().Points = tmpTransform;
        }

        _paths = tmpList;

        foreach ( LevelPath path in _paths )
        {
            path.Update();
        }
    }
}
