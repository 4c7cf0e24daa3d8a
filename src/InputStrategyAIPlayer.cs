/*
 * Drives a computer-controlled character by filling the same input fields a player strategy fills,
 * using a three-state machine. Update calls whichever method ChangeState last stored in
 * StateMethod, so each frame runs one of wandering, chasing or death handling. Walking picks
 * random destinations and scans for a target. Finding one stores it with its Health and switches
 * to chasing, which steers, turns and sets Fire or Melee until the target dies or leaves range.
 * Death leads to the dying state, and a living Health there returns it to walking.
 */
using System.Linq;
using UnityEngine;

public class InputStrategyAIPlayer : InputStrategyBase
{
	private delegate void StateDelegate();

	private enum AIPlayerState
	{
		Walking,
		Chasing,
		Dying
	}

	/// <summary>
	/// Distance within which the wander destination counts as reached, which prompts a new one.
	/// </summary>
	private const float CLOSE_ENOUGH_MAGNITUDE = 2f;

	private const float AIMING_TURN_SPEED = 0.2f;

	private const float STOPPING_DISTANCE_FROM_TARGET = 4f;

	private const float FIRE_RADIUS = 6f;

	private const float MELEE_RADIUS = 1.3f;

	private const float WANDER_RADIUS = 25f;

	private StateDelegate StateMethod;

	private NavMeshAgent _navMeshAgent;

	private GameObject _target;

	private Health _targetHealth;

	private Vector3 _newWalkTarget;

	private float _lastMoveUpdateTime;

	private Health _health;

	private Vector3 _destination;

	/// <summary>
	/// Used both as the search radius for a target while walking and as the range beyond which a
	/// chase is dropped.
	/// </summary>
	private float _threatRadius = 20f;

	/// <summary>
	/// Seconds between forced picks of a new wander destination.
	/// </summary>
	private float _timeToWaitForUpdate = 3f;

	private AIPlayerState State { get; set; }

	/// <summary>
	/// Swaps the per-frame state method. Entering Dying also zeroes movement and stops the agent,
	/// so the body does not keep walking.
	/// </summary>
	private void ChangeState(AIPlayerState nextState)
	{
		State = nextState;
		switch (State)
		{
		case AIPlayerState.Walking:
			StateMethod = PerformWalking;
			break;
		case AIPlayerState.Chasing:
			StateMethod = PerformChasing;
			break;
		case AIPlayerState.Dying:
			if (_navMeshAgent != null)
			{
				_movement = new Vector2(0f, 0f);
				_navMeshAgent.Stop();
			}
			StateMethod = PerformDeath;
			break;
		}
	}

	protected override void Awake()
	{
		InputType = Enums.InputStrategyType.AIPlayer;
		_health = GetComponent<Health>();
		// Subscribing here lets death interrupt whatever state is running, clearing Fire and Melee
		// before switching.
		_health.OnDeath += Died;
		ChangeState(AIPlayerState.Walking);
	}

	private void Start()
	{
		// Fetched in Start, after Awake has already entered Walking. Update only runs after Start,
		// so the first walking frame sees the agent. Every agent call is null-guarded, so a
		// character without one still runs.
		_navMeshAgent = base.gameObject.GetComponent<NavMeshAgent>();
	}

	protected void Died(DamageInfo info)
	{
		Fire = false;
		Melee = false;
		ChangeState(AIPlayerState.Dying);
	}

	protected override void Update()
	{
		StateMethod();
	}

	/// <summary>
	/// Returns the first tagged transform closer than distance, excluding this one. Enemies are
	/// searched only when no Player qualifies, and the pick is whichever comes first in the search
	/// result, not the nearest.
	/// </summary>
	private Transform FindTarget(float distance)
	{
		Transform[] candidates = (from go in GameObject.FindGameObjectsWithTag("Player")
			select go.transform into t
			where Vector3.Distance(t.position, base.transform.position) < distance && t != base.gameObject.transform
			select t).ToArray();
		if (candidates.Length <= 0)
		{
			candidates = (from go in GameObject.FindGameObjectsWithTag("Enemy")
				select go.transform into t
				where Vector3.Distance(t.position, base.transform.position) < distance && t != base.gameObject.transform
				select t).ToArray();
		}
		return (candidates.Length != 0) ? candidates[0] : null;
	}

	private void PerformWalking()
	{
		if (!_health.IsAlive)
		{
			ChangeState(AIPlayerState.Dying);
			return;
		}
		// A new destination is chosen when 3 seconds have passed or the character is within 2
		// units of the current one.
		if (_lastMoveUpdateTime + _timeToWaitForUpdate < Time.time || base.transform.position.AlmostEquals(_destination, CLOSE_ENOUGH_MAGNITUDE))
		{
			_lastMoveUpdateTime = Time.time;
			// The random point lies within 25 units of the world origin, not of the character, and
			// keeps the character's own height.
			Vector3 destination = Random.insideUnitSphere * WANDER_RADIUS;
			destination.y = base.transform.position.y;
			_destination = destination;
		}
		// Forward input is held throughout walking, and the agent, when present, does the pathing.
		_movement = new Vector2(0f, 1f);
		if (_navMeshAgent != null)
		{
			_navMeshAgent.SetDestination(_destination);
			_navMeshAgent.Resume();
		}
		Transform target = FindTarget(_threatRadius);
		if (target != null)
		{
			_target = target.gameObject;
			_targetHealth = _target.GetComponent<Health>();
			ChangeState(AIPlayerState.Chasing);
		}
	}

	private void PerformChasing()
	{
		if (!_health.IsAlive)
		{
			ChangeState(AIPlayerState.Dying);
			return;
		}
		// A dead or missing target ends the chase and releases both attack inputs.
		if (_targetHealth == null || !_targetHealth.IsAlive)
		{
			Fire = false;
			Melee = false;
			ChangeState(AIPlayerState.Walking);
			return;
		}
		float distanceToTarget = Vector3.Distance(_target.transform.position, base.transform.position);
		if (distanceToTarget < _threatRadius)
		{
			if (_navMeshAgent != null)
			{
				_navMeshAgent.SetDestination(_target.transform.position);
				_navMeshAgent.Resume();
			}
			// Turns 20% of the way toward the target each frame, so the aim converges over several
			// frames.
			base.transform.rotation = Quaternion.Slerp(base.transform.rotation, base.transform.rotation * Quaternion.FromToRotation(base.transform.forward, _target.transform.position - base.transform.position), AIMING_TURN_SPEED);
			Melee = ShouldMelee();
			// Melee takes priority. Within 1.3 units Fire stays false, between 1.3 and 6 units
			// only Fire is set, and beyond 6 neither is set.
			Fire = ((!Melee) ? ShouldFire() : false);
		}
		else
		{
			Fire = false;
			Melee = false;
			ChangeState(AIPlayerState.Walking);
		}
		// Within 4 units the agent stops; the next chasing frame resumes it.
		if (distanceToTarget < STOPPING_DISTANCE_FROM_TARGET && _navMeshAgent != null)
		{
			_movement = new Vector2(0f, 0f);
			_navMeshAgent.Stop();
		}
	}

	/// <summary>
	/// Waits for the Health to report alive again, then resumes wandering.
	/// </summary>
	private void PerformDeath()
	{
		if (_health.IsAlive)
		{
			ChangeState(AIPlayerState.Walking);
		}
	}

	private bool ShouldFire()
	{
		if (Vector3.Distance(_target.transform.position, base.transform.position) > FIRE_RADIUS)
		{
			return false;
		}
		return true;
	}

	private bool ShouldMelee()
	{
		if (Vector3.Distance(_target.transform.position, base.transform.position) > MELEE_RADIUS)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// No screen position applies to this strategy.
	/// </summary>
	public override Vector2 InputPosition(int index)
	{
		return Vector2.zero;
	}
}
