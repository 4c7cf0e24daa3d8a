/*
 * Runs a networked event object made of several parts. After Photon instantiation it loads an
 * EventProfile. In Start it numbers the main part 0 and the listed parts 1..n, wires their damage
 * and death callbacks, and seeds health, kill coins and damage from the profile. It then starts
 * one spawn coroutine per part and calls the derived EventSetup. Derived classes supply EventSetup
 * and may override the physics hooks and handlers. The PlayPartAnimation RPC uses the same part
 * numbering, so both must keep the same order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Enums;
using ObmeLor.Common;
using UnityEngine;

public abstract class EventBase : MonoBehaviour
{
    /// <summary>
    /// Name of the PlayPartAnimation RPC method below. PUN addresses RPCs by method name, so
    /// renaming that method means changing this string.
    /// </summary>
    protected const string PLAY_PART_ANIMATION_RPC = "PlayPartAnimation";

    [SerializeField] protected EventPart _mainPart;
    [SerializeField] protected List<EventPart> _eventParts;

    protected bool _sustainEvent;
    protected bool _isDead;
    protected PhotonView _photonView;
    /// <summary>
    /// Backing delegate for EventDeath. It is protected, so derived classes can invoke it, while
    /// outside code can only add or remove handlers.
    /// </summary>
    protected Action<GameObject> _eventDeath;

    public EventProfile Profile { get; set; }
    public event Action<GameObject> EventDeath
    {
        add { _eventDeath += value; }
        remove { _eventDeath -= value; }
    }
    public bool IsDead { get { return _isDead; } }

    #region Abstract/Virtual Functions
    protected abstract void EventSetup();

    protected virtual void Awake()
    {
        _photonView = GetComponent<PhotonView>();
    }

    /// <summary>
    /// Reads the instantiation data: index 0 is the profile key into ProfileManager events, and
    /// index 2 is an optional sustain flag. Index 1 is not read here. The PhotonView is fetched
    /// again in case Awake has not set it yet.
    /// </summary>
    protected virtual void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        if (_photonView == null)
        {
            _photonView = GetComponent<PhotonView>();
        }

        if (_photonView.instantiationData.Length > 0)
        {
            Profile = ProfileManager.Instance.Events[(string)_photonView.instantiationData[0]];
        }

        if (_photonView.instantiationData.Length > 2 && _photonView.instantiationData[2] != null)
        {
            _sustainEvent = ObmeLor.Common.Parsers.ParseBoolean(_photonView.instantiationData[2]).Value;
        }
    }

    /// <summary>
    /// Profile must be set before Start whenever a main part or any listed part exists, and
    /// _eventParts must not be null.
    /// </summary>
    protected virtual void Start()
    {
        if (_mainPart != null)
        {
            _mainPart.SetCallbacks(HandleOnDamage, HandleOnDeath);

            _mainPart.PartId = 0;
            _mainPart.SetHealth(Profile.MainHealthPoints);
            _mainPart.KillCoinAmount = Profile.MainKillCoins;
            _mainPart.SetTopDamage(Profile.Damage);
        }

        for (int i = 0; i < _eventParts.Count; i++)
        {
            _eventParts[i].PartId = i + 1;
            _eventParts[i].SetCallbacks(HandleOnDamage, HandleOnDeath);

            _eventParts[i].SetHealth(Profile.SecondaryHealthPoints);
            _eventParts[i].KillCoinAmount = Profile.ExtraKillCoins;
            _eventParts[i].SetTopDamage(Profile.Damage);
        }

        SpawnEventParts();
    }

    /// <summary>
    /// Awards the dying part's kill coins to the local player only when the killer is on the local
    /// player's team. If either team lookup returns null, nothing is awarded.
    /// </summary>
    protected virtual void HandleOnDeath(EventPart part, int attackerId)
    {
        Team enemyTeam = BBLGameManager.Instance.GetPlayerTeam(IdManager.Instance.GetPlayerNetworkId(attackerId));
        Team myTeam = BBLGameManager.Instance.GetPlayerTeam(PhotonNetwork.player.ID);

        if (enemyTeam != null && myTeam != null && enemyTeam == myTeam)
        {
            BBLGameManager.Instance.ChangeKillCoins(part.KillCoinAmount);
        }
    }

    protected virtual void HandleOnDamage(EventPart part)
    {

    }
    #endregion

    void SpawnEventParts()
    {
        if (_mainPart != null)
        {
            StartCoroutine(SpawnRoutine(_mainPart));
        }

        foreach (EventPart eventPart in _eventParts)
        {
            StartCoroutine(SpawnRoutine(eventPart));
        }

        // EventSetup runs right after the coroutines start, while the spawn animations are still
        // playing.
        EventSetup();
    }

    /// <summary>
    /// Every part's coroutine calls both hooks. With three parts, DisablePhysics and EnablePhysics
    /// each run three times, and physics is re-enabled as soon as the first part's spawn clip ends.
    /// </summary>
    protected virtual IEnumerator SpawnRoutine(EventPart eventPart)
    {
        DisablePhysics();

        AnimationClip partSpawn = eventPart.PlayAnimation(AnimationType.Spawn);
        // Without a spawn clip physics and the idle animation start at once.
        if (partSpawn == null)
        {
            EnablePhysics();
            eventPart.PlayAnimation(AnimationType.Idle);
            yield break;
        }
        // For example, with a 1.5-second spawn clip the idle animation starts 1.5 seconds later.
        yield return new WaitForSeconds(partSpawn.length);

        EnablePhysics();
        eventPart.PlayAnimation(AnimationType.Idle);
    }

    protected virtual void DisablePhysics()
    {
        
    }

    protected virtual void EnablePhysics()
    {
        
    }

    protected IEnumerator HidePartAfterSeconds(EventPart eventPart, float time)
    {
        yield return new WaitForSeconds(time);
        eventPart.DisableRenderers();
    }

    /// <summary>
    /// partId 0 selects the main part, and any other id k selects _eventParts[k-1], matching the
    /// numbering in Start. animationType is an AnimationType value sent as an int.
    /// </summary>
    [PunRPC]
    protected void PlayPartAnimation(int partId, int animationType)
    {
        if (partId == 0)
        {
            _mainPart.PlayAnimation((AnimationType)animationType);
        }
        else
        {
            _eventParts[partId - 1].PlayAnimation((AnimationType)animationType);
        }
    }
}
