/*
 * Base for placeable level parts. It hides the renderer when the object starts, writes the name
 * and world position as JSON properties and reads them back. Populate walks one JSON object and
 * hands each property name to the two-argument Populate. Subclasses override that method and call
 * the base first to add their own fields.
 */
using ObmeLor.Common.JsonParser;
using ObmeLor.Common;
using UnityEngine;


public class LevelPartObject<ObjectType> : BasicObject where ObjectType : LevelPartObject<ObjectType>
{
    #region Fields
    /// <summary>
    /// The type parameter is the subclass itself, so _typeName names the concrete type in log
    /// messages.
    /// </summary>
    protected string _typeName = typeof(ObjectType).ToString();
    #endregion

    #region Properties
    #endregion

    #region MonoBehaviour
    #endregion

    #region Methods
    public virtual void Start()
    {
        // GetComponent<Renderer>() must find a renderer here, or this line throws.
        gameObject.GetComponent<Renderer>().enabled = false;
    }

    public virtual void Serialize(JsonWriter writer)
    {
        writer.WritePropertyName(NAME_PROPERTY);
        writer.Write(transform.name);

        writer.WritePropertyName(POSITION_X_PROPERTY);
        writer.Write(transform.position.x);

        writer.WritePropertyName(POSITION_Y_PROPERTY);
        writer.Write(transform.position.y);

        writer.WritePropertyName(POSITION_Z_PROPERTY);
        writer.Write(transform.position.z);
    }

    /// <summary>
    /// Returns an empty string here; StaticElement overrides it with a full JSON object.
    /// </summary>
    public virtual string Serialize()
    {
        string data = string.Empty;
        return data;
    }

    public virtual bool Populate(JsonReader reader)
    {
        if (reader.Token != JsonToken.ObjectBegin)
        {
            return false;
        }

        // Each loop step reads a property name token. Known handlers read their own value, so the
        // next Read moves on to another name or to ObjectEnd.
        while (reader.Read() && reader.Token != JsonToken.ObjectEnd)
        {
            Populate(reader, (string)reader.Value);
        }
        return true;
    }

    public virtual void Populate(JsonReader reader, string property)
    {
        // The position is copied first and written back at the end, so each axis key changes one
        // component. Any other key reassigns the unchanged position.
        Vector3 pos = transform.position;
        switch (property)
        {
            case NAME_PROPERTY:
                reader.Read();
                string name = (string)reader.Value;
                CheckNullJson(NAME_PROPERTY, name);
                gameObject.name = name;
                break;

            case POSITION_X_PROPERTY:
                reader.Read();
                float? x = Parsers.ParseFloat(reader.Value);
                CheckNullJson(POSITION_X_PROPERTY, x);
                pos.x = (float)x;
                break;

            case POSITION_Y_PROPERTY:
                reader.Read();
                float? y = Parsers.ParseFloat(reader.Value);
                CheckNullJson(POSITION_Y_PROPERTY, y);
                pos.y = (float)y;
                break;

            case POSITION_Z_PROPERTY:
                reader.Read();
                float? z = Parsers.ParseFloat(reader.Value);
                CheckNullJson(POSITION_Z_PROPERTY, z);
                pos.z = (float)z;
                break;
        }
        transform.position = pos;
    }

    public void CheckNullJson(string property, object obj)
    {
        // Only logs and does not stop the caller. The caller's following cast of the null value
        // throws InvalidOperationException.
        if (obj == null)
        {
            Logger.Error("Invalid '" + property + "' value in '" + _typeName + "'");
        }
    }
    #endregion

    #region Serialization
    private const string NAME_PROPERTY = "name";
    private const string POSITION_X_PROPERTY = "position.x";
    private const string POSITION_Y_PROPERTY = "position.y";
    private const string POSITION_Z_PROPERTY = "position.z";
    #endregion
}
