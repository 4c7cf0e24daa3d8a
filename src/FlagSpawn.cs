/*
 * Marks a team's flag spawn point, saves its team number to JSON, and colours its renderer by team
 * when ChangeTeam is called.
 */
using UnityEngine;
using ObmeLor.Common;
using ObmeLor.Common.JsonParser;

public class FlagSpawn : LevelPartObject<FlagSpawn>
{
	private const string TEAM_PROPERTY = "team";

	[SerializeField]
	private int _team = 0;

	public int Team
	{
		get { return _team; }
		set { _team = value; }
	}
	
	public void ChangeTeam(int newTeam)
	{
		_team = newTeam;
		switch(_team)
		{
		case 1:
			// sharedMaterial is changed, so every renderer that uses the same material changes
			// colour as well. Team 1 is red, team 0 is blue and any other value is black.
			gameObject.GetComponent<Renderer>().sharedMaterial.color = UnityEngine.Color.red;
			break;
		case 0:
			gameObject.GetComponent<Renderer>().sharedMaterial.color = UnityEngine.Color.blue;
			break;
		default:
			gameObject.GetComponent<Renderer>().sharedMaterial.color = UnityEngine.Color.black;
			break;
		}

	}

	public override void Serialize(JsonWriter writer)
	{
		base.Serialize(writer);

		writer.WritePropertyName(TEAM_PROPERTY);
		writer.Write(_team);
	}
	
	public override void Populate(JsonReader reader, string property)
	{
		base.Populate(reader, property);
		
		switch(property)
		{
			case TEAM_PROPERTY:
			{
				reader.Read();
				int? team = Parsers.ParseInt(reader.Value);
				CheckNullJson(TEAM_PROPERTY, team);
				// Only the number is stored; the colour changes only through ChangeTeam.
				_team = (int)team;
			}
				break;
			default: break;
		}
	}
}
