/*
 * Saves and restores a placed prefab instance as one JSON object holding its prefab name, world
 * position, Euler rotation and local scale. Serialize builds the whole object with its own writer,
 * and Populate reads the same keys back into the transform. The name written is the instance name
 * without Unity's "(Clone)" suffix. Populate returns false on a bad value instead of throwing.
 */
using UnityEngine;
using System.Collections.Generic;
using ObmeLor.Common.JsonParser;
using ObmeLor.Common;

public class StaticElement : LevelPartObject<StaticElement>
{
    #region Methods
    /// <summary>
    /// Produces a self-contained JSON object string rather than adding properties to a shared
    /// writer.
    /// </summary>
    public override string Serialize()
    {
        // A fresh writer is created on each call, so nothing builds up between saves.
        JsonWriter writer = new JsonWriter();
        writer.WriteObjectStart();

        writer.WritePropertyName(PREFAB_NAME_PROPERTY);
        // For an instance named "Rock(Clone)", this writes "Rock".
        writer.Write(GetPrefabName());

        // World positions are saved, not local ones, so a parented instance is restored at the
        // same place in the world.
        writer.WritePropertyName(POSITION_X_PROPERTY);
        writer.Write(transform.position.x);

        writer.WritePropertyName(POSITION_Y_PROPERTY);
        writer.Write(transform.position.y);

        writer.WritePropertyName(POSITION_Z_PROPERTY);
        writer.Write(transform.position.z);

        writer.WritePropertyName(ROTATION_X_PROPERTY);
        // Euler angles in degrees are stored, three values per rotation; no w component is
        // written.
        writer.Write(transform.eulerAngles.x);

        writer.WritePropertyName(ROTATION_Y_PROPERTY);
        writer.Write(transform.eulerAngles.y);

        writer.WritePropertyName(ROTATION_Z_PROPERTY);
        writer.Write(transform.eulerAngles.z);

        // Scale is the local scale, so a parent's scale is not folded in.
        writer.WritePropertyName(SCALE_X_PROPERTY);
        writer.Write(transform.localScale.x);

        writer.WritePropertyName(SCALE_Y_PROPERTY);
        writer.Write(transform.localScale.y);

        writer.WritePropertyName(SCALE_Z_PROPERTY);
        writer.Write(transform.localScale.z);

        // Closing the object before ToString makes the writer's text one complete JSON object.
        writer.WriteObjectEnd();

        string data = writer.ToString();
        return data;
    }

    // We only care to deserialize the rotation, scale and position since PartEditor already takes care of the prefab loading and name
    public override bool Populate(JsonReader reader)
    {
        // Unlike the base, this makes no ObjectBegin check and simply reads until ObjectEnd. A
        // leading ObjectBegin token has a null value and falls to default.
        try
        {
            while (reader.Read() && reader.Token != JsonToken.ObjectEnd)
            {
                // Unknown keys, including prefabName, hit default without reading their value, so
                // that value token is taken as the next name. A string value such as the prefab
                // name just falls through again.
                switch ((string)reader.Value)
                {
                    case POSITION_X_PROPERTY:
                        reader.Read();
                        float? positionX = Parsers.ParseFloat(reader.Value);
                        // A null parse becomes a JsonException, which is caught below. Populate
                        // then returns false at the first bad value, and the fields already read
                        // stay applied.
                        if (positionX != null)
                        {
                            // transform.position returns a copy, so the vector is changed and then
                            // assigned back; setting pos.x alone would not move the object.
                            Vector3 pos = transform.position;
                            pos.x = (float)positionX;
                            transform.position = pos;
                        }
                        else
                        {
                            throw new JsonException("Invalid '" + POSITION_X_PROPERTY + "' value in '" + typeof(StaticElement) + "'");
                        }
                        break;

                    case POSITION_Y_PROPERTY:
                        reader.Read();
                        float? positionY = Parsers.ParseFloat(reader.Value);
                        if (positionY != null)
                        {
                            Vector3 pos = transform.position;
                            pos.y = (float)positionY;
                            transform.position = pos;
                        }
                        else
                        {
                            throw new JsonException("Invalid '" + POSITION_Y_PROPERTY + "' value in '" + typeof(StaticElement) + "'");
                        }
                        break;

                    case POSITION_Z_PROPERTY:
                        reader.Read();
                        float? positionZ = Parsers.ParseFloat(reader.Value);
                        if (positionZ != null)
                        {
                            Vector3 pos = transform.position;
                            pos.z = (float)positionZ;
                            transform.position = pos;
                        }
                        else
                        {
                            throw new JsonException("Invalid '" + POSITION_Z_PROPERTY + "' value in '" + typeof(StaticElement) + "'");
                        }
                        break;

                    case ROTATION_X_PROPERTY:
                        reader.Read();
                        float? rotationX = Parsers.ParseFloat(reader.Value);
                        if (rotationX != null)
                        {
                            // Each rotation key changes one Euler component and writes the angles
                            // back, so x, y and z are applied one at a time in the order they
                            // arrive.
                            Vector3 rot = transform.eulerAngles;
                            rot.x = (float)rotationX;
                            transform.eulerAngles = rot;
                        }
                        else
                        {
                            throw new JsonException("Invalid '" + ROTATION_X_PROPERTY + "' value in '" + typeof(StaticElement) + "'");
                        }
                        break;

                    case ROTATION_Y_PROPERTY:
                        reader.Read();
                        float? rotationY = Parsers.ParseFloat(reader.Value);
                        if (rotationY != null)
                        {
                            Vector3 rot = transform.eulerAngles;
                            rot.y = (float)rotationY;
                            transform.eulerAngles = rot;
                        }
                        else
                        {
                            throw new JsonException("Invalid '" + ROTATION_Y_PROPERTY + "' value in '" + typeof(StaticElement) + "'");
                        }
                        break;

                    case ROTATION_Z_PROPERTY:
                        reader.Read();
                        float? rotationZ = Parsers.ParseFloat(reader.Value);
                        if (rotationZ != null)
                        {
                            Vector3 rot = transform.eulerAngles;
                            rot.z = (float)rotationZ;
                            transform.eulerAngles = rot;
                        }
                        else
                        {
                            throw new JsonException("Invalid '" + ROTATION_Z_PROPERTY + "' value in '" + typeof(StaticElement) + "'");
                        }
                        break;

                    case ROTATION_W_PROPERTY:
                        reader.Read();
                        float? rotationW = Parsers.ParseFloat(reader.Value);
                        if (rotationW != null)
                        {
                            // rotation.w sets the quaternion's w component directly; Serialize
                            // never writes this key.
                            Quaternion rot = transform.rotation;
                            rot.w = (float)rotationW;
                            transform.rotation = rot;
                        }
                        else
                        {
                            throw new JsonException("Invalid '" + ROTATION_W_PROPERTY + "' value in '" + typeof(StaticElement) + "'");
                        }
                        break;

                    case SCALE_X_PROPERTY:
                        reader.Read();
                        float? scaleX = Parsers.ParseFloat(reader.Value);
                        if (scaleX != null)
                        {
                            // Scale keys set localScale, the same local scale that Serialize
                            // writes.
                            Vector3 scale = transform.localScale;
                            scale.x = (float)scaleX;
                            transform.localScale = scale;
                        }
                        else
                        {
                            throw new JsonException("Invalid '" + SCALE_X_PROPERTY + "' value in '" + typeof(StaticElement) + "'");
                        }
                        break;

                    case SCALE_Y_PROPERTY:
                        reader.Read();
                        float? scaleY = Parsers.ParseFloat(reader.Value);
                        if (scaleY != null)
                        {
                            Vector3 scale = transform.localScale;
                            scale.y = (float)scaleY;
                            transform.localScale = scale;
                        }
                        else
                        {
                            throw new JsonException("Invalid '" + SCALE_Y_PROPERTY + "' value in '" + typeof(StaticElement) + "'");
                        }
                        break;

                    case SCALE_Z_PROPERTY:
                        reader.Read();
                        float? scaleZ = Parsers.ParseFloat(reader.Value);
                        if (scaleZ != null)
                        {
                            Vector3 scale = transform.localScale;
                            scale.z = (float)scaleZ;
                            transform.localScale = scale;
                        }
                        else
                        {
                            throw new JsonException("Invalid '" + SCALE_Z_PROPERTY + "' value in '" + typeof(StaticElement) + "'");
                        }
                        break;
                    default: break;
                }
            }
            // Reaching ObjectEnd, or running out of tokens, counts as success. Any exception,
            // whether a JsonException or a failed cast of a value, yields false.
            return true;
        }
        catch { return false; }
    }

    private string GetPrefabName()
    {
        // Only the first "(Clone)" is removed, so "Rock(Clone)(Clone)" becomes "Rock(Clone)". A
        // name without it is returned unchanged.
        string prefabName = gameObject.name;
        string clone = "(Clone)";
        int index = prefabName.IndexOf(clone);

        if (index >= 0)
        {
            prefabName = prefabName.Remove(index, clone.Length);
        }
        return prefabName;
    }
    #endregion

    #region Serialization
    /// <summary>
    /// The position keys use the same strings as the base class, whose constants are private and so
    /// are declared again here.
    /// </summary>
    private const string PREFAB_NAME_PROPERTY = "prefabName";
    private const string POSITION_X_PROPERTY = "position.x";
    private const string POSITION_Y_PROPERTY = "position.y";
    private const string POSITION_Z_PROPERTY = "position.z";
    private const string ROTATION_X_PROPERTY = "rotation.x";
    private const string ROTATION_Y_PROPERTY = "rotation.y";
    private const string ROTATION_Z_PROPERTY = "rotation.z";
    private const string ROTATION_W_PROPERTY = "rotation.w";
    private const string SCALE_X_PROPERTY = "scale.x";
    private const string SCALE_Y_PROPERTY = "scale.y";
    private const string SCALE_Z_PROPERTY = "scale.z";
    #endregion
}
