/*
 * Runs a networked enemy through a delegate state machine: ChangeState sets State and stores a
 * per-frame method in StateMethod, which Update calls after copying the modified movement speed
 * into the NavMeshAgent. Entering Spawning starts a coroutine that repeatedly picks the closest
 * reachable, living, visible player and switches between Patrolling and RunningForward.
 * RunningForward chases until melee range, and Firing then deals damage on a cooldown. The owning
 * client streams state, position, rotation and velocity, and remote copies warp to them. Targets
 * and patrol points go out as RPCs, and are applied directly in offline mode.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// This is the base class for all AI artificial intelligence inputs.
/// </summary>
[RequireComponent(typeof(AnimationComponent))]
[RequireComponent(typeof(Health))]
[RequireComponent(typeof(NavMeshAgent))]
[RequireComponent(typeof(PhotonView))]
[RequireComponent(typeof(AudioComponent))]
public class AIInput : Photon.MonoBehaviour
{
	/// <summary>
	/// Placeholders are filled in order by ComponentNotFoundError: function name, component name,
	/// game object name.
	/// </summary>
	protected const string COMPONENT_NOT_FOUND = "AIInput.cs, {0}, {1} not found on {2}";
	/// <summary>
	/// Awake also uses this value as the starting jump delay in _secondsUntilJumping.
	/// </summary>
	protected const float TIME_UNTIL_DESTROY = 3.0f; // Length of time before object is destroyed after death
	protected const float FLICKER_THRESHOLD = 1.0f; // Length of time the AI is invisible before death
	/// <summary>
	/// Photon resolves RPCs by method name, so this string must match SetPathPoint exactly.
	/// </summary>
	protected const string SET_PATH_POINT_RPC = "SetPathPoint";

	#region Protected Fields
	#region Serialized Members

	/// <summary>
	/// Each serialized component reference may be left empty in the inspector; Awake then falls
	/// back to GetComponent on the same object.
	/// </summary>
	[SerializeField]
	protected NavMeshAgent _navMeshAgent = null;

	[SerializeField]
	protected Health _health = null;

	[SerializeField]
	protected AnimationComponent _animationComponent = null;

	[SerializeField]
	protected AudioComponent _audioComponent = null;

	[SerializeField]
	protected PhotonView _photonView = null;

	[SerializeField]
	protected float _fireRange = 14; // Range at which AI start shooting

	/// <summary>
	/// Distances are compared with a strict less-than, so a target exactly at this range is still
	/// chased rather than attacked.
	/// </summary>
	[SerializeField]
	protected float _meleeRange = 3; // Range at which AI start to melee attack

	/// <summary>
	/// Sent as DamageAmount in each melee hit, which FiringState lands at most once per
	/// _timeToAttack seconds.
	/// </summary>
	[SerializeField]
	protected float _damage = 100f; // Melee attack damage

	/// <summary>
	/// Radius of the random horizontal offset used by PatrollingState; the vertical part is zeroed,
	/// so new points stay at the current height.
	/// </summary>
	[SerializeField]
	protected float _rangeToWander = 20;

	[SerializeField]
	protected float _findClosestTargetInterval = 1.0f;

	/// <summary>
	/// Training targets start in a random training state, give no kill rewards, and are reset
	/// rather than destroyed when they die.
	/// </summary>
	[SerializeField]
	protected bool _isTrainingModeTarget;

	#endregion

	// Delegates, key to State Management design pattern used in AIInput.cs
	protected delegate void StateDelegate();
	/// <summary>
	/// Null means no behaviour runs each frame, which is the case in the None state.
	/// </summary>
	protected StateDelegate StateMethod;

	/// <summary>
	/// The target object and its Player component are set together by FindClosestTarget or the
	/// SetTarget RPC, and RunningForwardState clears them together.
	/// </summary>
	protected Player _targetPlayerComponent;
	protected GameObject _target;
	/// <summary>
	/// Idle and attack intervals are compared against Time.time; Awake sets them to 5 and 2
	/// seconds.
	/// </summary>
	protected float _timeToIdle;
	protected float _lastIdleTime;
	protected float _timeToAttack;
	protected float _lastAttackTime;
	protected bool _findingClosestTarget;
	/// <summary>
	/// BackAndForth stores the start position under key 0 and this offset point under key 1, and
	/// _nextWaypointId bounces between them.
	/// </summary>
	protected Vector3 _backAndForthWaypoint;
	protected Dictionary<int, Vector3> _waypoints;
	protected int _nextWaypointId;
	/// <summary>
	/// Counts down in JumpingState and is refilled to _secondsUntilJumping after each jump or a
	/// training-target death.
	/// </summary>
	protected float _jumpingDelayTimer;
	protected float _secondsUntilJumping;
	protected bool _isGrounded;
	protected List<Enums.PlayerStateType> _trainingModePlayerStates;
	protected Vector3 _nextPatrollingDestination;
	protected Identification _identification;
	/// <summary>
	/// Update pushes ModifiedValue into the agent every frame, so writing the agent's speed
	/// directly lasts only until the next frame.
	/// </summary>
	protected ModifiableAttribute _movementSpeed;
	protected ChampionProfile _playerProfile;
	protected int _challengePoints;

	/// <summary>
	/// Previous frame's position, used by FollowingPathState to face the direction of travel.
	/// </summary>
	protected Vector3 _lastPosition;
	/// <summary>
	/// True while an iTween path drives the object; Start then skips entering an initial state, and
	/// Dead turns it off.
	/// </summary>
	private bool _followiTween;

	#endregion // Protected Fields

	public Enums.PlayerStateType State { get; set; }

	public int Level { get; set; }

	public int ChallengePoints { get { return _challengePoints; } }

	public bool IsTrainingModeTarget { get { return _isTrainingModeTarget; } }

	/// <summary>
	/// Caches components, sets defaults and subscribes to health and master-client events before
	/// any Start runs.
	/// </summary>
	private void Awake()
	{
		_lastPosition = Vector3.zero;
		_health = _health != null ? _health : GetComponent<Health>();
		_photonView = _photonView != null ? _photonView : GetComponent<PhotonView>();
		_navMeshAgent = _navMeshAgent != null ? _navMeshAgent : GetComponent<NavMeshAgent>();
		_audioComponent = _audioComponent != null ? _audioComponent : GetComponent<AudioComponent>();
		_animationComponent = _animationComponent != null ? _animationComponent : GetComponent<AnimationComponent>();

		// Default Values
		_findingClosestTarget = true;
		_waypoints = new Dictionary<int, Vector3>();
		_nextWaypointId = 0;
		_secondsUntilJumping = TIME_UNTIL_DESTROY;
		_isGrounded = true;
		_timeToAttack = 2.0f;
		_timeToIdle = 5.0f;
		_jumpingDelayTimer = _secondsUntilJumping;
		_movementSpeed = new ModifiableAttribute(0f);
		_trainingModePlayerStates = new List<Enums.PlayerStateType>() {
			Enums.PlayerStateType.BackAndForth,
			Enums.PlayerStateType.Idle,
			Enums.PlayerStateType.Jumping,
			Enums.PlayerStateType.Patrolling,
		};

		if (_navMeshAgent == null)
		{
			ComponentNotFoundError("Awake()", "NavMeshAgent", gameObject.name);
		}

		if (_health == null)
		{
			ComponentNotFoundError("Awake()", "Health", gameObject.name);
		}

		if (_animationComponent == null)
		{
			ComponentNotFoundError("Awake()", "AnimationComponent", gameObject.name);
		}

		if (_audioComponent == null)
		{
			ComponentNotFoundError("Awake()", "AudioComponent", gameObject.name);
		}

		// The master-client subscription is on a long-lived singleton and is removed in OnDestroy.
		_health.OnDamage += HandleHealthOnDamage;
		_health.OnDeath += Dead;
		PhotonConnectionManager.Instance.OnMasterClientSwitchedEvent += MasterClientSwitched;
	}

	/// <summary>
	/// The damage sound plays only while Health still reports alive, so no damage sound accompanies
	/// the death sound.
	/// </summary>
	protected virtual void HandleHealthOnDamage(Health health, float damage, bool crit)
	{
		if (health.IsAlive)
		{
			PlaySound(Enums.AudioEventType.Damage);
		}
	}

	private void ComponentNotFoundError(string functionName, string componentName, string gameObjectName)
	{
		Logger.Error(string.Format(COMPONENT_NOT_FOUND, functionName, componentName, gameObjectName));
	}

    // Use this for initialization
    protected virtual void Start () 
	{
		// The UniqueId returned here becomes the DamageReceiver owner and the AttackerId in this
		// AI's melee hits.
		_identification = IdManager.Instance.AddSceneObject(_playerProfile != null ? _playerProfile.Name : gameObject.name, gameObject);
	
		DamageReceiver damageReceiver = GetComponent<DamageReceiver>();
		if (damageReceiver != null)
		{
			damageReceiver.OwnerId = _identification.UniqueId;
		}

        PlaySound(Enums.AudioEventType.Activate);
		// Objects already following a level path keep the tween; others either begin target search
		// through Spawning or pick a random training state.
		if (!_followiTween)
		{
			if (!_isTrainingModeTarget)
			{
				ChangeState(Enums.PlayerStateType.Spawning);
			}
			else 
			{
				ChangeState(GetRandomTrainingModePlayerState());
			}
		}
    }

	/// <summary>
	/// A null profile is logged and ignored, leaving speed, health and challenge points at their
	/// defaults; otherwise speed, full health, challenge points and kill coin drops all come from
	/// the profile.
	/// </summary>
	public void Populate(ChampionProfile profile)
	{
        if (profile == null)
        {
            Logger.Error("Enemy Profile was null when populating.");
            return;
        }

		_playerProfile = new ChampionProfile(profile);

		if (_navMeshAgent != null)
		{
			_navMeshAgent.speed = profile.ForwardSpeed;
		}

		_movementSpeed.BaseValue = profile.ForwardSpeed;

		if (_health != null)
		{
			_health.Init(profile.MaxHealth, profile.MaxHealth, 0f);
		}
        
		_playerProfile = profile;
		_challengePoints = _playerProfile.ChallengePoints;

		// Update the Kill Coin drops
		KillCoinDropper killCoinDropper = GetComponent<KillCoinDropper>();
		if (killCoinDropper != null)
		{
			killCoinDropper.KillCoinsDropped = _playerProfile.KillCoinsDropped;
		}
	}

	/// <summary>
	/// Switches to Dying first, then grants kill coins (only if positive) and weekly challenge
	/// points only when the local player's id matches the attacker and this is not a training
	/// target.
	/// </summary>
	protected void Dead(DamageInfo info)
	{
        if (_followiTween)
        {
            _followiTween = false;
            iTween itw = GetComponent<iTween>();
            if (itw != null)
            {
                itw.enabled = false;
            }
        }

        ChangeState(Enums.PlayerStateType.Dying);

		if (!_isTrainingModeTarget && info.AttackerId == GameObjectManager.Instance.LocalPlayerId)
		{
			if (_playerProfile != null)
			{
				if (_playerProfile.KillCoinsAwarded > 0)
				{
					BBLGameManager.Instance.ChangeKillCoins(_playerProfile.KillCoinsAwarded);
				}

				if (BBLGameManager.Instance.CurrentGameModeType == Enums.GameModeType.WeeklyChallenge && _challengePoints > 0)
				{
					BBLGameManager.Instance.AwardChallengePoints(_challengePoints);
				}
			}

			GameObjectManager.Instance.LocalPlayerComponent.PlaySound(Enums.AudioEventType.Kill);
		}
    }

	/// <summary>
	/// Does nothing when no Health component is present.
	/// </summary>
	public void Heal(float amount)
	{
		if (_health != null)
		{
			_health.Heal(amount, false);
		}
	}

	/// <summary>
	/// Follows the level path.
	/// </summary>
	public void FollowLevelPath(LevelPath path, float movementSpeed = 3f)
	{
		// Stopping coroutines halts the target search so it cannot change state mid-path; the
		// kinematic rigidbody and disabled agent keep physics and navigation from fighting the
		// tween.
		StopAllCoroutines();
		_followiTween = true;

		iTween.MoveTo(gameObject, iTween.Hash("path", path.Points.ToArray(), "speed", movementSpeed, "time", 0, "looptype", iTween.LoopType.none, "easetype", iTween.EaseType.linear));
		GetComponent<Rigidbody>().isKinematic = true;
		_navMeshAgent.enabled = false;
		// StateMethod is assigned directly, so State keeps its previous value.
		StateMethod = FollowingPathState;
    }

	/// <summary>
	/// 2p minus last equals p plus the last frame's movement, a point ahead along the path; from
	/// (0,0,0) to (1,0,0) it looks at (2,0,0).
	/// </summary>
	private void FollowingPathState()
	{
		PlayAnimation(Enums.AnimationType.SprintForward);

		// Makes this wacky, but it causes the enemy to run along the path facing in the direction he's moving.
		transform.LookAt((transform.position * 2) - _lastPosition);
		_lastPosition = transform.position;
	}

	/// <summary>
	/// Most states only swap StateMethod; BackAndForth also builds its waypoints. Spawning keeps
	/// the previous StateMethod and starts a new search coroutine on each call. An unknown state
	/// logs a warning and leaves StateMethod unchanged.
	/// </summary>
	protected virtual void ChangeState(Enums.PlayerStateType nextState)
    {
		State = nextState;
		switch (State)
		{
			case Enums.PlayerStateType.None:
				{
					StateMethod = null;
					break;
				}

			case Enums.PlayerStateType.Idle:
                {
					StateMethod = IdleState;
                    break;
                }

			case Enums.PlayerStateType.RunningForward:
                {
					StateMethod = RunningForwardState;
					break;
                }

			case Enums.PlayerStateType.Spawning:
				{
					StartCoroutine(FindClosestTargetRoutine());
					break;
                }

			case Enums.PlayerStateType.Dying:
				{
					StateMethod = DyingMethod;
					break;
                }

			case Enums.PlayerStateType.Firing:
				{
					StateMethod = FiringState;
					break;
                }

			case Enums.PlayerStateType.BackAndForth:
                {
					_waypoints.Clear();
					// The integer Random.Range excludes its maximum, so the second waypoint is 2
					// or 3 units along +Z; at z 10 that is 12 or 13.
					_backAndForthWaypoint = new Vector3(_navMeshAgent.transform.position.x, _navMeshAgent.transform.position.y, _navMeshAgent.transform.position.z + Random.Range(2, 4));
					_waypoints.Add(0, _navMeshAgent.transform.position);
					_waypoints.Add(1, _backAndForthWaypoint);
					_navMeshAgent.ResetPath();
					// Setting the destination to the current position makes the first
					// BackAndForthState frame detect arrival and start moving.
					_navMeshAgent.SetDestination(_navMeshAgent.transform.position);
					StateMethod = BackAndForthState;
					break;
                }

			case Enums.PlayerStateType.Jumping:
                {
					StateMethod = JumpingState;
					break;
                }

			case Enums.PlayerStateType.Patrolling:
                {
					StateMethod = PatrollingState;
					break;
                }

			default:
                {
					Logger.Warning("AIInput.cs, ChangeState(PlayerStateType): Unidentified nextState: " + nextState.ToString());
					break;
                }
		}
    }

	protected void PlaySound(Enums.AudioEventType audioEventType)
	{
		if (_audioComponent != null)
		{
			_audioComponent.PlaySound(audioEventType);
		}
	}

	protected AnimationClip PlayAnimation(Enums.AnimationType animationType)
	{
		if (_animationComponent != null)
		{
			return _animationComponent.PlayAnimation(animationType);
		}

		return null;
	}

	/// <summary>
	/// Runs for a single frame because it ends by switching to None. Normal enemies stop, lose
	/// health and collision, and are destroyed after the death clip; training targets stay alive
	/// with the agent and rigidbody reset and the jump timer refilled.
	/// </summary>
	protected void DyingMethod()
    {
        PlaySound(Enums.AudioEventType.Death);
        AnimationClip deathAnimationClip = PlayAnimation(Enums.AnimationType.Death);
        StopAllCoroutines();

        if (!_isTrainingModeTarget)
        {
            if (_navMeshAgent.enabled)
            {
                _navMeshAgent.Stop();
            }

            _health.enabled = false;
			if( GetComponent<Collider>() != null )
				GetComponent<Collider>().enabled = false;

            if (deathAnimationClip != null)
            {
                GameObjectManager.Instance.DestroyGameObject(gameObject, deathAnimationClip.length);
            }
            else
            {
                GameObjectManager.Instance.DestroyGameObject(gameObject, false);
            }
        }
        else
        {
            _isGrounded = true;

            _navMeshAgent.enabled = true;
            _navMeshAgent.Stop();

            GetComponent<Rigidbody>().isKinematic = true;
            GetComponent<Rigidbody>().useGravity = true;
            GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;

            _jumpingDelayTimer = _secondsUntilJumping;
		}

		ChangeState(Enums.PlayerStateType.None);
    }

	/// <summary>
	/// Replays the idle animation every _timeToIdle seconds while there is no target.
	/// </summary>
	protected void IdleState()
    {
		if (_target == null && (_lastIdleTime + _timeToIdle) < Time.time)
        {
			_lastIdleTime = Time.time;
			PlayAnimation(Enums.AnimationType.Idle);
        }
	}

    /// <summary>
    /// Only the owning client picks new destinations and broadcasts them to every client; offline
    /// mode applies them locally too. All clients pick idle or sprint from the distance to the
    /// agent's destination.
    /// </summary>
    protected void PatrollingState()
    {
		// Each _timeToIdle seconds, interval for randomly changing the enemies destination
		if (_target == null && (_lastIdleTime + _timeToIdle) < Time.time && _photonView != null && _photonView.isMine)
        {
			_lastIdleTime = Time.time;
			// For example, a sphere sample of (0.5, 0.3, -0.2) times 20 gives (10, 6, -4),
			// flattened to (10, 0, -4).
			Vector3 randomPosition = Random.insideUnitSphere * _rangeToWander;
			randomPosition.y = 0;
			Vector3 destination = transform.position + randomPosition;

			_photonView.RPC(SET_PATH_POINT_RPC, PhotonTargets.All, destination);

			if (PhotonNetwork.offlineMode)
			{
				SetPathPoint(destination);
			}
		}

		if (Vector3.Distance(transform.position, _navMeshAgent.destination) < 0.1)
		{
			PlayAnimation(Enums.AnimationType.Idle);
		}
		else
		{
			PlayAnimation(Enums.AnimationType.SprintForward);
		}
	}

	/// <summary>
	/// Chases while the target is outside melee range and both sides are alive with the target
	/// visible, switches to Firing inside melee range, and otherwise drops the target and patrols.
	/// </summary>
	protected virtual void RunningForwardState()
    {
		if (_target != null)
	    {
		    bool bInMeleeRange = (Vector3.Distance(_target.transform.position, transform.position) < _meleeRange);

		    if (!bInMeleeRange && _health.IsAlive && _targetPlayerComponent.IsAlive && _targetPlayerComponent.IsVisible)
		    {
			    _navMeshAgent.SetDestination(_target.transform.position);
			    // Facing and sprint are restarted only when no animation is playing, so the clip
			    // is not restarted every frame.
			    if (!_animationComponent.IsPlaying)
			    {
					transform.LookAt(new Vector3(_target.transform.position.x, transform.position.y, _target.transform.position.z));
				    _animationComponent.PlayAnimation(Enums.AnimationType.SprintForward);
			    }
			    _navMeshAgent.Resume();
		    }
		    else if (bInMeleeRange && _health.IsAlive && _targetPlayerComponent.IsAlive && _targetPlayerComponent.IsVisible)
		    {
			    _navMeshAgent.Stop();
			    ChangeState(Enums.PlayerStateType.Firing);
		    }
		    else
		    {
			    _target = null;
				_targetPlayerComponent = null;
				ChangeState(Enums.PlayerStateType.Patrolling);
		    }
	    }
        else
        {
            ChangeState(Enums.PlayerStateType.Patrolling);
        }
	}

	/// <summary>
	/// With no target it simply waits. Player alive and visible checks apply only when a Player
	/// component was found. Leaving range or dying returns to RunningForward.
	/// </summary>
	protected virtual void FiringState()
    {
		if (_target == null)
		{
			return;
		}

        bool bInMeleeRange = (Vector3.Distance(_target.transform.position, transform.position) < _meleeRange);
		if (_targetPlayerComponent != null)
        {
            bInMeleeRange = bInMeleeRange && _targetPlayerComponent.IsAlive && _targetPlayerComponent.IsVisible;
        }

        if (bInMeleeRange && _health.IsAlive)
        {
			// With _lastAttackTime 10 and _timeToAttack 2, the next hit lands on the first frame
			// after 12 seconds.
			if ((_lastAttackTime + _timeToAttack) < Time.time)
	        {
		        transform.LookAt(new Vector3(_target.transform.position.x, transform.position.y, _target.transform.position.z));
				_lastAttackTime = Time.time;
				_animationComponent.PlayAnimation(Enums.AnimationType.Attack);
				DamageReceiver damageReceiver = _target.GetComponent<DamageReceiver>();
				if( damageReceiver != null )
				{
					DamageInfo damageInfo = new DamageInfo()
					{
						AttackerId = _identification.UniqueId,
						DamageAmount = _damage,
						ElementOfDamage = Enums.DamageElement.Physical,
						IsCritical = false,
						DamagingGameItemLabel = string.Empty
					};
					damageReceiver.TakeDamage( damageInfo );
				}

				PlaySound(Enums.AudioEventType.Attack);
	        }
		}
		else
		{
			ChangeState(Enums.PlayerStateType.RunningForward);
		}
	}

	/// <summary>
	/// With waypoints 3 units apart, arrival triggers within 0.3 units; with two waypoints the id
	/// alternates between 0 and 1.
	/// </summary>
	protected void BackAndForthState()
    {
		// Arrival counts once the remaining distance is within a tenth of the waypoint spacing.
		if (!_navMeshAgent.pathPending && _navMeshAgent.remainingDistance <= Vector3.Distance(_waypoints[0], _waypoints[1]) * .1f)
		{
			_navMeshAgent.Stop();
			bool isHighestWaypoint = (_nextWaypointId == _waypoints.Count - 1);
			if (!isHighestWaypoint)
			{
				_nextWaypointId++;
			}
			else
			{
				_nextWaypointId--;
			}

			_navMeshAgent.transform.LookAt(_waypoints[_nextWaypointId]);
			_navMeshAgent.SetDestination(_waypoints[_nextWaypointId]);
			_navMeshAgent.Resume();
		}

		_animationComponent.PlayAnimation(Enums.AnimationType.SprintForward);
    }

	/// <summary>
	/// Stopping and starting by name requires the string form of StartCoroutine. JumpingRoutine
	/// marks the AI grounded and refills the timer together on landing, so jumps follow one
	/// another.
	/// </summary>
	protected void JumpingState()
    {
		_jumpingDelayTimer -= Time.deltaTime;

		if (_jumpingDelayTimer > 0 && _isGrounded)
		{
			StopCoroutine("JumpingRoutine");
			StartCoroutine("JumpingRoutine");
		}
    }

	/// <summary>
	/// Instantiation data item 0 names an enemy profile, and item 1 is a level clamped to 0 through
	/// LevelCap; missing or unparsable items leave Level at 1.
	/// </summary>
	protected virtual void OnPhotonInstantiate(PhotonMessageInfo info)
	{
		this.Level = 1;

		_photonView = _photonView != null ? _photonView : GetComponent<PhotonView>();

		if (_photonView.instantiationData != null)
		{
			if (_photonView.instantiationData.Length > 0)
			{
				ChampionProfile enemyProfile = ProfileManager.Instance.GetEnemyProfile(_photonView.instantiationData[0].ToString());
				if (enemyProfile != null)
				{
					Populate(enemyProfile);
				}
			}

			if (_photonView.instantiationData.Length > 1)
			{
				int? level = ObmeLor.Common.Parsers.ParseInt(_photonView.instantiationData[1]);
				if (level != null)
				{
					this.Level = Mathf.Clamp((int)level, 0, ExperienceManager.LevelCap);
				}
			}
		}
	}

	/// <summary>
	/// The write order is state, position, rotation, velocity, and reads must follow the same
	/// order. ChangeState runs only when the state differs, so states with setup such as Spawning
	/// are not re-entered on every packet.
	/// </summary>
	protected virtual void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting && _photonView.isMine)
		{
			stream.SendNext(State);
			stream.SendNext(transform.position);
			stream.SendNext(transform.rotation);
			stream.SendNext(_navMeshAgent.velocity);
		}
		else if (stream.isReading)
		{
			Enums.PlayerStateType nextState = (Enums.PlayerStateType)(int)stream.ReceiveNext();
			Vector3 pos = (Vector3)stream.ReceiveNext();
			Quaternion rot = (Quaternion)stream.ReceiveNext();
			Vector3 vel = (Vector3)stream.ReceiveNext();

			if (State != nextState)
			{
				ChangeState(nextState);
			}

			_navMeshAgent.Warp(pos);
			transform.rotation = rot;
			_navMeshAgent.velocity = vel;
		}
	}

	/// <summary>
	/// The new owner restarts target search, or re-runs Dying so that cleanup happens on this
	/// client.
	/// </summary>
	protected virtual void MasterClientSwitched(PhotonPlayer player)
	{
		if (_photonView != null && _photonView.isMine)
		{
			if (State != Enums.PlayerStateType.Dying)
			{
				StartCoroutine(FindClosestTargetRoutine());
			}
			else
			{
				ChangeState(Enums.PlayerStateType.Dying);
			}
		}
	}

    // Update is called once per frame
    protected virtual void Update()
	{
		_navMeshAgent.speed = _movementSpeed.ModifiedValue;

		if (StateMethod != null)
		{
			StateMethod();
		}
	}

	/// <summary>
	/// Every interval, picks Patrolling or RunningForward from the search result. A target already
	/// in melee range is moved back to RunningForward, and that state returns it to Firing on the
	/// next frame.
	/// </summary>
	protected IEnumerator FindClosestTargetRoutine()
	{
		while (_findingClosestTarget)
		{
			FindClosestTarget();

			if (_target == null)
			{
				ChangeState(Enums.PlayerStateType.Patrolling);
			}
			else
			{
				ChangeState(Enums.PlayerStateType.RunningForward);
			}

			yield return new WaitForSeconds(_findClosestTargetInterval); // Each _findClosestTargetInterval seconds, interval for FindClosestTarget function
		}
	}

	/// <summary>
	/// Non-owners keep whatever target arrives via RPC. A player counts only if the agent's NavMesh
	/// raycast toward it is unobstructed. If no player passes, _target keeps its previous value.
	/// </summary>
	protected void FindClosestTarget()
    {
		if (_photonView != null && !_photonView.isMine)
		{
			return;
		}

		// Default Values
		float closestTargetDistanceSqr = Mathf.Infinity;
		GameObject target = null;
		Player targetPlayerComponent = null;

        foreach (GameObject playerGameObject in GameObjectManager.Instance.Players.Values)
        {
			NavMeshHit hit;

			if (!_navMeshAgent.Raycast(playerGameObject.transform.position, out hit))
			{
				Vector3 directionToTarget = playerGameObject.transform.position - transform.position;
				float dSqrToTarget = directionToTarget.sqrMagnitude;
				if (dSqrToTarget < closestTargetDistanceSqr)
                {
                    Player playerComponent = playerGameObject.GetComponent<Player>();
                    if (playerComponent != null && playerComponent.IsAlive && playerComponent.IsVisible)
					{
						targetPlayerComponent = playerComponent;
						target = playerGameObject;

						closestTargetDistanceSqr = dSqrToTarget;
					}
				}
			
				_targetPlayerComponent = targetPlayerComponent;
				_target = target;
			}
        }

		// The chosen target is broadcast by UniqueId so every client chases the same object.
		if (_target != null && _health.IsAlive)
        {
	        Identification gameObjectId = IdManager.Instance.GetId(_target);
	        if (gameObjectId != null)
	        {
		        _photonView.RPC("SetTarget", PhotonTargets.All, gameObjectId.UniqueId);

				if (PhotonNetwork.offlineMode)
				{
					SetTarget(gameObjectId.UniqueId);
				}
	        }
        }
    }

	/// <summary>
	/// Hands movement to physics for one jump: an upward impulse of 5, then a wait of twice the
	/// jump clip length (2 seconds if no clip) before the agent resumes.
	/// </summary>
	protected IEnumerator JumpingRoutine()
    {
		_isGrounded = false;
		_navMeshAgent.enabled = false;

        GetComponent<Rigidbody>().isKinematic = false;
        GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
        GetComponent<Rigidbody>().AddForce(Vector3.up * 5f, ForceMode.Impulse);
		AnimationClip jumpAnimationClip = _animationComponent.PlayAnimation(Enums.AnimationType.Jump);
		float jumpDuration = (jumpAnimationClip != null) ? jumpAnimationClip.length : 1f;
        yield return new WaitForSeconds(jumpDuration * 2);

		_isGrounded = true;
        _navMeshAgent.enabled = true;

		GetComponent<Rigidbody>().isKinematic = true;
		GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
		_animationComponent.PlayAnimation(Enums.AnimationType.Idle);

		_jumpingDelayTimer = _secondsUntilJumping;

        yield return null;
	}

	protected Enums.PlayerStateType GetRandomTrainingModePlayerState()
	{
		// The integer Random.Range excludes its maximum, so any of the four listed states can be
		// chosen.
		return _trainingModePlayerStates[Random.Range(0, _trainingModePlayerStates.Count)];
	}

	public void SetRandomTrainingModePlayerState()
	{
		ChangeState(GetRandomTrainingModePlayerState());
	}

	/// <summary>
	/// Removes the handler from the singleton's event so it is not called after this object is
	/// destroyed.
	/// </summary>
	private void OnDestroy()
	{
		PhotonConnectionManager.Instance.OnMasterClientSwitchedEvent -= MasterClientSwitched;
	}

	#region RPC Methods

	/// <summary>
	/// Sets the target using its game object Id.
	/// </summary>
	[PunRPC]
	public void SetTarget(int id)
	{
		// An unknown id leaves the current target unchanged.
		Identification gameObjectId = IdManager.Instance.GetId(id);
		if (gameObjectId != null)
		{
			_target = gameObjectId.OwnerGameObject;
			if (_target != null)
			{
				_targetPlayerComponent = _target.GetComponent<Player>();
				_navMeshAgent.SetDestination(_target.transform.position);
			}
		}
	}

	/// <summary>
	/// Broadcast with PhotonTargets.All, so the sender also runs it when online.
	/// </summary>
	[PunRPC]
	public virtual void SetPathPoint(Vector3 destination)
	{
		_navMeshAgent.SetDestination(destination);
		_navMeshAgent.Resume();
	}

	#endregion
}
