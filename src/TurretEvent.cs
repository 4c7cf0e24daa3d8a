using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Event made up of turret parts that fire at players
/// </summary>
public class TurretEvent : EventBase
{
    #region Variables & Properties
    // Time delayed after death to destroy the object
    private const float DESTROY_DELAY = 5.0f;

    // Passed RPC function that an object is dead
    private const string IS_DEAD_RPC = "IsDead";

    /// <summary>
    /// Name used when registering this event as a scene object.
    /// </summary>
    private const string TURRET_NAME = "Turret";

    /// <summary>
    /// Scene identity handed to each turret as its weapon owner id.
    /// </summary>
    private Identification _identification;

    // List of turret logics with the event part as a key
    private Dictionary<EventPart, TurretLogic> _turretLogicDictionary;
    #endregion

    #region Functions
    /// <summary>
    /// Initializes variables
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        _turretLogicDictionary = new Dictionary<EventPart, TurretLogic>();
        _identification = IdManager.Instance.AddSceneObject(TURRET_NAME, gameObject);

        PhotonConnectionManager.Instance.OnMasterClientSwitchedEvent += HandleOnMasterClientSwitchedEvent;
    }

    /// <summary>
    /// Turrets fire only on the master, so on a host change they are retired instead of handed
    /// over.
    /// </summary>
    private void HandleOnMasterClientSwitchedEvent(PhotonPlayer obj)
    {
        StopAllCoroutines();
        // Pending coroutines are stopped first so the leave timer cannot run Leave a second time.
        Leave();
    }

    protected override void Start()
    {
        base.Start();

        if (!_sustainEvent)
        {
            // The lifetime reuses the profile's SmallMinimumSpawnTime in seconds.
            StartCoroutine(LeaveRoutine());
        }
    }

    /// <summary>
    /// Initializes the turret script and passes over needed caller event delegates
    /// </summary>
    protected override void EventSetup()
    {
        InitializeTurretLogic(_mainPart);

        foreach (EventPart part in _eventParts)
        {
            InitializeTurretLogic(part);
        }
    }

    /// <summary>
    /// Initializes the turret logic class on an existing part
    /// </summary>
    /// <param name="eventPart">Part holding the turret logic</param>
    private void InitializeTurretLogic(EventPart eventPart)
    {
        if (eventPart != null)
        {
            // Without a weapon profile the part gets no turret logic and never fires.
            WeaponProfile weaponProfile = ProfileManager.Instance.GetWeaponProfile(Profile.WeaponLabel);

            if (weaponProfile == null)
            {
                Logger.Warning("Turret has no weapon profile: " + Profile.WeaponLabel);
                return;
            }

            TurretLogic turretLogic = eventPart.gameObject.GetComponent<TurretLogic>();

            if (turretLogic != null)
            {
                turretLogic.Initialize(weaponProfile, Profile.AttackRange, _identification.UniqueId, eventPart.PartId);
                turretLogic.WeaponFiredEvent += HandleTurretLogicWeaponFiredEvent;
                // Throws if the same part is initialized twice, such as when _mainPart also
                // appears in _eventParts.
                _turretLogicDictionary.Add(eventPart, turretLogic);
            }
        }
    }

    private void HandleTurretLogicWeaponFiredEvent(int partId)
    {
        // Fire animations are mirrored to other clients by part id.
        _photonView.RPC(PLAY_PART_ANIMATION_RPC, PhotonTargets.Others, partId, (int)Enums.AnimationType.Attack);
    }

    /// <summary>
    /// Handles when any part is destroyed
    /// </summary>
    /// <param name="part">The part that was destroyed</param>
    /// <param name="attackerId">Id of the attacker that destroyed the part</param>
    /// <remarks>Page 9 of event</remarks>
    protected override void HandleOnDeath(EventPart part, int attackerId)
    {
        // Death and destruction are decided only on the master client.
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        base.HandleOnDeath(part, attackerId);

        // The event dies only once the main part and every other part are dead.
        if (!_mainPart.IsAlive)
        {
            _isDead = true;

            foreach (EventPart eventPart in _eventParts)
            {
                if (eventPart.IsAlive)
                {
                    _isDead = false;
                }
            }

            if (_isDead)
            {
                GameObjectManager.Instance.DestroyGameObject(gameObject, DESTROY_DELAY);

                if (_eventDeath != null)
                {
                    _eventDeath(gameObject);
                }
            }
        }
    }
    #endregion

    private IEnumerator LeaveRoutine()
    {
        yield return new WaitForSeconds(Profile.SmallMinimumSpawnTime);

        Leave();
    }

    private void Leave()
    {
        // Parts are retired, not killed, so death callbacks and coin rewards are not raised.
        DisablePart(_mainPart);

        foreach (EventPart part in _eventParts)
        {
            DisablePart(part);
        }

        _isDead = true;
        GameObjectManager.Instance.DestroyGameObject(gameObject, DESTROY_DELAY);

        if (_eventDeath != null)
        {
            _eventDeath(gameObject);
        }
    }

    private void DisablePart(EventPart part)
    {
        if (part != null)
        {
            part.DisableColliders();
            part.DestroyTargetableComponent();

            // Dead parts already played their death sequence, so only living ones get the leave
            // animation.
            if (part.IsAlive)
            {
                if (_turretLogicDictionary.ContainsKey(part) &&
                    _turretLogicDictionary[part] != null)
                {
                    _turretLogicDictionary[part].SetIsDead(true);
                }

                AnimationClip partDeath = part.PlayAnimation(Enums.AnimationType.DeathAux);

                if (partDeath != null)
                {
                    // With no leave clip the part is never hidden here.
                    StartCoroutine(HidePartAfterSeconds(part, partDeath.length));
                }
            }
        }
    }

    private void OnDestroy()
    {
        PhotonConnectionManager.Instance.OnMasterClientSwitchedEvent -= HandleOnMasterClientSwitchedEvent;
    }
}
