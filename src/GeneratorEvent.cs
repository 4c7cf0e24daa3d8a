using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// An event spawner that summons two groups of enemies until destroyed
/// </summary>
public class GeneratorEvent : EventBase
{
	#region Static Variables
	// Seconds before the generator is destroyed after death
	private const float DELAYED_DESTROY_DURATION = 4.0f;
	
	// Name of destroy generator rpc function
	private const string DESTROY_GENERATOR_RPC = "DestroyGenerator";
	
	// Name of play leave animation RPC function
	private const string PLAY_LEAVE_ANIMATION_RPC = "PlayLeaveAnimation";

	// Name of play spawn routine RPC function
	private const string PLAY_SPAWN_ROUTINE_RPC = "PlaySpawnRoutine";
	#endregion


	#region Serialize Variables
	// Seconds before the generator does a leave animation and destroys itself
	[SerializeField]
	private float _maximumTimeAlive = 45;
	#endregion


	#region Private Variables
	// List of colliders that should be enabled during spawn and disabled while retreating
	[SerializeField]
	private Collider[] _physicsColliders;
	
	// Spawner that produces the important enemies
	private Spawner _bigSpawner;
	
	// Spawner that produces the regular enemies
	private Spawner _smallSpawner;
	/// <summary>
	/// Cached so RPCs and the leave path can still test and destroy the object after teardown has
	/// begun.
	/// </summary>
	private GameObject _gameObject;

	/// <summary>
	/// Set once leaving starts so the timeout and the finished-spawning path never trigger the
	/// leave sequence twice.
	/// </summary>
	private bool _leaving;
	#endregion


	/// <summary>
	/// Unity3D Awake method for one time initializations
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		_gameObject = gameObject;

        // Unsubscribed in OnDestroy; a handler left on the singleton would keep firing on a
        // destroyed generator.
        PhotonConnectionManager.Instance.OnMasterClientSwitchedEvent += HandleOnMasterClientSwitchedEvent;
	}

    private void HandleOnMasterClientSwitchedEvent(PhotonPlayer obj)
    {
        // The spawners live only on the old master, so a host change ends the generator locally
        // rather than leaving it spawning nothing.
        PlayLeaveAnimation();
    }


	/// <summary>
	/// Called before an event spawns its parts 
	/// </summary>
	protected override void EventSetup()
	{
		// Only the master client spawns enemies; other clients only see parts and animations
		// through RPCs.
		if (!PhotonNetwork.isMasterClient)
		{
			return;
		}

		// Get Profiles from ProfileManager.
		List<ChampionProfile> enemyProfiles = new List<ChampionProfile>();
		foreach (string profileLabel in Profile.SmallEnemies)
		{
			ChampionProfile championProfile = ProfileManager.Instance.GetEnemyProfile(profileLabel);

			if (championProfile != null)
			{
				enemyProfiles.Add(championProfile);
			}
		}
		
		// Only living parts feed the small spawner, so dead parts never spawn enemies.
		List<Transform> spawners = new List<Transform>();
		foreach( var eventPart in _eventParts )
		{
			if( eventPart.IsAlive )
				spawners.Add( eventPart.SpawnPoint.transform );
		}
		
		// Start Spawning with those Profiles, and remember the created Spawner.
		_smallSpawner = SpawningManager.Instance.StartSpawningRandomEnemies(enemyProfiles, Profile.SmallMinimumSpawnTime, 
		                                                                    Profile.SmallMaximumSpawnTime, Profile.SmallEnemyAmount, spawners);
		if (_smallSpawner != null)
		{
			_smallSpawner.OnFinishedSpawning += OnFinishedSpawning;
			_smallSpawner.OnSpawnPointStart += HandleOnSpawnPointStart;
		}

		// now the big ones
		// Get Profiles from ProfileManager.
		List<ChampionProfile> bigEnemyProfiles = new List<ChampionProfile>();
		foreach (string profileLabel in Profile.BigEnemies)
		{
			ChampionProfile championProfile = ProfileManager.Instance.GetEnemyProfile(profileLabel);

			if (championProfile != null)
			{
				bigEnemyProfiles.Add(championProfile);
			}
		}

		// Big enemies spawn only from the main part and use the small spawn-time range, not a
		// separate big one.
		if (_mainPart.IsAlive)
		{
			// Start Spawning with those Profiles, and remember the created Spawner.
			_bigSpawner = SpawningManager.Instance.StartSpawningRandomEnemies(bigEnemyProfiles, Profile.SmallMinimumSpawnTime, 
		    	                                                              Profile.SmallMaximumSpawnTime, Profile.BigEnemyAmount,
		                                                                  new List<Transform>{_mainPart.SpawnPoint.transform});

			if( _bigSpawner != null )
			{
				_bigSpawner.OnFinishedSpawning += OnFinishedSpawning;
				_bigSpawner.OnSpawnPointStart += HandleOnSpawnPointStart;
			}
		}

		// A sustained event stays until destroyed; otherwise it leaves after _maximumTimeAlive
		// seconds.
		if (!_sustainEvent)
		{
			StartCoroutine(LeaveRoutine());
		}
	}

	/// <summary>
	/// Handle for when a spawn point starts spawning something
	/// </summary>
	private void HandleOnSpawnPointStart(SpawnPoint spawnPoint)
	{
		int partId = -1;
		foreach (EventPart part in _eventParts)
		{
			if (part.SpawnPoint == spawnPoint)
			{
				partId = part.PartId;
				break;
			}
		}

		// The main part is checked after the list, so it wins if it shares a spawn point with
		// another part.
		if (_mainPart.SpawnPoint == spawnPoint)
		{
			partId = _mainPart.PartId;
		}

		// -1 means the spawn point belongs to no part of this event, so no animation is sent.
		if (partId > -1)
		{
			_photonView.RPC(PLAY_PART_ANIMATION_RPC, PhotonTargets.Others, partId, (int)Enums.AnimationType.Spawn);
		}
	}

	/// <summary>
	/// Continues until the generator meets its end and destroys itself
	/// </summary>
	private IEnumerator LeaveRoutine()
	{
		yield return new WaitForSeconds(_maximumTimeAlive);

		if (!_leaving)
		{
			PlayLeaveAnimation();
			_photonView.RPC(PLAY_LEAVE_ANIMATION_RPC, PhotonTargets.Others);
		}
	}
	
	/// <summary>
	/// Handles when any part is destroyed
	/// </summary>
	/// <param name="part">The part that was destroyed</param>
	/// <param name="attackerId">Id of the attacker that destroyed the part</param>
	/// <remarks>Page 10 on event</remarks>
	protected override void HandleOnDeath(EventPart part, int attackerId)
	{
		// Base handling runs only on the master, while challenge points below are awarded on every
		// client for its local attacker.
		if (PhotonNetwork.isMasterClient)
		{
			base.HandleOnDeath(part, attackerId);
		}

		if (part == _mainPart)
		{
			if (PhotonNetwork.isMasterClient && _bigSpawner != null)
			{
				// Removing the spawn point stops the spawner using the dead part's location.
				_bigSpawner.SpawnPoints.Remove(_mainPart.SpawnPoint.transform);
			}
			
			// Each client awards points only to itself, by matching the attacker's network id to
			// the local player.
			if (BBLGameManager.Instance.CurrentGameModeType == Enums.GameModeType.WeeklyChallenge &&
			    PhotonNetwork.player.ID == IdManager.Instance.GetPlayerNetworkId(attackerId))
			{
				BBLGameManager.Instance.AwardChallengePoints(Profile.LargePartChallengePoints);
			}
		}
		else
		{
			if (PhotonNetwork.isMasterClient && _smallSpawner != null)
			{
				_smallSpawner.SpawnPoints.Remove(part.SpawnPoint.transform);
			}

			if (BBLGameManager.Instance.CurrentGameModeType == Enums.GameModeType.WeeklyChallenge &&
			    PhotonNetwork.player.ID == IdManager.Instance.GetPlayerNetworkId(attackerId))
			{
				BBLGameManager.Instance.AwardChallengePoints(Profile.SmallPartChallengePoints);
			}
		}

		if (PhotonNetwork.isMasterClient)
		{
			// The generator is dead only when the main part and every other part are down.
			if (!_mainPart.IsAlive)
			{
				_isDead = true;

				foreach (EventPart eventPart in _eventParts)
				{
					if (eventPart.IsAlive)
					{
						_isDead = false;
						break;
					}
				}

				if (_isDead)
				{
					DestroyGenerator();
					// Destroyed locally first, then on the other clients through the RPC.
					_photonView.RPC(DESTROY_GENERATOR_RPC, PhotonTargets.Others);
				}
			}

			if (_photonView != null)
			{
				_photonView.RPC(PLAY_PART_ANIMATION_RPC, PhotonTargets.Others, part.PartId, (int)Enums.AnimationType.Damage);
			}
		}
	}
	
	/// <summary>
	/// Handles when any part is damaged
	/// </summary>
	/// <param name="part">The part that was damaged</param>
	protected override void HandleOnDamage(EventPart part)
	{
	}
	
	/// <summary>
	/// Disables all gameplay colliders, so it can't hurt players/they can't shoot at it
	/// </summary>
	protected override void DisablePhysics()
	{
		if (_physicsColliders != null)
		{
			foreach (Collider collider in _physicsColliders)
			{
				collider.enabled = false;
			}
		}
	}

	/// <summary>
	/// Enables all gameplay colliders, so it can hurt players/they can shoot at it
	/// </summary>
	protected override void EnablePhysics()
	{
		if (_physicsColliders != null)
		{
			foreach (Collider collider in _physicsColliders)
			{
				collider.enabled = true;
			}
		}
	}
	
	/// <summary>
	/// Handles when the spawner is finished or starts spawning
	/// </summary>
	/// <param name="spawner">Spawner that's executing</param>
	private void OnFinishedSpawning(Spawner spawner)
	{
		// If every part is already dead the death path has handled teardown, so leaving is
		// skipped.
		_isDead = true;

		if (_mainPart.IsAlive)
		{
			_isDead = false;
		}

		foreach (EventPart eventPart in _eventParts)
		{
			if (eventPart.IsAlive)
			{
				_isDead = false;
			}
		}

		if (_isDead)
		{
			return;
		}

		// Leaving waits until both spawners exist and have stopped; if either spawner is null this
		// path never leaves.
		if (!_sustainEvent && _bigSpawner != null && !_bigSpawner.Spawning && _smallSpawner != null && !_smallSpawner.Spawning && !_leaving)
		{
			PlayLeaveAnimation();
			_photonView.RPC(PLAY_LEAVE_ANIMATION_RPC, PhotonTargets.Others);
		}
	}

    private void OnDestroy()
    {
        PhotonConnectionManager.Instance.OnMasterClientSwitchedEvent -= HandleOnMasterClientSwitchedEvent;
    }


	#region RPC Functions
	/// <summary>
	/// Spawns at the spawn point of the part with the given id
	/// </summary>
	/// <param name="partId">ID of the part playing the spawn animation</param>
	[PunRPC]
	private void PlaySpawnRoutine(int partId)
	{
		// Part id 0 is the main part; other ids are 1-based indices into _eventParts, so id 3 maps
		// to _eventParts[2].
		if (partId == 0)
		{
			_mainPart.SpawnPoint.Spawn(null);
		}
		else
		{
			_eventParts[partId - 1].SpawnPoint.Spawn(null);
		}
	}
	
	/// <summary>
	/// Destroys the generator previous to leaving (in case the host of it disconnects)
	/// </summary>
	[PunRPC]
	private void DestroyGenerator()
	{
		GameObjectManager.Instance.DestroyGameObject(_gameObject, DELAYED_DESTROY_DURATION);

		if (_eventDeath != null)
		{
			_eventDeath(_gameObject);
		}
	}
	
	/// <summary>
	/// Stops spawning, plays the leave animation and destroys the generator
	/// </summary>
	[PunRPC]
	private void PlayLeaveAnimation()
	{
		// Spawners are stopped before the null check so spawning ends even if the object is
		// already gone.
		if (_smallSpawner != null)
		{
			_smallSpawner.Spawning = false;
		}
		
		if (_bigSpawner != null)
		{
			_bigSpawner.Spawning = false;
		}

		_leaving = true;

		// The object may already be destroyed when the RPC arrives, so animation and teardown are
		// skipped.
		if( _gameObject == null )
			return;

		if (_mainPart != null && _mainPart.IsAlive)
		{
			_mainPart.PlayAnimation(Enums.AnimationType.DeathAux);
		}

		DisablePhysics();
		
		foreach (EventPart part in _eventParts)
		{
			if (part != null && part.IsAlive)
			{
				part.PlayAnimation(Enums.AnimationType.DeathAux);
			}
		}

		// The delay leaves time for the leave animation before the object is removed.
		GameObjectManager.Instance.DestroyGameObject(_gameObject, DELAYED_DESTROY_DURATION);

		if (_eventDeath != null)
		{
			_eventDeath(_gameObject);
		}
	}
	#endregion
}
