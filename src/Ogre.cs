/*
 * Runs an ogre enemy whose behaviour is decided on the master client by three range triggers.
 * Entering the throwing range sets ranged aggression and Firing. Entering the chasing range
 * switches to melee aggression and starts FindClosestTargetRoutine. Entering the melee range fires
 * with melee attacks. Leaving a range steps back one level. ChangeState maps each state to the
 * StateMethod delegate. FiringState faces the target and plays an attack animation on a cooldown,
 * and that animation's events call Punch, Slam or Throw to deal the damage. The triggers write
 * _target and _aggressionState, which FiringState and the animation events then read.
 */
using UnityEngine;



/// <summary>
/// The AI for the ogre character
/// </summary>
public class Ogre : AIInput
{

    // Local definitions
    private enum AgressionState
    {
        None,
        RangedAttack,
        MeleeAttack
    }

    private const string SHOCKWAVE_PARTICLE_EFFECT_PATH = "ShockwaveParticleEffect";
    /// <summary>
    /// Fallback label that Throw uses when the player profile is missing or has no primary weapon
    /// label.
    /// </summary>
    private const string DEFAULT_WEAPON_LABEL = "wpO01";
    private const float DEFAULT_DAMAGE = 100.0f;

    /// <summary>
    /// Origin for the Slam shockwave and the thrown projectile; Throw also uses its rotation.
    /// </summary>
    [SerializeField]
    private Transform _attackHand = null;
    /// <summary>
    /// The handlers compare this mask for equality with a single layer bit, so it matches only when
    /// the mask holds exactly one layer: an object on layer 9 gives 1 &lt;&lt; 9 = 512 and passes
    /// only if the mask's value is 512.
    /// </summary>
    [SerializeField]
    private LayerMask _triggeringLayerMask = 0;
    [SerializeField]
    private TriggerHandler _throwingRangeTrigger = null;
    [SerializeField]
    private TriggerHandler _chasingRangeTrigger = null;
    [SerializeField]
    private TriggerHandler _meleeRangeTrigger = null;

    /// <summary>
    /// Set by the trigger handlers and read by FiringState to pick the attack animation.
    /// </summary>
    private AgressionState _aggressionState = AgressionState.None;

    /// <summary>
    /// Adds itself as a scene object and hooks up the range triggers
    /// </summary>
    protected override void Start()
    {
        // The UniqueId registered here is the id that Punch, Slam and Throw stamp on outgoing
        // damage as AttackerId or OwnerId.
        _identification = IdManager.Instance.AddSceneObject(gameObject.name, gameObject);

        DamageReceiver r = GetComponent<DamageReceiver>();
        if (r != null)
        {
            // Gives the receiver the same owner id that this ogre's outgoing damage carries.
            r.OwnerId = _identification.UniqueId;
        }

        // Each trigger is optional; if one is unassigned, that range never changes the ogre's
        // state.
        if (_throwingRangeTrigger != null)
        {
            _throwingRangeTrigger.TriggerEnter += OnThrowingRangeTriggerEnter;
            _throwingRangeTrigger.TriggerExit += OnThrowingRangeTriggerExit;
        }

        if (_chasingRangeTrigger != null)
        {
            _chasingRangeTrigger.TriggerEnter += OnChasingRangeTriggerEnter;
            _chasingRangeTrigger.TriggerExit += OnChasingRangeTriggerExit;
        }

        if (_meleeRangeTrigger != null)
        {
            _meleeRangeTrigger.TriggerEnter += OnMeleeRangeTriggerEnter;
            _meleeRangeTrigger.TriggerExit += OnMeleeRangeTriggerExit;
        }

        // The ogre begins in Idle until a trigger fires.
        ChangeState(Enums.PlayerStateType.Idle);
    }

    private void OnMeleeRangeTriggerEnter(Collider other)
    {
        // Only the master client reacts to the triggers, so state and target changes come from one
        // place.
        if (PhotonNetwork.isMasterClient
            && (1 << other.gameObject.layer) == (int)_triggeringLayerMask)
        {
            _target = other.gameObject;
            _aggressionState = AgressionState.MeleeAttack;
            ChangeState(Enums.PlayerStateType.Firing);
        }
    }

    private void OnChasingRangeTriggerEnter(Collider other)
    {
        if (PhotonNetwork.isMasterClient
            && (1 << other.gameObject.layer) == (int)_triggeringLayerMask)
        {
            _target = other.gameObject;
            _aggressionState = AgressionState.MeleeAttack;
            // Sets melee aggression but keeps the current state; the coroutine takes over choosing
            // the target.
            StartCoroutine(FindClosestTargetRoutine());
        }
    }

    private void OnThrowingRangeTriggerEnter(Collider other)
    {
        if (PhotonNetwork.isMasterClient 
            && (1 << other.gameObject.layer) == (int)_triggeringLayerMask)
        {
            _target = other.gameObject;
            _aggressionState = AgressionState.RangedAttack;
            ChangeState(Enums.PlayerStateType.Firing);
        }
    }

    private void OnMeleeRangeTriggerExit(Collider other)
    {
        if (PhotonNetwork.isMasterClient
            && (1 << other.gameObject.layer) == (int)_triggeringLayerMask)
        {
            _target = other.gameObject;
            // Falling out of melee range leaves the ogre in Patrolling, with the leaving object
            // still kept as _target.
            _aggressionState = AgressionState.None;
            ChangeState(Enums.PlayerStateType.Patrolling);
        }
    }

    private void OnChasingRangeTriggerExit(Collider other)
    {
        if (PhotonNetwork.isMasterClient
            && (1 << other.gameObject.layer) == (int)_triggeringLayerMask)
        {
            _target = other.gameObject;
            _aggressionState = AgressionState.RangedAttack;
            // Stops the FindClosestTargetRoutine started when the target entered the chasing
            // range, along with any other coroutine on this component.
            StopAllCoroutines();
            ChangeState(Enums.PlayerStateType.Firing);
        }
    }

    private void OnThrowingRangeTriggerExit(Collider other)
    {
        if (PhotonNetwork.isMasterClient
            && (1 << other.gameObject.layer) == (int)_triggeringLayerMask)
        {
            _target = null;
            _aggressionState = AgressionState.None;
            // Halts the agent before StateMethod is cleared, so the ogre stops moving once it
            // loses its last target.
            _navMeshAgent.Stop();
            ChangeState(Enums.PlayerStateType.None);
        }
    }

    /// <summary>
    /// Called every time the player's state changes.  Use this function for initial setup, etc.
    /// </summary>
    protected override void ChangeState(Enums.PlayerStateType nextState)
    {
        // State is set even for an unknown value, and in that case the default branch only logs a
        // warning and leaves the previous StateMethod in place.
        State = nextState;

        switch (State)
        {
            case Enums.PlayerStateType.None:
                StateMethod = null;
                break;
            case Enums.PlayerStateType.Idle:
                StateMethod = IdleState;
                break;
            case Enums.PlayerStateType.Dying:
                StateMethod = DyingMethod;
                break;
            case Enums.PlayerStateType.Firing:
                StateMethod = FiringState;
                break;
            case Enums.PlayerStateType.Patrolling:
                StateMethod = PatrollingState;
                break;
            default:
                Logger.Warning("Ogre.cs, ChangeState(PlayerStateType): Unidentified nextState: " + nextState.ToString());
                break;
        }
    }

    /// <summary>
    /// Performs logic on FiringState
    /// </summary>
    protected override void FiringState()
    {
        // FiringState keeps doing nothing until a target is set.
        if (_target == null)
        {
            return;
        }

        Health targetHealth = _target.GetComponent<Health>();

        if (targetHealth != null
            && targetHealth.IsAlive
            && _health.IsAlive)
        {
            // Stops the agent on every frame in this state, so the ogre stands still while
            // attacking.
            _navMeshAgent.Stop();

            // With _lastAttackTime at 10 and _timeToAttack at 2, the next attack starts only once
            // Time.time passes 12.
            if((_lastAttackTime + _timeToAttack) < Time.time)
            {
                // Uses the ogre's own height so that it turns only about the vertical axis.
                transform.LookAt(new Vector3(_target.transform.position.x, transform.position.y, _target.transform.position.z));
                _lastAttackTime = Time.time;

                // With AgressionState.None no animation plays, but _lastAttackTime has still been
                // reset.
                switch(_aggressionState)
                {
                    case AgressionState.MeleeAttack:
                        _animationComponent.PlayAnimation(Enums.AnimationType.MeleeType1);
                        break;
                    case AgressionState.RangedAttack:
                        _animationComponent.PlayAnimation(Enums.AnimationType.Attack);
                        break;
                }
            }
        }
        else
        {
            // Reached when the target has no Health component, the target is dead, or the ogre is
            // dead.
            ChangeState(Enums.PlayerStateType.Idle);
        }
    }

    /// <summary>
    /// For animation event
    /// </summary>
    public void Punch()
    {
        // Animation event for the melee hit. It deals _damage as physical, non-critical damage to
        // the current target.
        if (_target == null)
        {
            return;
        }

        DamageReceiver damageReceiver = _target.GetComponent<DamageReceiver>();
        if (damageReceiver != null)
        {
            DamageInfo melleDamageInfo = new DamageInfo
            {
                AttackerId = _identification.UniqueId,
                DamageAmount = _damage,
                ElementOfDamage = Enums.DamageElement.Physical,
                IsCritical = false,
                DamagingGameItemLabel = string.Empty,
            };
            
            damageReceiver.TakeDamage(melleDamageInfo);
        }
    }

    /// <summary>
    /// For animation event
    /// </summary>
    public void Slam()
    {
        // The shockwave needs no target; it is spawned at the hand and only gets this ogre's id as
        // its owner.
        GameObject shockwaveObject = GameObjectManager.Instance.CreateObject("Particles/ShockwaveParticleEffect", _attackHand.position, Quaternion.identity);
        DamageDealer dealer = shockwaveObject.GetComponent<DamageDealer>();
        if (dealer != null)
        {
            dealer.OwnerId = _identification.UniqueId;
        }
    }

    /// <summary>
    /// For animation event.  Creates and fires bottle in the direction of target
    /// </summary>
    public void Throw()
    {
        if (_target == null)
        {
            return;
        }

        // A unit vector from the hand toward the target, so the projectile aims at wherever the
        // target stands when the event fires.
        Vector3 direction = (_target.transform.position - _attackHand.position).normalized;
        string weaponLabel = DEFAULT_WEAPON_LABEL;
        if (_playerProfile != null && _playerProfile.DefaultPrimaryWeaponLabel != null)
        {
            weaponLabel = _playerProfile.DefaultPrimaryWeaponLabel;
        }
        // The profile's data is passed on to CreateProjectile, and its Damage value is copied onto
        // the spawned dealer.
        WeaponProfile bottleWeaponProfile = ProfileManager.Instance.GetWeaponProfile(weaponLabel);

        GameObject shot = GameObjectManager.Instance.CreateProjectile(bottleWeaponProfile, _attackHand.position, _attackHand.rotation.eulerAngles, direction, bottleWeaponProfile.SerializeProjectile(), _photonView.ownerId);
        DamageDealer dealer = shot.GetComponent<DamageDealer>();
        if (dealer != null)
        {
            // Overwrites the dealer's damage with the weapon profile's value.
            dealer.Damage = bottleWeaponProfile.Damage;
            dealer.OwnerId = _identification.UniqueId;
        }
    }
}
