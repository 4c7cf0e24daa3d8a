/*
 * A target spawn point that carries a weight, saved as the "weight" JSON property after the base
 * name and position.
 */
using UnityEngine;
using ObmeLor.Common.JsonParser;
using ObmeLor.Common;

public class TargetSpawn : LevelPartObject<TargetSpawn>
{
	#region Fields
    [SerializeField]
    private float _weight = 0;
	#endregion

	#region Properties
    public float Weight
    {
        get { return _weight;   }
        set { _weight = value; }
    }
	#endregion

	#region MonoBehaviour
	#endregion

	#region Methods
    public override void Serialize(JsonWriter writer)
    {
        base.Serialize(writer);

        writer.WritePropertyName(WEIGHT_PROPERTY);
        writer.Write(_weight);
    }

    public override void Populate(JsonReader reader, string property)
    {
        // The base sees every key first and does nothing for "weight"; the switch below then reads
        // its value.
        base.Populate(reader, property);

        switch (property)
        {
            case WEIGHT_PROPERTY:
                reader.Read();
                float? weight = Parsers.ParseFloat(reader.Value);
                CheckNullJson(WEIGHT_PROPERTY, weight);
                // A missing or unparsable weight is logged, and then the cast of null throws.
                _weight = (float)weight;
                break;
        }
    }
	#endregion

	#region Serialization
    private const string WEIGHT_PROPERTY = "weight";
	#endregion
}
