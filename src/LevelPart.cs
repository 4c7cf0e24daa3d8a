/*
 * Owns one manager per level-part object type and links each to a named group in the editor
 * config, so a whole level part can be written to and read from one JSON object. UpdateLevelPart
 * or Reset must run before Serialize, Populate, IsEmpty, GetManager or CleanUp, because those
 * index _managers directly. Object types and manager types come from two parallel static lists in
 * LevelPartEditorConfig, matched by index. On load, JSON keys are reshaped into group names and
 * passed to the matching manager, and keys with no group are skipped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ObmeLor.Common.JsonParser;
using System.Text.RegularExpressions;

[ExecuteInEditMode]
public class LevelPart : MonoBehaviour 
{
	[SerializeField]
	private LevelPartEditorConfig _config;
	
	/// <summary>
	/// Not marked for Unity serialization, so it must be rebuilt by UpdateLevelPart or Reset.
	/// </summary>
	private Dictionary<Type, BasicManager> _managers;
	
	public LevelPartEditorConfig Config
	{
		get { return _config; }
		set { _config = value; }
	}
	
	public void UpdateLevelPart()
	{
		// The dictionary is new on each call, so the ContainsKey branch below is taken only when
		// ObjectTypes lists a type twice. In that case the first non-null manager is kept.
		_managers = new Dictionary<Type, BasicManager>();

		if (_config == null)
		{
			_config = new LevelPartEditorConfig();	
		}
 
		_config.Initialize();
		
		for(int i = 0; i < LevelPartEditorConfig.ObjectTypes.Count; i++)
		{
			Type type = LevelPartEditorConfig.ObjectTypes[i];
			Type managerType = LevelPartEditorConfig.ObjectManagerTypes[i];
			if(_managers.ContainsKey(type))
			{
				if(_managers[type] == null)
				{
					_managers.Remove(type);
					BasicManager temp = (BasicManager)Activator.CreateInstance(managerType);
					_managers.Add(type, temp);
				}
			}
			else
			{
				BasicManager temp = (BasicManager)Activator.CreateInstance(managerType);
				_managers.Add(type, temp);
			}
		}
	}
	
	public void Reset()
	{
		// OnDestroy destroys the group objects and empties the dictionary. Clear then needs
		// _managers to exist, so UpdateLevelPart must have run at least once.
		OnDestroy();

		_managers.Clear();

		for(int i = 0; i < LevelPartEditorConfig.ObjectTypes.Count; i++)
		{
			Type type = LevelPartEditorConfig.ObjectTypes[i];
			Type managerType = LevelPartEditorConfig.ObjectManagerTypes[i];
			BasicManager temp = (BasicManager)Activator.CreateInstance(managerType);
			_managers.Add(type, temp);
		}

		_config.Initialize();
	}

	// destroy all the managers before this object is destroyed
	private void OnDestroy()
	{
		foreach(Type type in LevelPartEditorConfig.ObjectTypes)
		{
			if (_config != null && _config.groups != null)
			{
				if (_config.groups.ContainsKey(type))
				{
					if (_config.groups[type].gameObject != null)
					{
						// allowDestroyingAssets is true, so this also succeeds when the group
						// object is an asset.
						DestroyImmediate(_config.groups[type].gameObject, true);

						_config.groups.Remove(type);
					}
				}
			}

			if (_managers != null)
			{
				if (_managers.ContainsKey(type))
				{
					if (_managers[type] != null)
               		{
						_managers[type] = null;
						_managers.Remove(type);
               		}
				}
			}
		}
		 
	}
	
	public string Serialize()
	{
		JsonWriter writer = new JsonWriter();
		writer.WriteObjectStart();
		
		foreach(Type type in LevelPartEditorConfig.ObjectTypes)
		{
			// Each group's name becomes the JSON key. Every type needs both a config group and a
			// manager, or this indexing throws KeyNotFoundException.
			writer.WritePropertyName(_config.groups[type].groupName);
			_managers[type].Serialize(writer);
		}
		
		writer.WriteObjectEnd();
        return writer.ToString();
	}
	
	public bool Populate(string json)
	{
		if (json == null)
		{
			return false;
		}
		
		// Drops every backslash and the quotes around embedded objects, so a level part stored as
		// an escaped string inside other JSON reads as a plain object: "{\"a\":1}" in quotes
		// becomes {"a":1}.
		json = StripUnusedCharacters(json); 
		
		JsonReader reader = new JsonReader(json);
		reader.Read();
		
		if (reader.Token != JsonToken.ObjectStart)
		{
			return false;
		}

		while (reader.Read() && reader.Token != JsonToken.ObjectEnd)
		{
			// Each pass starts at a property name. The manager's Populate or SkipValue must leave
			// the reader on the last token of that value.
			string val = (string)reader.Value;

			// E.g. "FilledArea" -> "Filled Area"
 			val = Regex.Replace(val, "([a-z])([A-Z])", "$1 $2");

 			// Uppercase first letter
			char[] arr = val.ToCharArray();
			// For example, "filledArea" becomes "filled Area" and then "Filled Area".
			arr[0] = char.ToUpper(arr[0]);
			val = new string(arr);

			bool matched = false;
			for(int i = 0; i < LevelPartEditorConfig.ObjectTypes.Count; i++)
			{
				if (val == _config.groups[LevelPartEditorConfig.ObjectTypes[i]].groupName)
				{
					// A key with no matching group has its value skipped below.
					matched = true;
					_managers[LevelPartEditorConfig.ObjectTypes[i]].Populate(reader);
				}
			}

			if (!matched)
			{
				SkipValue(reader);
			}
		}
		
		return true;
	}

	private void SkipValue(JsonReader reader)
	{
		// Counts nesting so the whole value is used up. A scalar stops after one Read at depth 0.
		// For {"a":[1]} the depth goes 1, 2, 1, 0 and stops on the closing brace. If the tokens
		// run out, the method returns early.
		int depth = 0;
		do
		{
			if (!reader.Read())
			{
				return;
			}
			if (reader.Token == JsonToken.ObjectStart || reader.Token == JsonToken.ArrayStart)
			{
				depth++;
			}
			else if (reader.Token == JsonToken.ObjectEnd || reader.Token == JsonToken.ArrayEnd)
			{
				depth--;
			}
		} while (depth > 0);
	}

	private string StripUnusedCharacters(string json)
	{
		json = json.Replace("\\", string.Empty);
		json = json.Replace("\"{", "{");
		json = json.Replace("}\"", "}");

		return json;
	}
	
	public bool IsEmpty()
	{
		foreach(Type type in LevelPartEditorConfig.ObjectTypes)
		{
			// Throws when a type has no manager, so this can run only after the managers are
			// built.
			if(_managers[type].Objects.Count != 0)
			{
				return false;
			}
		}
		return true;
	}
	
	public BasicManager GetManager(Type type)
	{
		return _managers[type];
	}
	
	public void CleanUp()
	{
		foreach(KeyValuePair<Type, BasicManager> kvp in _managers)
		{	
			// Asks every manager to clean up, in dictionary order.
			kvp.Value.CleanUp();
		}
	}
}
