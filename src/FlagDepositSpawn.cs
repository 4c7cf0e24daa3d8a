/*
 * Marks where a team's flag deposit appears and saves its team number to JSON. LoadDeposit
 * replaces the visual: it destroys the current children, records the new team, and instantiates a
 * deposit prefab chosen from the assets under the deposits path. The new deposit is parented here
 * at this object's position.
 */
using UnityEngine;
using ObmeLor.Common;
using ObmeLor.Common.JsonParser;

public class FlagDepositSpawn : LevelPartObject<FlagDepositSpawn>
{
	private const string DEPOSITS_PATH	= "Drops/Deposits";
	/// <summary>
	/// These are indexes into the array that Resources.LoadAll returns for the deposits path, so
	/// they depend on the order in which those assets come back.
	/// </summary>
	private const int TEAM_ONE_DEPOSIT_LOAD = 2;
	private const int TEAM_TWO_DEPOSIT_LOAD = 0;
	private const int TEAM_THREE_DEPOSIT_LOAD = 1;
	private const int TEAM_FOUR_DEPOSIT_LOAD = 3;
	private const string TEAM_PROPERTY = "team";	

	[SerializeField]
	private int _team = 0;  

	public int Team
	{
		get { return _team; }
		set { _team = value; }
	}
	
	public void LoadDeposit(int newTeam)
	{
		var flagDeposits = Resources.LoadAll(DEPOSITS_PATH);		
		GameObject depositInstance;

		foreach (var flagDeposit in transform)
		{ 
			// DestroyImmediate is used because Destroy cannot be called in edit mode.
			DestroyImmediate(((Transform)flagDeposit).gameObject);
		}

		_team = newTeam;

		// Only the index-0 entry is checked. Team 0 uses that entry, and team 1 and every other
		// team use the entry at index 2.
		if (flagDeposits[TEAM_TWO_DEPOSIT_LOAD] != null)
		{
			switch(_team)
			{
				case 1:
					depositInstance = Instantiate(flagDeposits[TEAM_ONE_DEPOSIT_LOAD]) as GameObject;	
					break;

				case 0:
					depositInstance = Instantiate(flagDeposits[TEAM_TWO_DEPOSIT_LOAD]) as GameObject;
					break;

				default:
					depositInstance = Instantiate(flagDeposits[TEAM_ONE_DEPOSIT_LOAD]) as GameObject;	
					break;
			}

			depositInstance.gameObject.transform.parent = transform;
			depositInstance.gameObject.transform.position = transform.position;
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
				// Only the number is stored; the deposit prefab is swapped only by LoadDeposit.
				_team = (int)team;
			}
			break;

			default: break;
		}
	}
}
