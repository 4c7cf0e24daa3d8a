using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// basically a flag to say this object is targetable, used by the sticky aiming to determine whether or not this collider can be locked on.
/// </summary>
public class Targetable : MonoBehaviour
{
    // holds all of the targetable objects
    private static List<Targetable> _targetableList;
    public static List<Targetable> TargetableList
    {
        get
        {
            // Lazy creation lets the list be read before any Targetable has run Awake.
            _targetableList = _targetableList ?? new List<Targetable>();
            return _targetableList;
        }
    }

    private Bounds _targetBounds;

    // looks for Collider Bounds if exists
    // then look for Renderer Bounds
    public Bounds TargetBounds
    {
        get
        {
            // The bounds are fetched on every read, so they follow a moving target; if neither a
            // collider nor a renderer exists, the last cached value, or an empty default, is
            // returned.
            if (GetComponent<Collider>() != null)
            {
                _targetBounds = GetComponent<Collider>().bounds;
            }
            else if (GetComponent<Renderer>() != null)
            {
                _targetBounds = GetComponent<Renderer>().bounds;
            }
            return _targetBounds;
        }
    }

    void Awake()
    {
        // The list is static and shared by every instance, so registration here and removal on
        // death or destroy keep it limited to live candidates.
        _targetableList = _targetableList ?? new List<Targetable>();
        _targetableList.Add(this);

        Health theHealth = GetComponent<Health>();
        if (theHealth != null)
        {
            theHealth.OnDeath += DisableTargeting;
            theHealth.OnHeal += EnableTargeting;
            theHealth.OnRegen += EnableTargeting;
        }
    }

    void Start()
    {
        // destroy the component if its for a teammate
        if (OnLocalTeam())
        {
            // Teammates stay in the list from Awake until this destroy, and OnDestroy removes
            // them.
            Destroy(this);
        }
    }

    bool OnLocalTeam()
    {
        PhotonView photonView = GetComponent<PhotonView>();
        if (photonView != null)
        {
            bool isPlayer = GetComponent<Player>() != null;
            bool isAI = GetComponent<AIInput>() != null || gameObject.layer == LayerMask.NameToLayer("AI");

            // Players and any networked object that is not AI are compared by team; AI with a
            // PhotonView is always treated as an opponent.
            if (isPlayer || !isAI)
            {
                Team otherUserTeam = BBLGameManager.Instance.GetPlayerTeam(photonView.ownerId);
                Team localUserTeam = BBLGameManager.Instance.GetPlayerTeam(PhotonNetwork.player.ID);
                // The object casts make this a reference comparison, so two team objects match
                // only when they are the same instance.
                return (object)otherUserTeam == (object)localUserTeam;
            }
        }

        return false;
    }

    void DisableTargeting(DamageInfo info)
    {
        _targetableList.Remove(this);
    }

    void EnableTargeting(Health health)
    {
        // Heal and regen add the target back only at full health and never twice, so a partly
        // healed dead target stays untargetable.
        if (health.CurrentHealth == health.MaxHealth && !_targetableList.Contains(this))
        {
            _targetableList.Add(this);
        }
    }

    void OnDestroy()
    {
        _targetableList.Remove(this);

        Health theHealth = GetComponent<Health>();
        if (theHealth != null)
        {
            theHealth.OnDeath -= DisableTargeting;
            theHealth.OnHeal -= EnableTargeting;
            theHealth.OnRegen -= EnableTargeting;            
        }
    }
}
