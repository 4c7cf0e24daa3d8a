/*
 * Saves and restores a group of placed child objects as one JSON object that holds an "area"
 * array. Each direct child gets one entry with its prefab name, world position, world Euler
 * rotation and local scale. Unlike the per-property level part types, this class overrides the
 * whole-object Serialize and Populate. Populate rebuilds each child from the prefab that
 * FindPrefab returns. FindPrefab caches assets loaded from Resources in _loadedAssets, and a
 * caller can fill that cache in advance through the LoadedAssets setter.
 */
using UnityEngine;
using System.Collections.Generic;
using ObmeLor.Common;
using ObmeLor.Common.JsonParser;

public class FilledArea : LevelPartObject<FilledArea>
{
	private const string AREA_NAME_PROPERTY = "area";
	private const string PREFAB_NAME_PROPERTY = "prefabName";
	
	private const string POSITION_X_PROPERTY = "position.x";
	private const string POSITION_Y_PROPERTY = "position.y";
	private const string POSITION_Z_PROPERTY = "position.z";
	
	private const string ROTATION_X_PROPERTY = "rotation.x";
	private const string ROTATION_Y_PROPERTY = "rotation.y";
	private const string ROTATION_Z_PROPERTY = "rotation.z";
	
	private const string SCALE_X_PROPERTY = "scale.x";
	private const string SCALE_Y_PROPERTY = "scale.y";
	private const string SCALE_Z_PROPERTY = "scale.z";

	/// <summary>
	/// Cache of prefabs already found by name. It stays null until FindPrefab first runs or
	/// LoadedAssets is set.
	/// </summary>
	private List<Object> _loadedAssets = null;

	public List<Object> LoadedAssets
	{
		set { _loadedAssets = value; }
	}

 	/// <summary>
 	/// The empty override does not call base.Start, so whatever the base class does on start is
 	/// skipped for a filled area.
 	/// </summary>
 	public override void Start()
	{
	}
	
	public override string Serialize()
    {
        JsonWriter writer = new JsonWriter();
        writer.WriteObjectStart();
		
		writer.WritePropertyName(AREA_NAME_PROPERTY);
		writer.WriteArrayStart();
		// Iterating a Transform visits only direct children, so each child becomes one array
		// element and deeper descendants are not listed.
		foreach(Transform child in transform)
		{
			writer.WriteObjectStart();
			writer.WritePropertyName(PREFAB_NAME_PROPERTY);        
			// The "(Clone)" suffix is removed so the saved name matches the asset name that
			// Resources.Load is given on load.
			writer.Write(GetPrefabName(child));
			
			writer.WritePropertyName(POSITION_X_PROPERTY);
	        writer.Write(child.position.x);
			writer.WritePropertyName(POSITION_Y_PROPERTY);
	        writer.Write(child.position.y);
			writer.WritePropertyName(POSITION_Z_PROPERTY);
	        writer.Write(child.position.z);
			
			writer.WritePropertyName(ROTATION_X_PROPERTY);
	        writer.Write(child.eulerAngles.x);
			writer.WritePropertyName(ROTATION_Y_PROPERTY);
	        writer.Write(child.eulerAngles.y);
			writer.WritePropertyName(ROTATION_Z_PROPERTY);
	        writer.Write(child.eulerAngles.z);
			
			// Position and rotation are stored in world space but scale in local space. On load,
			// the scale is applied after the child is already parented to this object.
			writer.WritePropertyName(SCALE_X_PROPERTY);
	        writer.Write(child.localScale.x);
			writer.WritePropertyName(SCALE_Y_PROPERTY);
	        writer.Write(child.localScale.y);
			writer.WritePropertyName(SCALE_Z_PROPERTY);
	        writer.Write(child.localScale.z);
			writer.WriteObjectEnd();
		}
		writer.WriteArrayEnd();
		
        writer.WriteObjectEnd();
        return writer.ToString();
    }
	
    public override bool Populate(JsonReader reader)
    {
        try
        {
            reader.Read();
			
			Vector3 pos;
			Vector3 rot;
			Vector3 scale;

			bool hasMissingPrefab = false;

			// The outer loop runs until the array's closing token, and each pass rebuilds one
			// child. The inner loop reads that entry's properties until its closing brace.
			while (reader.Read() && reader.Token != JsonToken.ArrayEnd)
            {
				// child stays null until a prefab name is read, so each entry must start with its
				// prefab name. Any other property first makes the parenting step below throw, and
				// Populate then returns false.
				GameObject child = null;
            	while (reader.Read() && reader.Token != JsonToken.ObjectEnd)
            	{
					switch((string)reader.Value)
					{
						case PREFAB_NAME_PROPERTY:
						{
							reader.Read();
							string prefabName = reader.Value.ToString();
							CheckNullJson(PREFAB_NAME_PROPERTY, prefabName);
							Object prefab = FindPrefab(prefabName);

							if (prefab != null)
							{
								child = InstantiateElement(prefab);
							}
							else
							{
								// When no asset is found, an empty GameObject with the saved name
								// is created, so the transform values that follow still have an
								// object to apply to.
								child = new GameObject(prefabName);
								hasMissingPrefab = true;
							}
 
			                pos = child.transform.position;
							rot = child.transform.eulerAngles;
							scale = child.transform.localScale;
						}
							break;
			               
						case POSITION_X_PROPERTY:
						{
							reader.Read();
							float? posX = Parsers.ParseFloat(reader.Value);
							CheckNullJson(POSITION_X_PROPERTY, posX);
							// Each component case reads the current vector, replaces one axis and
							// writes it back. This lets x, y and z arrive in any order without
							// overwriting each other.
							pos = child.transform.position;
							pos[0] = (float)posX;
							child.transform.position = pos;	
						}
							break;
			               
				    	case POSITION_Y_PROPERTY:
						{
							reader.Read();
							float? posY = Parsers.ParseFloat(reader.Value);
							CheckNullJson(POSITION_Y_PROPERTY, posY);
							pos = child.transform.position;
							pos[1] = (float)posY;
							child.transform.position = pos;	
						}
							break;
									
						case POSITION_Z_PROPERTY:
						{
							reader.Read();
							float? posZ = Parsers.ParseFloat(reader.Value);
							CheckNullJson(POSITION_Z_PROPERTY, posZ);
							pos = child.transform.position;
							pos[2] = (float)posZ;
							child.transform.position = pos;	
						}
							break;
									
						case ROTATION_X_PROPERTY:
						{
							reader.Read();
							float? rotX = Parsers.ParseFloat(reader.Value);
							CheckNullJson(ROTATION_X_PROPERTY, rotX);
							rot = child.transform.eulerAngles;
							rot[0] = (float)rotX;
							child.transform.eulerAngles = rot;	
						}
							break;
			               
				    	case ROTATION_Y_PROPERTY:
						{
							reader.Read();
							float? rotY = Parsers.ParseFloat(reader.Value);
							CheckNullJson(ROTATION_Y_PROPERTY, rotY);
							rot = child.transform.eulerAngles;
							rot[1] = (float)rotY;
							child.transform.eulerAngles = rot;	
						}
							break;
									
						case ROTATION_Z_PROPERTY:
						{
							reader.Read();
							float? rotZ = Parsers.ParseFloat(reader.Value);
							CheckNullJson(ROTATION_Z_PROPERTY, rotZ);
							rot = child.transform.eulerAngles;
							rot[2] = (float)rotZ;
							child.transform.eulerAngles = rot;	
						}
							break;
									
						case SCALE_X_PROPERTY:
						{
							reader.Read();
							float? scaleX = Parsers.ParseFloat(reader.Value);
							CheckNullJson(SCALE_X_PROPERTY, scaleX);
							scale = child.transform.localScale;
							scale[0] = (float)scaleX;
							child.transform.localScale = scale;	
						}
							break;
			               
				    	case SCALE_Y_PROPERTY:
						{
							reader.Read();
							float? scaleY = Parsers.ParseFloat(reader.Value);
							CheckNullJson(SCALE_Y_PROPERTY, scaleY);
							scale = child.transform.localScale;
							scale[1] = (float)scaleY;
							child.transform.localScale = scale;
						}
							break;
									
						case SCALE_Z_PROPERTY:
						{
							 reader.Read();
							 float? scaleZ = Parsers.ParseFloat(reader.Value);
							 CheckNullJson(SCALE_Z_PROPERTY, scaleZ);
							 scale = child.transform.localScale;
							 scale[2] = (float)scaleZ;
							 child.transform.localScale = scale;
						}
							break;
									
						default: break;
					}
					
					// This runs after every property, not once per entry. Assigning the same
					// parent again keeps the child's world position.
					child.transform.parent = gameObject.transform;
            	} 
            }
			
			// Reads the token after the array end; in the written format this is the closing brace
			// of the object that holds "area".
			reader.Read();

            return true;
        }
        catch
        {
            // Any exception while reading, including a cast of a null parsed value, ends the load
            // with false. Children created before the failure stay in the scene.
            return false;
        }
	}

	private string GetPrefabName(Transform obj)
	{
		string name = obj.name;
		string cloneString = "(Clone)";
		// Only the first "(Clone)" is removed: "Rock(Clone)" becomes "Rock", and
		// "Rock(Clone)(Clone)" becomes "Rock(Clone)".
		int start = name.IndexOf(cloneString);
		if(start >= 0)
		{
			name = name.Remove(start, cloneString.Length);
		}
		return name;	
	}
	
	public Object FindPrefab(string name)
	{
		if(_loadedAssets != null)
		{
			// The first cached asset with a matching name is returned without calling Resources,
			// so with duplicate names the one added earliest wins.
			foreach(Object obj in _loadedAssets)
			{
				if(obj.name == name)
				{
					return obj;
				}
			}
		}
		else
		{
			_loadedAssets = new List<Object>();
		}

		// A failed load is not cached, so a missing prefab is looked up again in Resources on
		// every request.
		Object asset = Resources.Load(name);
		
		if (asset != null)
		{
            _loadedAssets.Add(asset);
		}
		else
		{
			return null;
		}

		return asset;
	}

	private GameObject InstantiateElement(Object prefab)
    {
		if (prefab == null)
		{
			return null;
		}

        // The as cast gives null when the prefab is not a GameObject. Populate's next
        // child.transform access then throws, and the load returns false.
        return Instantiate(prefab) as GameObject;
    }
}
