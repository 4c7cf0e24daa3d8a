using System;
using System.Collections;
using System.Collections.Generic;

using ObmeLor.Common;

using UnityEngine;

/// <summary>
/// Spawns random enemy profiles at random spawn points on a random interval until the amount is
/// reached, spawning is cleared, or no usable point remains.
/// </summary>
public class Spawner : MonoBehaviour
{
	#region Event Handlers
	public event Action<Spawner> OnFinishedSpawning
	{
		add { _onFinishedSpawning += value; }
		remove { _onFinishedSpawning -= value; }
	}
	
	public event Action<SpawnPoint> OnSpawnPointStart
	{
		add { _onSpawnPointStart += value; }
		remove { _onSpawnPointStart -= value; }
	}
	
	#endregion
	
	#region Private Members
	private Action<GameObject> _initializeEnemy;
	private List<ChampionProfile> _enemyProfile;
	private Action<Spawner> _onFinishedSpawning;
	private int _spawnedEnemyCount;
	private Action<SpawnPoint> _onSpawnPointStart;
	
	#endregion


	#region Public Properties

	/// <summary>
	/// Gets the spawn amount.
	/// </summary>
	/// <value>The amount.</value>
	public int Amount { get; private set; }

	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="Spawner"/> is spawning.
	/// </summary>
	/// <value><c>true</c> if spawning; otherwise, <c>false</c>.</value>
	public bool Spawning { get; set; }
	
	/// <summary>
	/// Gets or sets the spawn points.
	/// </summary>
	/// <value>The spawn points.</value>
	public List<Transform> SpawnPoints { get; set; }
	
	/// <summary>
	/// Gets or sets the minimum spawn time.
	/// </summary>
	/// <value>The minimum spawn time.</value>
	public float MinimumSpawnTime { get; set; }
	
	/// <summary>
	/// Gets or sets the maximum spawn time.
	/// </summary>
	/// <value>The maximum spawn time.</value>
	public float MaximumSpawnTime { get; set; }
	
	#endregion
	
	
	#region Public Functions

	/// <summary>
	/// Spawns the random enemies.
	/// </summary>
	/// <param name="enemyProfiles">Enemy profiles.</param>
	/// <param name="spawnPoints">Spawn points.</param>
	/// <param name="minimumSpawnTime">Minimum spawn time.</param>
	/// <param name="maximumSpawnTime">Maximum spawn time.</param>
	/// <param name="amount">Amount.</param>
	/// <param name="initializeEnemy">Initialize enemy.</param>
	public void SpawnRandomEnemies(List<ChampionProfile> enemyProfiles,
									List<Transform> spawnPoints,
									float minimumSpawnTime,
									float maximumSpawnTime,
									int amount,
									Action<GameObject> initializeEnemy)
	{
		// Set the initialize enemy callback
		_initializeEnemy = initializeEnemy;
		
		// Set the enemy profiles
		_enemyProfile = enemyProfiles;

		// Create a new spawn points list
		SpawnPoints = new List<Transform>(spawnPoints);
		
		// Set the minimum and maximum spawn times
		MinimumSpawnTime = minimumSpawnTime;
		// Random.Range on floats is inclusive on both ends, so equal minimum and maximum give a
		// fixed interval.
		MaximumSpawnTime = maximumSpawnTime;
		
		// Set the spawn amount
		Amount = amount;

		// Reset the spawned count for this run
		_spawnedEnemyCount = 0;

		// Start the spawning coroutine
		StartCoroutine(SpawnRandomEnemiesRoutine());
	}
	
	#endregion
	
	
	#region Utility Coroutines
	
	/// <summary>
	/// Spawns the enemies.
	/// </summary>
	/// <returns>The enemies.</returns>
	private IEnumerator SpawnRandomEnemiesRoutine()
	{
		// Wait for a few seconds because the Spawners are at 0,0,0 when the items first instantiated
		yield return new WaitForSeconds(5f);
		
		// Set the spawning flag
		Spawning = true;
		
		// Spawn items for the spawn time
		while(Spawning && 
		      ((Amount < 0) || (_spawnedEnemyCount < Amount)))
		{
			// Seed the random algorithm
			UnityEngine.Random.seed = (int)DateTime.Now.Ticks;
			
			// Check that spawning is allowed
			if(SpawningManager.Instance.SpawnedEnemyCount < SpawningManager.Instance.EnemyCountLimit)
			{
				// Check that we have a spawn point
				if(SpawnPoints.Count > 0)
				{
					// Get a random spawn point location
					var spawnPointTransform = SpawnPoints[UnityEngine.Random.Range(0, SpawnPoints.Count)];
					// A destroyed or null entry is dropped from the list and another point is tried.
					if(spawnPointTransform != null)
					{
						// Check for a spawn point component
						var spawnPointComponent = spawnPointTransform.GetComponent<SpawnPoint>();
						// With a SpawnPoint component the enemy appears only after that point's
						// delay, so _spawnedEnemyCount lags and the loop may queue extra spawns
						// before the count catches up.
						if(spawnPointComponent != null)
						{
							// Check for a callback
							if(_onSpawnPointStart != null)
							{
								// Start tracking the spawn point
								_onSpawnPointStart(spawnPointComponent);
							}
							
							// Play the spawn animation for the point
							spawnPointComponent.Spawn(SpawnEnemy);
						}
						else
						{
							// Spawn the enemy at the location
							SpawnEnemy(spawnPointTransform);
						}
					}
					else
					{
						// Drop the unusable point and try again
						SpawnPoints.RemoveAll(p => p == null);
						continue;
					}
				}
				else
				{
					// Break out of the loop
					break;
				}
			}
			
			// Wait for the default spawn time
			yield return new WaitForSeconds(UnityEngine.Random.Range(MinimumSpawnTime, MaximumSpawnTime));
		}
		
		// Set the spawning flag
		Spawning = false;

		// Check for a listener
		if(_onFinishedSpawning != null)
		{
			// We have finished spawning
			_onFinishedSpawning(this);
		}
	}

	/// <summary>
	/// Spawns the enemy.
	/// </summary>
	/// <param name="spawnPoint">Spawn point.</param>
	private void SpawnEnemy(Transform spawnPoint)
	{
		// Validate number of enemies
		if(_enemyProfile != null && 
			_enemyProfile.Count > 0)
		{
			// Get a random enemy
			var enemy = _enemyProfile[UnityEngine.Random.Range (0, _enemyProfile.Count)];
			
			// Spawn the enemy
			var enemyGO = GameObjectManager.Instance.CreateEnemy(enemy, 
			                                                     UnityEngine.Random.Range(0, 20),
			                                                     spawnPoint.position,
			                                                     spawnPoint.rotation);
			
			// Check for item initialization
			if(_initializeEnemy != null)
			{
				// Called after creation so the caller can configure the new enemy before it is
				// counted.
				_initializeEnemy(enemyGO);
			}

			// Increment the count
			_spawnedEnemyCount++;
		}
		else
		{
			// With no profiles nothing is counted, so a positive Amount is never reached and the
			// loop continues until stopped.
			Logger.Debug("Spawner: No enemies to spawn.");
		}
	}
	
	#endregion
}
