using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This is my turret, there are many others like it, but this one is mine
/// 
/// -Requires the turret's transform to be a y rotating transform so it doesn't clip into the ground/player
/// </summary>
public class TurretLogic : MonoBehaviour
{
    #region Variables and Properties
    // value of how close the directions must be before firing
    private const float  ALMOST_EQUAL_MAGNITURE_AMOUNT = 0.01f;

    // Defines how long until we look again for a target
    private const float TARGET_UPDATE_DURATION = 0.333f;

    /// <summary>
    /// Scales the aim vector by 1.1; the turn direction and the normalized fire check are
    /// unaffected.
    /// </summary>
    private const float DIRECTION_SCALER = 1.1f;

    // Callback function for when the weapon fires
    public event Action<int> WeaponFiredEvent;

    /// <summary>
    /// Seconds after Start before the turret begins targeting.
    /// </summary>
    [SerializeField]
    private float _delayTargetingSeconds = 3;

    // Component that allows this turret to target and constantly aim at it
    [SerializeField]
    private Transform _aimTransform;

    // The smoothness of which the turret turns to achieve its aim
    [SerializeField]
    private float _turnSpeed;

    // Layers to act as barriers (between a valid player and being able to shoot at them)
    [SerializeField]
    private LayerMask _blockableLayers;

    // Component for playing the animation when the weapon fires
    [SerializeField]
    private AnimationComponent _animationComponent;

    // Component to manage the weapon firing, recharging, pull-the-trigger, etc
    [SerializeField]
    private WeaponController _weaponController;

    // Determines when the turret has been destroyed
    [SerializeField]
    private Health _health;

    /// <summary>
    /// Lock-on component removed on death so players stop targeting the dead turret.
    /// </summary>
    [SerializeField]
    private Targetable _targetableScript;

    // Stores the layer we want to snap to the ground
    [SerializeField]
    private LayerMask _layerToSnapTo;

    /// <summary>
    /// When set, aims ahead of the target using its recent movement instead of its current
    /// position.
    /// </summary>
    [SerializeField]
    private bool _leadTargetAiming;

    // Current target of the ray cast
    private Transform _target;

    /// <summary>
    /// The ground ray starts 1 unit above or below the turret so it can hit ground slightly above
    /// or below.
    /// </summary>
    private UnityEngine.Vector3 _rayCastOffset = new UnityEngine.Vector3(0, 1, 0);

    /// <summary>
    /// Ground snap only searches up to 10 units.
    /// </summary>
    private int _maxRaycastLength = 10;

    // Dead flag
    private bool _isDead;

    // Cache Attack Range
    private float _attackRange;

    // Game time on last update
    private float _lastTargetUpdateTime;

    // Offset of the target's center from the root
    private readonly UnityEngine.Vector3 TARGET_OFFSET = new UnityEngine.Vector3(0, 0.5f, 0);

    // Id of the part to pass with weapon fire events
    private int _partId;

    /// <summary>
    /// Game time at which targeting may begin, set in Start.
    /// </summary>
    private float _startTime;

    private bool _isHumanOwned;
    private int _teamId;

    /// <summary>
    /// Inverts TargetTest so the turret targets the other side.
    /// </summary>
    private bool _targetFriendly;

    /// <summary>
    /// Last five target positions used for lead aiming.
    /// </summary>
    private Queue<UnityEngine.Vector3> _targetPositions; 
    #endregion


    #region Functions
    /// <summary>
    /// Initializes variables
    /// </summary>
    private void Awake()
    {
        // Snapped in Awake so the turret sits on the ground before its first frame.
        SnapToGround();

        _targetPositions = new Queue<Vector3>(5);
    }

    /// <summary>
    /// Starts event functions
    /// </summary>
    private void Start()
    {
        if (_health != null)
        {
            _health.OnDeath += HandleHealthOnDeath;
        }

        // Update does nothing until this time, so a new turret does not fire straight away.
        _startTime = Time.time + _delayTargetingSeconds;

        // Only yaw is kept, so the turret stays upright whatever rotation it was placed with.
        CorrectRotation();
    }

    private void CorrectRotation()
    {
        Vector3 corrected = transform.eulerAngles;
        corrected.x = 0;
        corrected.z = 0;

        transform.eulerAngles = corrected;
    }

    /// <summary>
    /// Handles the death state
    /// </summary>
    /// <param name="info">Damage received</param>
    private void HandleHealthOnDeath(DamageInfo info)
    {
        _isDead = true;

        if (_targetableScript != null)
        {
            Destroy(_targetableScript);
        }
    }

    /// <summary>
    /// Sets the profile of the turret
    /// </summary>
    /// <param name="profile">Weapon profile of the turret</param>
    /// <param name="attackRange">The range of which it can acquire targets and shoot at them</param>
    /// <param name="uniqueId">Unique object id of the attacker (who owns it)</param>
    public void Initialize(WeaponProfile profile, float attackRange, int uniqueId, int partId, bool isHumanOwned = false, bool targetFriendly = false) 
    {
        _partId = partId;
        _attackRange = attackRange;
        _weaponController.BaseTransform = _aimTransform;
        _weaponController.Equip(profile);
        // Damage is credited to this id; for human-owned turrets it is replaced below by the
        // player's own identification.
        _weaponController.PlayerId = uniqueId;
        _weaponController.OnWeaponFire += HandleWeaponFire;
        _isHumanOwned = isHumanOwned;

        if (_isHumanOwned)
        {
            Team team = BBLGameManager.Instance.GetPlayerTeam(uniqueId);

            if (team != null)
            {
                _teamId = team.TeamId;
            }

            Identification id = IdManager.Instance.GetPlayerId(uniqueId);

            if (id != null)
            {
                _weaponController.PlayerId = id.UniqueId;
            }
        }

        _targetFriendly = targetFriendly;
    }

    /// <summary>
    /// Callback function for when the weapon fires
    /// </summary>
    private void HandleWeaponFire(bool animate)
    {
        if (_animationComponent != null && animate)
        {
            _animationComponent.PlayAnimation(Enums.AnimationType.Attack);
        }

        if (WeaponFiredEvent != null)
        {
            WeaponFiredEvent(_partId);
        }
    }

    /// <summary>
    /// Put into rotation and track the current targeted object
    /// </summary>
    private void Update()
    {
        if (_startTime > Time.time)
        {
            return;
        }

        if (_isDead)
        {
            // The trigger is released each frame while dead so a held shot cannot keep firing.
            _weaponController.TriggerReleased();
            return;
        }

        UpdateTarget();

        if (_target != null)
        {
            Vector3 targetPosition = _target.position;

            if (_leadTargetAiming)
            {
                targetPosition = TrackedPosition();
            }

            Vector3 targetDirection = (targetPosition - _aimTransform.position) * DIRECTION_SCALER;

            // Determine the target direction, then add the rotation by the turn speed
            // and update the transform position to match
            Vector3 rotID = Vector3.RotateTowards (_aimTransform.forward, targetDirection,
                _turnSpeed * Time.deltaTime, 0.0f);

            _aimTransform.rotation = Quaternion.LookRotation(rotID);

            BeginFire(targetDirection);

            // The actual position is stored, not the led one, so the lead is built from true
            // movement only.
            _targetPositions.Enqueue(_target.position);

            // Keeps at most five samples, giving up to four steps of movement.
            if (_targetPositions.Count > 5)
            {
                _targetPositions.Dequeue();
            }
        }
        else
        {
            _weaponController.TriggerReleased();
        }
    }

    private Vector3 TrackedPosition()
    {
        // A lead needs at least two samples; with fewer the turret aims at the current position.
        if (_targetPositions.Count <= 1)
        {
            return _target.position;
        }

        Vector3 average = Vector3.zero;
        List<Vector3> differences = new List<Vector3>(3);

        Vector3[] positions = _targetPositions.ToArray();
        for (int i = 0; i < positions.Length - 1; ++i)
        {
            differences.Add(positions[i + 1] - positions[i]);
        }

        foreach (Vector3 difference in differences)
        {
            average += difference;
        }

        // The summed steps, not the average, are added; for steps of (1,0,0) four times the aim
        // point is 4 units ahead.
        average = _target.position + (average.normalized * average.magnitude);

        return average;
    }

    /// <summary>
    /// Used with RemoveAll, so true means the player is removed from the target list.
    /// </summary>
    private bool TargetTest(UnityEngine.GameObject target)
    {
        Player player = target.GetComponent<Player>();

        if (player != null)
        {
            if (PhotonNetwork.offlineMode)
            {
                if (_targetFriendly)
                {
                    return false;
                }

                return true;
            }

            int id = IdManager.Instance.GetPlayerNetworkId(player.OwnerId);

            if (id > -1)
            {
                Team team = BBLGameManager.Instance.GetPlayerTeam(id);

                if (team != null)
                {
                    // By default teammates are removed; with _targetFriendly the other team is
                    // removed instead.
                    return _targetFriendly ? _teamId != team.TeamId : _teamId == team.TeamId;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Retrieves the current target that is only "in range" that is the closest in distance
    /// from the turret's aiming transform
    /// </summary>
    private void UpdateTarget() 
    {
        // update the closest target every so often
        // If we don't do this, as targets move past each other they intersect the turret aim
        // check every frame and it feels erratic and unresponsive
        if (Time.time > _lastTargetUpdateTime + TARGET_UPDATE_DURATION)
        {
            _lastTargetUpdateTime = Time.time;

            List<GameObject> playerList = new List<GameObject>(GameObjectManager.Instance.Players.Values);

            if (_isHumanOwned)
            {
                // Only human-owned turrets filter by team and add spawned enemies; event turrets
                // target every player.
                playerList.RemoveAll(TargetTest);

                if (!_targetFriendly)
                {
                    SpawningManager.Instance.AddSpawnedEnemiesToList(ref playerList);
                }
            }

            // store our current target in case it doesn't change... we can avoid resetting 
            // data such as the particle emitter
            Transform oldTarget = _target;

            _target = null;

            // Iterate all players to determine the closest player in range
            foreach (GameObject player in playerList)
            {
                // The nearest valid player wins, but a farther one can still take over when a
                // nearer one fails a later check.
                float targetDistanceFromTurret = Vector3.Distance (player.transform.position, _aimTransform.position);

                // If we already have a target, and the new target is further away than
                // the current target, don't use the new one
                if (_target != null &&
                    Vector3.Distance(_target.position, _aimTransform.position) < targetDistanceFromTurret)
                {
                    continue;
                }

                // Target is farther away than we can view
                if (targetDistanceFromTurret >= _attackRange)
                {
                    continue;
                }

                // Check for the target being out of line of sight
                if (!CanSeeTarget(player.transform))
                {
                    continue;
                }

                // Check to see it the player in line of sight is valid to hit
                Player playerComponent = player.GetComponent<Player>();

                if (playerComponent != null && (!playerComponent.IsAlive || !playerComponent.IsVisible))
                {
                    continue;
                }

                // Target is good to shoot at
                _target = player.transform;
            }

            // A new target drops the old movement samples so the lead is not built from another
            // target's path.
            if (_target != oldTarget)
            {
                _targetPositions.Clear();
            }

            if (_animationComponent != null)
            {
                if (!_animationComponent.IsPlaying)
                {
                    _animationComponent.PlayAnimation(Enums.AnimationType.Idle);
                }
            }
        }
    }

    /// <summary>
    /// Checks to see if the weapon can fire, and tells it if it can
    /// </summary>
    /// <param name="targetDirection">Target direction of arc (1,1,1) rules</param>
    private void BeginFire (Vector3 targetDirection)
    {
        if (_target == null)
        {
            return;
        }

        targetDirection.Normalize();

        // Check target direction against forward vector and then determine if we can see the target
        if (PhotonNetwork.isMasterClient && 
            Extensions.AlmostEquals(targetDirection, _aimTransform.forward, ALMOST_EQUAL_MAGNITURE_AMOUNT) && 
            CanSeeTarget(_target))
        {
            _weaponController.TriggerPressed();
        }
    }

    /// <summary>
    /// Snap to nearby terrain
    /// </summary>
    private void SnapToGround()
    {
        Vector3 position = transform.position;
        RaycastHit raycastHit;

        Ray ray = new Ray(position + _rayCastOffset, Vector3.down);
        // The downward ray is tried first; the upward ray catches a turret placed just below the
        // ground.
        if (Physics.Raycast(ray, out raycastHit, _maxRaycastLength, _layerToSnapTo.value))
        {
            position = new Vector3(position.x, raycastHit.point.y, position.z);
        }
        else
        {
            ray = new Ray(position - _rayCastOffset, Vector3.up);
            if (Physics.Raycast(ray, out raycastHit, _maxRaycastLength, _layerToSnapTo.value))
            {
                position = new Vector3(position.x, raycastHit.point.y, position.z);
            }
        }

        transform.position = position;
    }

    /// <summary>
    /// Uses the aim transform to check against the target and blocking layers
    /// for a clear line of sight ray cast check
    /// </summary>
    /// <param name="target">Target to test against with a ray cast</param>
    private bool CanSeeTarget(Transform target)
    {
        // Sight runs from the projectile spawn to a point 0.5 above the target root; any blocking
        // layer hit fails it.
        return !Physics.Linecast(_weaponController.ProjectileSpawnPoint.position, target.position + TARGET_OFFSET, (int)_blockableLayers);
    }

    public void SetIsDead(bool isDead)
    {
        _isDead = isDead;
    }
    #endregion
}
