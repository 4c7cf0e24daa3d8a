/*
 * A team spawn point with a team number, a minimum and maximum action range and a facing, saved as
 * JSON after the base name and position. Awake gives the range a default, which Populate can
 * overwrite one bound at a time. ChangeTeam recolours the marker for a team, and OnDrawGizmos
 * draws the facing and both ranges in the scene view.
 */
using UnityEngine;
using ObmeLor.Common;
using ObmeLor.Common.JsonParser;

public class TeamSpawn : LevelPartObject<TeamSpawn>
{
	#region Fields
    [SerializeField]
    private int _team;

    [SerializeField]
    private GameObject _crossSpawnPosition;

    [SerializeField]
    private Transform _flagSpawn;
	#endregion

	#region Properties

    public int Team
    {
        get { return _team; }
        set { _team = value; }
    }

    /// <summary>
    /// x is the inner radius and y the outer one, as drawn by OnDrawGizmos and saved as minAction
    /// and maxAction.
    /// </summary>
    public Vector2 ActionRange
    {
        get;
        set;
    }

	#endregion

	#region MonoBehaviour

    private void Awake()
    {
        // The default range is 5 inner and 10 outer; a loaded minAction or maxAction replaces one
        // bound each.
        ActionRange = new Vector2(5.0f, 10.0f);
    }

    public void ChangeTeam(int newTeam)
    {
        // The team is stored even when no colour case matches; unknown values turn the marker
        // black.
        _team = newTeam;
		switch(_team)
		{
		case (int)Enums.TeamColors.Blue:
            // Writing sharedMaterial.color changes the material asset itself, so every renderer
            // using that material takes the colour.
            gameObject.GetComponent<Renderer>().sharedMaterial.color = UnityEngine.Color.red;
			break;
		case (int)Enums.TeamColors.Red:
            gameObject.GetComponent<Renderer>().sharedMaterial.color = UnityEngine.Color.blue;
			break;
		case (int)Enums.TeamColors.Neutral:
            gameObject.GetComponent<Renderer>().sharedMaterial.color = UnityEngine.Color.gray;
			break;
        case (int)Enums.TeamColors.Solo:
            gameObject.GetComponent<Renderer>().sharedMaterial.color = UnityEngine.Color.white;
			break;
        case (int)Enums.TeamColors.Green:
            gameObject.GetComponent<Renderer>().sharedMaterial.color = UnityEngine.Color.magenta;
			break;
        case (int)Enums.TeamColors.Yellow:
            gameObject.GetComponent<Renderer>().sharedMaterial.color = UnityEngine.Color.cyan; 
			break;
        default:
            gameObject.GetComponent<Renderer>().sharedMaterial.color = UnityEngine.Color.black;
            break;
		}
    }

    /// <summary>
    /// The base name and position come first, then rotation, range and team; Populate accepts the
    /// keys in any order.
    /// </summary>
    public override void Serialize(JsonWriter writer)
    {
        base.Serialize(writer);

        writer.WritePropertyName(ROTATION_X_PROPERTY);
        // Euler angles are saved, so the rotation comes back as degrees per axis.
        writer.Write(transform.eulerAngles.x);

        writer.WritePropertyName(ROTATION_Y_PROPERTY);
        writer.Write(transform.eulerAngles.y);

        writer.WritePropertyName(ROTATION_Z_PROPERTY);
        writer.Write(transform.eulerAngles.z);

        writer.WritePropertyName(MINIMUM_ACTION_RANGE);
        writer.Write(ActionRange.x);

        writer.WritePropertyName(MAXIMUM_ACTION_RANGE);
        writer.Write(ActionRange.y);

        writer.WritePropertyName(TEAM_PROPERTY);
        writer.Write(_team);
    }

    public override void Populate(JsonReader reader, string property)
    {
        // Both switches see every key, but the keys here don't match the base's, so only one of
        // them acts.
        base.Populate(reader, property);

        // The angles are read before the switch and always written back after it. A rotation key
        // changes one axis, and any other key leaves the angles as they were.
        Vector3 rotation = transform.eulerAngles;
        switch (property)
        {
            case ROTATION_X_PROPERTY:
                reader.Read();
                float? eulerX = Parsers.ParseFloat(reader.Value);
                CheckNullJson(ROTATION_X_PROPERTY, eulerX);
                rotation.x = (float)eulerX;
                break;

            case ROTATION_Y_PROPERTY:
                reader.Read();
                float? eulerY = Parsers.ParseFloat(reader.Value);
                CheckNullJson(ROTATION_Y_PROPERTY, eulerY);
                rotation.y = (float)eulerY;
                break;

            case ROTATION_Z_PROPERTY:
                reader.Read();
                float? eulerZ = Parsers.ParseFloat(reader.Value);
                CheckNullJson(ROTATION_Z_PROPERTY, eulerZ);
                rotation.z = (float)eulerZ;
                break;

            case MINIMUM_ACTION_RANGE:
                reader.Read();
                float? min = Parsers.ParseFloat(reader.Value);
                CheckNullJson(MINIMUM_ACTION_RANGE, min);
                // The Vector2 is rebuilt with the other bound kept, so a range of (5, 10) with
                // minAction 2 gives (2, 10).
                ActionRange = new Vector2((float)min, ActionRange.y);
                break;

            case MAXIMUM_ACTION_RANGE:
                reader.Read();
                float? max = Parsers.ParseFloat(reader.Value);
                CheckNullJson(MAXIMUM_ACTION_RANGE, max);
                ActionRange = new Vector2(ActionRange.x, (float)max);
                break;

            case TEAM_PROPERTY:
                reader.Read();
                // The team is stored without calling ChangeTeam, so loading does not recolour the
                // marker.
                int? team = Parsers.ParseInt(reader.Value);
                CheckNullJson(TEAM_PROPERTY, team);
                _team = (int)team;
                break;

            default: break;
        }
        transform.eulerAngles = rotation;
    }

    public void OnDrawGizmos()
    {
        // A unit-length ray along the forward axis shows the facing; it uses whatever Gizmos
        // colour is current.
        Gizmos.DrawRay(transform.position, transform.forward);

        Gizmos.color = UnityEngine.Color.red;
        Gizmos.DrawWireSphere(transform.position, ActionRange.x);

        Gizmos.color = UnityEngine.Color.green;
        Gizmos.DrawWireSphere(transform.position, ActionRange.y);
    }
	#endregion

	#region Methods
	#endregion

	#region Serialization
    private const string ROTATION_X_PROPERTY = "rotation.x";
    private const string ROTATION_Y_PROPERTY = "rotation.y";
    private const string ROTATION_Z_PROPERTY = "rotation.z";
    private const string MINIMUM_ACTION_RANGE = "minAction";
    private const string MAXIMUM_ACTION_RANGE = "maxAction";
    private const string TEAM_PROPERTY = "team";
	#endregion
}
