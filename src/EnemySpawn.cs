/*
 * Marks an enemy spawn location with one weight value. Serialize writes the weight after the base
 * properties, and Populate reads it back when it meets the "weight" name.
 */
using UnityEngine;
using ObmeLor.Common;
using ObmeLor.Common.JsonParser;

public class EnemySpawn : LevelPartObject<EnemySpawn>
{
	private const string WEIGHT_PROPERTY = "weight";
	
	[SerializeField]
	private float _weight;
	

	public float Weight
	{
		get { return _weight; }
		set { _weight = value; }
	}

	public override void Serialize(JsonWriter writer)
	{
		base.Serialize(writer);

		writer.WritePropertyName(WEIGHT_PROPERTY);
		writer.Write(_weight);		
	}
	
	public override void Populate(JsonReader reader, string property)
	{
		base.Populate(reader, property);
		
		switch(property)
		{
		case WEIGHT_PROPERTY:
		{
			// Moves the reader from the property name to its value before parsing.
			reader.Read();
			float? weight = Parsers.ParseFloat(reader.Value);
			CheckNullJson(WEIGHT_PROPERTY, weight);
			_weight = (float)weight;
		}
			break;
		default: break;
		}
	}
}
