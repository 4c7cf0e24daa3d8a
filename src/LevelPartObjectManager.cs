/*
 * Generic base that keeps a list of level-part components of one type and parents their
 * GameObjects under that type's group in the shared editor config. Populate and AddAtPosition both
 * create a GameObject, add the component and pass it through the SetObjectProperties hook that
 * subclasses use for visuals, then register and parent it. UpdateObjects rebuilds the list from
 * the group's children.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ObmeLor.Common.JsonParser;

public class LevelPartObjectManager<ObjectType> : BasicManager where ObjectType : LevelPartObject<ObjectType>
{
    protected int _index;
    protected LevelPartEditorConfig _config;
    protected List<ObjectType> _objects;
    /// <summary>
    /// Used as the name of created GameObjects and, in some subclasses, as their tag.
    /// </summary>
    protected string _typeName = typeof(ObjectType).ToString();

    public LevelPartObjectManager ()
    {
        _config = LevelPartEditorConfig.Instance;
        _objects = new List<ObjectType>();
    }

    public override IList Objects {
        get { return _objects; }
        // The setter needs a List of exactly this element type; any other IList throws
        // InvalidCastException.
        set { _objects = (List<ObjectType>) value; }
    }

    public override void Serialize (JsonWriter writer)
    {

        writer.WriteArrayStart();
        foreach (ObjectType obj in _objects)
        {
            // Wraps each object's fields in its own JSON object, so the output is an array of
            // objects.
            writer.WriteObjectStart();
            obj.Serialize(writer);
            writer.WriteObjectEnd();
        }
        writer.WriteArrayEnd();
    }

    public override void Populate (JsonReader reader)
    {
        // Steps onto the array start; each later token that is not ArrayEnd opens one object for
        // ObjectType.Populate.
        reader.Read();
        while (reader.Read() && reader.Token != JsonToken.ArrayEnd)
        {
            GameObject go = new GameObject(_typeName);
            ObjectType obj = go.AddComponent(typeof(ObjectType)) as ObjectType;

            obj.Populate(reader);

            // Visuals are added after the data is read, so the hook can use loaded values such as
            // a team.
            obj = SetObjectProperties(obj);

            _objects.Add(obj);
            obj.gameObject.transform.parent = _config.groups[typeof(ObjectType)].gameObject.transform;
        }
    }

    public virtual ObjectType SetObjectProperties (ObjectType obj)
    {
        return obj;
    }

    public override void ShowGUI ()
    {

    }

    public override void UpdateObjects ()
    {
        List<ObjectType> tmpObjects = new List<ObjectType>();
        Group group = _config.groups[typeof(ObjectType)];

        foreach ( Transform tr in group.gameObject.transform )
        {
            // Children are taken in hierarchy order, and a child lacking the component adds a null
            // entry.
            tmpObjects.Add(tr.gameObject.GetComponent<ObjectType>());
        }
        _objects = tmpObjects;
    }

    public override GameObject AddAtPosition (Vector3 position)
    {
        GameObject go = new GameObject(_typeName);
        ObjectType obj = go.AddComponent(typeof(ObjectType)) as ObjectType;

        obj = SetObjectProperties(obj);

        obj.gameObject.transform.parent = _config.groups[typeof(ObjectType)].gameObject.transform;
        _objects.Add(obj);
        // Position is set after parenting and is taken as a world position.
        go.transform.position = position;

        return go;
    }

    public override void ShowLabel (GUIStyle style)
    {
       
    }

    public void Focus (GameObject focused)
    {
    }

    public override void CleanUp ()
    {
        foreach ( ObjectType obj in _objects )
        {
            Object.Destroy(obj);
        }
    }
}
