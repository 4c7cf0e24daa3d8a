using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Singleton component that keeps player, enemy and target spawn points and tracks the enemies it
/// has spawned.
/// </summary>
public class SpawningManager : MonoBehaviour
{
	#region Constants

	private const string PATH_TO_CHARACTERS = "Characters/";
	private const string PATH_TO_TARGETS = "Targets";
	private const string PLAYER_SPAWN_POINT_NAME = "PlayerSpawnPoint";
	private const string ENEMY_SPAWN_POINT_NAME = "EnemySpawnPoint";
	private const string TARGET_SPAWN_POINT_NAME = "TargetSpawnPoint";
	private const string EVENT_SPAWN_POINT_NAME = "EventSpawnPoint";
	/// <summary>
	/// Team id of spawn points shared by every team; they are scored together with the player's own
	/// team points.
	/// </summary>
	private const int NEUTRAL_SPAWN_POINT_TEAM = 100;
	#endregion





	#region Member Variables

	public event Action<DamageInfo> EnemyDiedCallback
	{
		add
		{
			_enemyDiedCallback += value;
		}
		remove
		{
			_enemyDiedCallback -= value;
		}
	}

	private static SpawningManager _instance;

	[SerializeField]
	private int _enemyCountLimit = 20;

	#endregion
	

	#region Members

	private Dictionary<int, List<TeamSpawn>> _playerSpawnPoints;
	private List<Transform> _enemySpawnPoints;
	private List<GameObject> _spawnedEnemies;
	private List<Transform> _targetSpawnPoints;
	private List<Spawner> _spawners;
	private UnityEngine.Object[] _targetPrefabs;
	private Action<DamageInfo> _enemyDiedCallback;
	#endregion






	#region Properties

	public static SpawningManager Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject singletonGameObject = new GameObject("SpawningManager");
				// Built on demand if no instance is in the scene; Awake runs during AddComponent,
				// so the lists exist before use.
				_instance = singletonGameObject.AddComponent<SpawningManager>();
			}
			return _instance;
		}
	}

	public int EnemyCountLimit
	{
		get
		{
			return _enemyCountLimit;
		}
	}

	public int SpawnedEnemyCount
	{
		get
		{
			return _spawnedEnemies.Count;
		}
	}
	#endregion





	#region Unity Methods

	private void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
		else
		{
			// A second instance returns early and keeps its lists null, so only the first instance
			// can be used.
			return;
		}

		_spawners = new List<Spawner>();
		_playerSpawnPoints = new Dictionary<int, List<TeamSpawn>>();
		_enemySpawnPoints = new List<Transform>();
		_targetSpawnPoints = new List<Transform>();
		_spawnedEnemies = new List<GameObject>();

		_enemyDiedCallback += HandleEnemyDied;

		_playerSpawnPoints.Clear();
		// Key 0 holds neutral fallback spawns; an empty list is added so lookups on team 0 do not
		// throw before spawns are set.
		_playerSpawnPoints.Add(0, new List<TeamSpawn>());//neutral
	}

	#endregion





	#region Public Methods

	/// <summary>
	/// Registers the player spawn points. These player spawn points are used when a player is first created and when they 
	/// die and are respawning
	/// </summary>
	/// <param name='spawnPoints'>
	/// Spawn points.
	/// </param>
	public void SetPlayerSpawns(List<TeamSpawn> teamSpawns)
	{
		// An empty list is ignored, so the current spawns stay in place instead of leaving none.
		if (teamSpawns.Count <= 0)
		{
			return;
		}

		// Replaces the whole map, including the default team 0 entry, so a level without team 0
		// spawns has no fallback.
		_playerSpawnPoints.Clear();

		foreach (TeamSpawn spawn in teamSpawns)
		{
			if (!_playerSpawnPoints.ContainsKey(spawn.Team))
			{
				// Spawns are grouped by team; e.g. teams 1,1,100 give a list of two under key 1
				// and one under key 100.
				_playerSpawnPoints[spawn.Team] = new List<TeamSpawn>();
			}
			_playerSpawnPoints[spawn.Team].Add(spawn);
		}
	}

	/// <summary>
	/// Sets the enemy spawns.
	/// </summary>
	/// <param name="spawns">Spawns.</param>
	public void SetEnemySpawns(List<Transform> enemyPoints)
	{
		if (enemyPoints.Count <= 0)
		{
			return;
		}

		_enemySpawnPoints.Clear();
		_enemySpawnPoints = new List<Transform>(enemyPoints);
	}

	/// <summary>
	/// Sets the target spawns used by Training mode
	/// </summary>
	/// <param name="spawns">Spawns.</param>
	public void SetTargetSpawns(List<Transform> targetSpawns)
	{
		_targetSpawnPoints.Clear();
		// Unlike the enemy setter, an empty list is accepted and clears the target spawns.
		_targetSpawnPoints = new List<Transform>(targetSpawns);
	}

	/// <summary>
	/// Stops the spawning from repeating. Currently spawned enemies still exist
	/// </summary>
	public void StopSpawning()
	{
		foreach (Spawner spawner in _spawners)
		{
			spawner.Spawning = false;
		}
	}

	/// <summary>
	/// Removed all spawned enemies
	/// </summary>
	public void ClearEnemies()
	{
		// Entries destroyed elsewhere become null in Unity, so they are removed before destroying
		// the rest.
		_spawnedEnemies.RemoveAll(s => s == null);
		foreach (GameObject enemy in _spawnedEnemies)
		{
			GameObjectManager.Instance.DestroyGameObject(enemy, false);
		}
		_spawnedEnemies.Clear();
	}

	public void AddSpawnedEnemiesToList(ref List<GameObject> list)
	{
		list.AddRange(_spawnedEnemies);
	}

	/// <summary>
	/// Starts the spawning random enemies from the list passed in at the specified spawn points. Used by Training mode and campaign modes
	/// </summary>
	/// <param name="enemyProfiles">Enemy profiles.</param>
	/// <param name="maximumSpawned">Maximum spawned.</param>
	/// <param name="spawnDelay">Spawn delay.</param>
	/// <param name="spawnPoints">Spawn points.</param>
	public Spawner StartSpawningRandomEnemies(List<ChampionProfile> enemyProfiles, float minimumSpawnTime, float maximumSpawnTime,
		int amount = -1, List<Transform> spawnPoints = null)
	{
		// A null or empty list falls back to the registered enemy spawns; with neither, no spawner
		// is made.
		if (spawnPoints == null || spawnPoints.Count <= 0)
		{
			if (_enemySpawnPoints.Count > 0)
			{
				spawnPoints = _enemySpawnPoints;
			}
			else
			{
				Logger.Warning("SpawningManager: spawnPoint is empty and _enemySpawnPoints is empty.");
				return null;
			}
		}

		if (enemyProfiles.Count == 0)
		{
			Logger.Warning("Could not start spawning enemies: No Enemy profiles specified!");
			return null;
		}

		// Clamps the minimum to at least 1 second and the maximum to at least the minimum; e.g.
		// (0.5, 0.8) becomes (1, 1).
		minimumSpawnTime = Mathf.Clamp(minimumSpawnTime, 1, minimumSpawnTime);
		maximumSpawnTime = Mathf.Clamp(maximumSpawnTime, minimumSpawnTime, maximumSpawnTime);

		// Each call adds a new Spawner component, and StopSpawning stops all of them.
		Spawner spawner = gameObject.AddComponent<Spawner>();
		spawner.SpawnRandomEnemies(enemyProfiles, spawnPoints, minimumSpawnTime, maximumSpawnTime, amount, InitializeEnemy);
		_spawners.Add(spawner);
		return spawner;
	}

	public Spawner StartSpawningRandomEnemies(List<ChampionProfile> enemyProfiles, float minimumSpawnTime, float maximumSpawnTime, List<Transform> spawnPoints)
	{
		return StartSpawningRandomEnemies(enemyProfiles, minimumSpawnTime, maximumSpawnTime, -1, spawnPoints);
	}

	/// <summary>
	/// Used in training mode, this spawns the set amount from the level data. These are called targets because they are Stickmen
	/// attack dummies
	/// </summary>
	public void SpawnTargets()
	{
		if (_targetSpawnPoints.Count <= 0)
		{
			Logger.Warning("Could not start spawning targets: no spawn points!");
			return;
		}

		_targetPrefabs = ObmeLorResources.Instance.LoadAll(PATH_TO_CHARACTERS + PATH_TO_TARGETS);
		if (_targetPrefabs != null && _targetPrefabs.Length > 0)
		{
			// Draws from a copy without replacement, so each spawn point gets exactly one target
			// and the registered list is untouched.
			List<Transform> spawnPoints = new List<Transform>(_targetSpawnPoints);
			for (int i = 0; i < _targetSpawnPoints.Count; ++i)
			{
				Transform spawnPoint = spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Count)];
				GameObject target = (GameObject)_targetPrefabs[UnityEngine.Random.Range(0, _targetPrefabs.Length)];
				SpawnTarget(target, spawnPoint);
				spawnPoints.Remove(spawnPoint);
			}
		}
	}

	/// <summary>
	/// These target are Stickmen used in training mode to allow the player to practice attack them
	/// </summary>
	/// <param name="target">Target.</param>
	/// <param name="spawnPoint">Spawn point.</param>
	private void SpawnTarget(GameObject target, Transform spawnPoint)
	{
		// Instantiated by resource path from the prefab name, so the prefab must stay under
		// Characters/Targets.
		GameObjectManager.Instance.CreateObject(PATH_TO_CHARACTERS + PATH_TO_TARGETS + "/" + target.name, spawnPoint.position, Quaternion.identity);
	}

	/// <summary>
	/// Pick a spawn point from the list of spawn points and set the player game object to the spawn point locat and rotation
	/// </summary>
	/// <param name="player">Player.</param>
	public void SpawnPlayer(GameObject player, bool firstSpawn)
	{
		if (player == null)
		{
			Logger.Error("Null passed as player in method SpawnPlayer.");
			return;
		}

		PhotonView playerPhotonView = player.GetComponent<PhotonView>();
		// A player object without a PhotonView cannot be given a team spawn and is not moved.
		if (_playerSpawnPoints.Count > 0 && playerPhotonView != null)
		{
			Transform spawnPoint = FindPlayerSpawnPoint(playerPhotonView, firstSpawn);
			if (spawnPoint != null)
			{
				SpawnPlayer(player, spawnPoint);
			}
			else
			{
				Logger.Error("SpawningManager: SpawnPlayer(GameObject, bool), no spawn point found! Make sure the level has spawn points on team 100, and team spawn points");
			}
		}
		else
		{
			Logger.Warning("Could not spawn player. No Player Spawn points!");
		}

	}

	/// <summary>
	/// Spawn the specified player at the specific spawn point.
	/// </summary>
	/// <param name="player">Player.</param>
	/// <param name="spawnPoint">Spawn point.</param>
	public void SpawnPlayer(GameObject player, Transform spawnPoint)
	{
		if (player != null && spawnPoint != null)
		{
			player.transform.position = spawnPoint.position;
			player.transform.rotation = spawnPoint.rotation;
		}
		else
		{
			Logger.Error("SpawnPlayer: Null Parameter: player: " + player + ", spawnPoint: " + spawnPoint);
		}
	}

	/// <summary>
	/// Respawns the player passed in. Determines if the player is a target or a real player
	/// </summary>
	/// <param name="player">Player.</param>
	public void Respawn(GameObject player)
	{
		if (player == null)
		{
			return;
		}

		Transform spawnPoint = null;

		// Real players get team-weighted spawns; targets and anything else pick a random target or
		// neutral point.
		switch (player.tag)
		{
			case "Player":
				SpawnPlayer(player, false);
				return;
			case "Target":
				// Throws when no target spawns are set, since Range(0, 0) returns 0 and the list
				// is empty.
				spawnPoint = _targetSpawnPoints[UnityEngine.Random.Range(0, _targetSpawnPoints.Count)];
				break;
			default:
				// Needs a non-empty team 0 entry; SetPlayerSpawns may have replaced it, and then no
				// spawn point is picked.
				if (_playerSpawnPoints.ContainsKey(0) && _playerSpawnPoints[0].Count > 0)
					spawnPoint = _playerSpawnPoints[0][UnityEngine.Random.Range(0, _playerSpawnPoints[0].Count)].transform;
				break;
		}

		if (spawnPoint != null)
		{
			SpawnPlayer(player, spawnPoint);
		}
	}

	/// <summary>
	/// Initializes and Spawns the enemy game object. This can be slightly different than spawning other game objects so there are more calls prefixed by Spawn
	/// </summary>
	/// <returns>The enemy.</returns>
	/// <param name="enemyProfile">Enemy profile.</param>
	public GameObject SpawnEnemy(ChampionProfile enemyProfile, int level = 0)
	{
		if (enemyProfile != null && _enemySpawnPoints != null && _enemySpawnPoints.Count > 0)
		{
			Transform spawnPoint = _enemySpawnPoints[UnityEngine.Random.Range(0, _enemySpawnPoints.Count)];
			GameObject enemy = GameObjectManager.Instance.CreateEnemy(enemyProfile, level, spawnPoint.position, spawnPoint.rotation);
			if (enemy != null)
			{
				InitializeEnemy(enemy);
			}
			return enemy;
		}
		return null;
	}

	/// <summary>
	/// Spawns the enemies have the spawn points defined.
	/// </summary>
	/// <returns>The enemy.</returns>
	/// <param name="enemyProfile">Enemy profile.</param>
	/// <param name="pos">Position</param>
	/// <param name="rot">Rotation.</param>
	public GameObject SpawnEnemy(ChampionProfile enemyProfile, Vector3 pos, Quaternion rot)
	{
		if (enemyProfile != null)
		{
			// Always spawns at level 1 and, unlike the overload above, calls InitializeEnemy even
			// when creation returns null.
			GameObject enemy = GameObjectManager.Instance.CreateEnemy(enemyProfile, 1, pos, rot);
			InitializeEnemy(enemy);
			return enemy;
		}
		return null;
	}

	/// <summary>
	/// Spawns the enemy at path specified by the Level Path
	/// </summary>
	/// <param name="enemyPrefab">Enemy prefab.</param>
	/// <param name="path">Path.</param>
	public void SpawnEnemyAtPath(GameObject enemyPrefab, LevelPath path)
	{
		GameObject enemy = GameObjectManager.Instance.CreateObject(PATH_TO_CHARACTERS + enemyPrefab.name, path.StartingPoint.position, path.StartingPoint.rotation);
		// The suffix is the tracked count, so names stay distinct only while no enemy is removed
		// from the list.
		enemy.name = enemyPrefab.name + " " + _spawnedEnemies.Count;
		_spawnedEnemies.Add(enemy);

		var health = enemy.GetComponent<Health>();
		if (health != null && _enemyDiedCallback != null)
		{
			// Enemies created here are tracked and their death handler attached just as in
			// InitializeEnemy.
			health.OnDeath += _enemyDiedCallback;
		}

		var pathing = enemy.GetComponent<SimplePathing>();
		if (pathing != null)
		{
			pathing.Path = path;
		}
	}

	/// <summary>
	/// Finds the player spawn point to spawn the player. The player spawns attached to their team, unless the team doesn't have a spawn point,
	/// so then the players are switched to Red or Blue.
	/// </summary>
	/// <returns>The player spawn point.</returns>
	/// <param name="playerPhotonView">Player photon view.</param>
	/// <param name="forceTeamSpawn">If set to <c>true</c> force team spawn.</param>
	private Transform FindPlayerSpawnPoint(PhotonView playerPhotonView, bool forceTeamSpawn)
	{


		if (playerPhotonView == null)
		{
			TeamSpawn spawnpoint0;
			if (_playerSpawnPoints.ContainsKey(0) && _playerSpawnPoints[0].Count > 0 )
			{
				 spawnpoint0 = _playerSpawnPoints[0][UnityEngine.Random.Range(0, _playerSpawnPoints[0].Count)];
				 return spawnpoint0.transform;
			}else{
				Logger.Debug("failed to find player spawn");
				return null;
			}
			
    
			
		}

		// Reseeds Unity's shared random generator from the clock, which changes every later random
		// draw in the game.
		UnityEngine.Random.seed = (int)DateTime.Now.Ticks;

		Team team = BBLGameManager.Instance.GetPlayerTeam(playerPhotonView.ownerId);
		Dictionary<TeamSpawn, float> teamSpawnWeights = new Dictionary<TeamSpawn, float>();
		if (team != null)
		{
			int teamID = team.TeamId;
			if (_playerSpawnPoints.ContainsKey(teamID))
			{
				// On a first spawn, any point of the player's team is picked at random, with no
				// scoring by enemy distance.
				if (forceTeamSpawn)
				{
					TeamSpawn teampoints = _playerSpawnPoints[teamID][UnityEngine.Random.Range(0, _playerSpawnPoints[teamID].Count)];
                	return teampoints.transform;
				}

				foreach (TeamSpawn spawnPoint in _playerSpawnPoints[teamID])
				{
					float avePoints = GetSpawnPointActionPoints(spawnPoint, teamID);
					// Each team and neutral point is scored by enemy players in its action range;
					// -1 marks an enemy too close.
					teamSpawnWeights.Add(spawnPoint, avePoints);
				}
			}
			else
			{
				// With no spawns for this team, a random neutral team 0 point is used, with no
				// scoring.
				if (_playerSpawnPoints.ContainsKey(0) && _playerSpawnPoints[0].Count > 0)
				{
					Logger.Warning("SpawningManager, FindPlayerSpawnPoint(PhotonView, bool) no team spawn point found. Using defaults");
					TeamSpawn spawnPoints = _playerSpawnPoints[0][UnityEngine.Random.Range(0, _playerSpawnPoints[0].Count)];
                	return spawnPoints.transform;
				}

				Logger.Error("No Player SpawnPoints, this is bad!");
				return null;
			}

			if (_playerSpawnPoints.ContainsKey(NEUTRAL_SPAWN_POINT_TEAM))
			{
				foreach (TeamSpawn spawnPoint in _playerSpawnPoints[NEUTRAL_SPAWN_POINT_TEAM])
				{
					teamSpawnWeights.Add(spawnPoint, GetSpawnPointActionPoints(spawnPoint, teamID));
				}
			}
		}
		else
		{
			Logger.Debug("player not in a team");
			// Adds nothing if team 0 was removed by SetPlayerSpawns; all team 0 points weigh 0, so they
			// tie and one is picked at random.
			if (_playerSpawnPoints.ContainsKey(0))
			foreach (TeamSpawn spawnPoint in _playerSpawnPoints[0])
			{
				teamSpawnWeights.Add(spawnPoint, 0);
			}
		}

		TeamSpawn selectedSpawnNode = null;
		List<TeamSpawn> selectedSpawnNodes = new List<TeamSpawn>();
		// Keeps every point sharing the highest score; e.g. scores {-1, 2, 2, 0} leave the two
		// points scoring 2 for the random pick.
		foreach (KeyValuePair<TeamSpawn, float> entry in teamSpawnWeights)
		{
			if (selectedSpawnNode == null)
			{
				selectedSpawnNodes.Add(entry.Key);
				selectedSpawnNode = entry.Key;
			}
			else if (teamSpawnWeights[entry.Key] > teamSpawnWeights[selectedSpawnNode])
			{
				selectedSpawnNodes.Clear();

				selectedSpawnNode = entry.Key;
				selectedSpawnNodes.Add(entry.Key);
			}
			else if (teamSpawnWeights[selectedSpawnNode] == teamSpawnWeights[entry.Key])
			{
				selectedSpawnNodes.Add(entry.Key);
			}
		}

		if (selectedSpawnNodes.Count > 0)
		{
			selectedSpawnNode = selectedSpawnNodes[UnityEngine.Random.Range(0, selectedSpawnNodes.Count)];
		}

		// Returns null when no points were scored, e.g. a team that has only neutral spawn points left
		// to add.
		return selectedSpawnNode != null ? selectedSpawnNode.transform : null;
	}

	/// <summary>
	/// Gets the number of action points for the specified spawn point. This is an indication of the number players within the action range of the spawn point
	/// </summary>
	/// <returns>The spawn point action points.</returns>
	/// <param name="spawnPoint">Spawn point.</param>
	/// <param name="teamID">Team ID.</param>
	private float GetSpawnPointActionPoints(TeamSpawn spawnPoint, int teamID)
	{
		//find the spawning team
		Team spawningTeam = BBLGameManager.Instance.GetTeam(teamID);
		float numPointsWithinActionRange = 0;
		GameObject playerGameObject = null;
		Identification playerID = null;
		foreach (KeyValuePair<int, Team> entry in BBLGameManager.Instance.Teams)
		{
			// Only players on other teams count; teammates never block or raise a point's score.
			if (entry.Value != spawningTeam)
			{
				foreach (PhotonPlayer teammate in entry.Value.Teammates)
				{
					playerID = IdManager.Instance.GetPlayerId(teammate.ID);
					if (playerID != null && GameObjectManager.Instance.Players.ContainsKey(playerID.UniqueId))
					{
						playerGameObject = GameObjectManager.Instance.Players[playerID.UniqueId];
						if (playerGameObject == null)
						{
							continue;
						}

						var health = playerGameObject.GetComponent<Health>();
						if (health != null && !health.IsAlive)
						{
							continue;
						}

						float distanceFromPoint = (spawnPoint.transform.position - playerGameObject.transform.position).magnitude;

						// ActionRange.x is the exclusion radius and y the counting radius; e.g.
						// x=5, y=20: an enemy at 3 gives -1, one at 10 adds 1.
						if (distanceFromPoint < spawnPoint.ActionRange.x)
						{
							// Returning at once ranks this point below all others no matter how
							// many enemies were counted earlier.
							return -1;
						}
						else if (distanceFromPoint < spawnPoint.ActionRange.y)
						{
							numPointsWithinActionRange += 1f;
						}
					}

					playerID = null;
					playerGameObject = null;
				}
			}
		}

		return numPointsWithinActionRange;
	}

	/// <summary>
	/// Handles the player death event and removes the game object from the Spawning manager
	/// </summary>
	/// <param name="info">Info.</param>
	private void HandleEnemyDied(DamageInfo info)
	{
		// Enemies are scene objects of IdManager (AIInput.Start), named by the damage's victim id.
		Identification victim = IdManager.Instance.GetId(info.VictimId);
		var playerGO = victim != null ? victim.OwnerGameObject : null;
		if (playerGO != null)
		{
			_spawnedEnemies.Remove(playerGO);
		}
		else
		{
			Debug.LogWarning("Dead enemy is null in Spawning Manager");
		}
	}

	/// <summary>
	/// Initializes the enemy and sets their event handlers
	/// </summary>
	/// <param name="enemyGameObject">Enemy game object.</param>
	private void InitializeEnemy(GameObject enemyGameObject)
	{
		if (enemyGameObject != null)
		{
			// The suffix is the tracked count before adding, e.g. the third enemy gets "2" after
			// its prefab name.
			enemyGameObject.name = enemyGameObject.name + _spawnedEnemies.Count;
			_spawnedEnemies.Add(enemyGameObject);

            var health = enemyGameObject.GetComponent<Health>();
			// _enemyDiedCallback always holds HandleEnemyDied after Awake, so every enemy with
			// Health reports its death here.
			if (health != null && _enemyDiedCallback != null)
			{
				health.OnDeath += _enemyDiedCallback;
			}
		}
	}
	#endregion
}
