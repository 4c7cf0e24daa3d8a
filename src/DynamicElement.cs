/*
 * Holds a dynamic level element's size category and weight, and writes both to JSON and reads them
 * back one property at a time. ExecuteInEditMode lets its Unity callbacks run in the editor.
 * There, RotateInEditMode spins the object and UpdateSize turns the size category into a uniform
 * scale.
 */
using UnityEngine;
using ObmeLor.Common;
using ObmeLor.Common.JsonParser;

[ExecuteInEditMode]
public class DynamicElement : LevelPartObject<DynamicElement>
{
	private const string WEIGHT_PROPERTY = "weight";
	private const string SIZE_PROPERTY = "size";
	
	[SerializeField]
	private DynamicElementSize _size;
	[SerializeField]
	private float _weight = 0f;
	/// <summary>
	/// Holds the realtimeSinceStartup value from the previous RotateInEditMode call. It is neither
	/// marked for Unity serialization nor written to JSON.
	/// </summary>
	private float _lastUpdate;
	
	public DynamicElementSize Size
	{
		get { return _size; }
		set { _size = value; }
	}
	
	public float Weight
	{
		get { return _weight; }
		set { _weight = value; }
	}

	public float LastUpdate
	{
		get { return _lastUpdate; }
		set { _lastUpdate = value; }
	}

	void OnDestroy()
	{
	}
	
	public void RotateInEditMode()
	{
		// Spins about Y at 150 degrees per real second: a call 0.1 s after the previous one turns
		// the object 15 degrees.
		gameObject.transform.Rotate(0f, (Time.realtimeSinceStartup - _lastUpdate) * 150f, 0f);
		_lastUpdate = Time.realtimeSinceStartup;
	}
	
	public void UpdateSize(DynamicElementSize size)
	{
		_size = size;
		Vector3 newScale = Vector3.one;
		// A value not listed here leaves the scale at Vector3.one, the same as Small.
		switch(size)
		{
			case DynamicElementSize.Small:
				newScale = new Vector3(1f, 1f, 1f);
				break;
			case DynamicElementSize.Medium:
				newScale = new Vector3(2f, 2f, 2f);
				break;
			case DynamicElementSize.Large:
				newScale = new Vector3(3f, 3f, 3f);
				break;
		}
		gameObject.transform.localScale = newScale;
	}
	
	public override void Serialize(JsonWriter writer)
	{
		base.Serialize(writer);
		
		writer.WritePropertyName(SIZE_PROPERTY);
		// The size is stored as its integer enum value and cast back on load, so reordering
		// DynamicElementSize changes how saved levels load.
		writer.Write((int)_size);
		writer.WritePropertyName(WEIGHT_PROPERTY);
		writer.Write(_weight);
	}
	
	public override void Populate(JsonReader reader, string property)
	{
		base.Populate(reader, property);
		
		switch(property)
		{
			case SIZE_PROPERTY:
			{
				reader.Read();
				int? size = Parsers.ParseInt(reader.Value);
				CheckNullJson(SIZE_PROPERTY, size);
				// Only the field is set here; the scale changes only through UpdateSize.
				_size = (DynamicElementSize)size;
			}
				break;
			case WEIGHT_PROPERTY:
			{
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
