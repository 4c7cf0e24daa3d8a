/*
 * Sets up a level scene and exposes it as a static Instance. On Awake it adds a LevelPart,
 * populates it from the assigned JSON and builds a per-type lookup of object transforms for each
 * type in LevelPartEditorConfig.ObjectTypes. It then hands player, enemy and target spawns to
 * SpawningManager. Callers then pick entrance and exit doors by index, register crossing
 * callbacks, and query map objects by type. CleanUpLevel tears the level down.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class Level : MonoBehaviour
{
	private const string DAILY_CHALLENGE_MESSAGE_1 = "Welcome to the Daily Challenge! Play through to gain coins and boxes!";
	private const string DAILY_CHALLENGE_MESSAGE_2 = "Complete all three rounds for bigger loot! And come back every day for a new challenge!";

	[SerializeField]
	private TextAsset						_levelJson;
	
	[SerializeField]
	private List<Door>						_doors;

	[SerializeField]
	private List<GameObject>				_sceneObjects;
	
	private LevelPart						_levelPart;

	private Door							_entrance;
	
	private Door							_exit;
	
	// This holds all managed objects to be accessed by the outside (Type is key, the objects its value). ex: teleporters, paths, spawns, etc.
	private Dictionary<Type, List<Transform>>	_objectTransforms;
	
	private static Level					_instance;


	public Door EnterDoor
	{
		get { return _entrance; }
	}

	public Door ExitDoor
	{
		get { return _exit; }
	}

	public static Level Instance
	{
		get { return _instance; }
	}
	
	public LevelPart LevelPart
	{
		get	{ return _levelPart; }
	}
	
	
	private void Awake()
	{
		// The last Level to wake replaces any earlier Instance.
		_instance = this;
		
		_levelPart = gameObject.AddComponent<LevelPart>();
	
		_levelPart.UpdateLevelPart();
		
		// Populate the level with objects and get the transforms.
		
		if (_levelJson != null)
		{
			_levelPart.Populate(_levelJson.text);
		}
		
		_objectTransforms = new Dictionary<Type, List<Transform>>();
		
		foreach (Type type in LevelPartEditorConfig.ObjectTypes)
		{
			BasicManager manager = _levelPart.GetManager(type);
			
			// Add throws if ObjectTypes lists a type twice; every listed type gets a list, even an
			// empty one.
			_objectTransforms.Add(type, new List<Transform>());
			
			foreach(BasicObject basicObject in manager.Objects)
			{
				_objectTransforms[type].Add(basicObject.transform);
			}
		}
		
		List<TeamSpawn> spawns = new List<TeamSpawn>();
		
		BasicManager spawnManager = _levelPart.GetManager(typeof(TeamSpawn));

		// Null entries are skipped before the spawns reach SpawningManager.
		foreach (TeamSpawn spawn in spawnManager.Objects)
		{
			if (spawn != null)
			{
				spawns.Add(spawn);
			}
		}
		
		SpawningManager.Instance.SetPlayerSpawns(spawns);
		// These lookups throw KeyNotFoundException unless EnemySpawn and TargetSpawn are among the
		// ObjectTypes.
		SpawningManager.Instance.SetEnemySpawns(_objectTransforms[typeof(EnemySpawn)]);
		SpawningManager.Instance.SetTargetSpawns(_objectTransforms[typeof(TargetSpawn)]);
	}

	private IEnumerator WaitAndOpenSecondPopup()
	{
		yield return new WaitForEndOfFrame();
	}
	
	/// <summary>
	/// A valid index returns that entry; -1 or an out-of-range index picks a random one, e.g. index
	/// 5 with three entries picks from 0 to 2. An unknown or empty type returns null.
	/// </summary>
	public Transform GetMapObject(Type type, int index = -1)
	{
		if (_objectTransforms.ContainsKey(type) && _objectTransforms[type].Count > 0)
		{
			if (index > -1 && index < _objectTransforms[type].Count)
			{
				return _objectTransforms[type][index];
			}
			
			return _objectTransforms[type][UnityEngine.Random.Range(0, _objectTransforms[type].Count)];
		}
		
		return null;
	}
	
	public List<Transform> GetMapObjects(Type type)
	{
		// Returns the stored list itself, so changes made by callers alter the lookup.
		return _objectTransforms.ContainsKey(type) ? _objectTransforms[type] : null;
	}

	public void SetEntrance(int doorIndex)
	{
		if (_doors.Count > 0)
		{
			// Out-of-range indices are clamped, e.g. 7 with three doors selects door 2; with no
			// doors the entrance stays unchanged.
			doorIndex = Mathf.Clamp(doorIndex, 0, _doors.Count - 1);
			
			_entrance = _doors[doorIndex];
		}
	}

	public void SetExit(int doorIndex)
	{
		if (_doors.Count > 0)
		{
			doorIndex = Mathf.Clamp(doorIndex, 0, _doors.Count - 1);
			
			_exit = _doors[doorIndex];
			// The exit is marked to end the challenge, and its opening trigger stays off until
			// AllowOpen is called.
			_exit.EndsChallenge = true;
			_exit.DisableDoor();
		}
	}
	
	/// <summary>
	/// Call after SetEntrance and SetExit, because doors not yet chosen get no callback. The
	/// entrance reports one-shot exits and the exit reports entries.
	/// </summary>
	public void RegisterDoorCallbacks(Action moveThroughExitEvent, Action moveThroughEntranceEvent)
	{
		if (_entrance != null)
		{
			_entrance.OnExitedDoor += moveThroughEntranceEvent;
		}
		
		if (_exit != null)
		{
			_exit.OnEnteredDoor += moveThroughExitEvent;
		}
	}

	public void CleanUpLevel()
	{
		_levelPart.CleanUp();

		foreach (GameObject obj in _sceneObjects)
		{
			Destroy(obj);
		}
	}
}
