/*
 * Runs a monkey enemy that throws objects at players inside a proximity trigger. On the master
 * client, the trigger handlers keep _targetsInRange up to date. FindNewTarget takes the earliest
 * entry and shares it with the other clients through SetTargetRPC. FiringState faces the target
 * and plays the attack animation on a cooldown, and the animation event MakeAndThrowObject spawns
 * the projectile. When the target dies or leaves, the next one in range is picked, or else the
 * monkey goes back to Idle. OnPhotonSerializeView calls ChangeState again after a synced state
 * change, so remote copies install the matching StateMethod.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// The AI for the what monkey enemy
/// </summary>
public class WhatMonkey : AIInput
{
    [SerializeField]
    private Transform _attackHand;
    [SerializeField]
    private TriggerHandler _proximityTrigger;
    [SerializeField]
    private LayerMask _triggeringLayerMask;

    /// <summary>
    /// Kept in order of entry, with duplicates skipped; FindNewTarget always takes index 0, so the
    /// earliest arrival still in range is chosen first.
    /// </summary>
    private List<GameObject> _targetsInRange = new List<GameObject>();

    protected override void Start()
    {
        base.Start();

        // Ties this monkey's health to the current event when that event has a WhatMonkeyEvent
        // component.
        WhatMonkeyEvent whatEvent = BBLGameManager.Instance.CurrentEvent.GetComponent<WhatMonkeyEvent>();
        if (whatEvent != null)
        {
            whatEvent.AssignDeathEvent(_health);
        }

        _proximityTrigger.TriggerEnter += OnProximityTriggerEnter;
        _proximityTrigger.TriggerExit += OnProximityTriggerExit;
    }

    /// <summary>
    /// Called every time the player's state changes.  Use this function for initial setup, etc.
    /// </summary>
    protected override void ChangeState(Enums.PlayerStateType nextState)
    {
        State = nextState;

        switch (State)
        {
            case Enums.PlayerStateType.None:
                StateMethod = null;
                break;
            case Enums.PlayerStateType.Idle:
                StateMethod = IdleState;
                break;
            // Spawning reuses the idle behaviour; an unlisted state such as Patrolling only logs a
            // warning and keeps the previous StateMethod.
            case Enums.PlayerStateType.Spawning:
                StateMethod = IdleState;
                break;
            case Enums.PlayerStateType.Dying:
                StateMethod = DyingMethod;
                break;
            case Enums.PlayerStateType.Firing:
                StateMethod = FiringState;
                break;

            default:
                Logger.Warning("AIInput.cs, ChangeState(PlayerStateType): Unidentified nextState: " + nextState.ToString());
                break;
        }
    }

    /// <summary>
    /// Performs logic on FiringState
    /// </summary>
    protected override void FiringState()
    {
        bool targetAlive = false;

        if (_target == null)
        {
            return;
        }

        Health health = _target.GetComponent<Health>();

        if (health != null)
        {
            // Counts as alive only when both the target and the monkey are alive; with no Health
            // component on the target, this stays false.
            targetAlive = health.IsAlive && _health.IsAlive;
        }

        if (targetAlive)
        {
            // With _lastAttackTime at 10 and _timeToAttack at 3, the next throw animation starts
            // only after Time.time passes 13.
            if ((_lastAttackTime + _timeToAttack) < Time.time)
            {
                transform.LookAt(new Vector3(_target.transform.position.x, transform.position.y, _target.transform.position.z));
                _lastAttackTime = Time.time;
                _animationComponent.PlayAnimation(Enums.AnimationType.Attack);
            }
        }
        else
        {
            // If the target is alive but the monkey is dead, nothing happens; otherwise the lost
            // target is removed and a replacement is sought.
            if (health == null || !health.IsAlive)
            {
                _targetsInRange.Remove(_target);
                bool foundTarget = FindNewTarget();
                if (!foundTarget)
                {
                    ChangeState(Enums.PlayerStateType.Idle);
                }
            }
        }
    }

    /// <summary>
    /// Animation Event: Creates an object and throws it at the current target
    /// </summary>
    public void MakeAndThrowObject()
    {
        // Only the master client spawns the projectile, aimed from the monkey's position toward
        // the target.
        if (PhotonNetwork.player.isMasterClient
            && _target != null)
        {
            Vector3 direction = (_target.transform.position - transform.position).normalized;
            WeaponProfile whatWeaponProfile = ProfileManager.Instance.GetWeaponProfile(_playerProfile.DefaultPrimaryWeaponLabel);
            GameObjectManager.Instance.CreateProjectile(whatWeaponProfile, _attackHand.position, _attackHand.rotation.eulerAngles, direction, whatWeaponProfile.SerializeProjectile(), _photonView.ownerId, 100.0f);
        }
        else
        {
            // On other clients, and on the master when there is no target, the legacy Animation
            // component is stopped and no object is thrown.
            GetComponent<Animation>().Stop();
        }
    }

    protected override void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // The state is captured before the base class reads the stream, so a change that arrives
        // over the network can be detected.
        Enums.PlayerStateType oldState = State;
        base.OnPhotonSerializeView(stream, info);

        if (oldState != State)
        {
            ChangeState(State);
        }
    }

    private bool FindNewTarget()
    {
        if (_targetsInRange.Count > 0)
        {
            _target = _targetsInRange[0];
            // Sends the target's PhotonView id to the other clients, so the target must carry a
            // PhotonView.
            PhotonNetwork.RPC(_photonView, "SetTargetRPC", PhotonTargets.Others, false, _target.GetPhotonView().viewID);
            return true;
        }
        else
        {
            _target = null;
            return false;
        }
    }

    private void OnProximityTriggerEnter(Collider c)
    {
        if (PhotonNetwork.isMasterClient 
            && (1 << c.gameObject.layer) == (int)_triggeringLayerMask)
        {
            if (!_targetsInRange.Contains(c.gameObject))
            {
                _targetsInRange.Add(c.gameObject);
            }

            // While the monkey is already firing, a new arrival is only queued in the list; the
            // current target is kept.
            if(State != Enums.PlayerStateType.Firing)
            {
                if(_target == null)
                {
                    FindNewTarget();
                }
                ChangeState(Enums.PlayerStateType.Firing);
            }
        }
    }

    private void OnProximityTriggerExit(Collider c)
    {
        if (PhotonNetwork.isMasterClient 
            && (1 << c.gameObject.layer) == (int)_triggeringLayerMask)
        {
            _targetsInRange.Remove(c.gameObject);

            // If the object leaving is not the current target, it is only removed from the list.
            if(_target == c.gameObject)
            {
                _target = null;
                if(FindNewTarget())
                {
                    ChangeState(Enums.PlayerStateType.Firing);
                }
                else
                {
                    ChangeState(Enums.PlayerStateType.Idle);
                }
            }
        }
    }

    [PunRPC]
    protected void SetTargetRPC(int photonViewId)
    {
        // Looks up the view id locally, so each client resolves the same networked target object.
        PhotonView view = PhotonNetwork.networkingPeer.GetPhotonView(photonViewId);
        _target = view.gameObject;
    } 
}
