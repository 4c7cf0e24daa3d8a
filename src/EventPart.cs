using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A single destructible component of an event
/// </summary>
[RequireComponent(typeof(Health))]
public class EventPart : MonoBehaviour
{
    /// <summary>
    /// The spawn point for this event part
    /// </summary>
    [SerializeField]
    private SpawnPoint _spawnPoint;

    /// <summary>
    /// The root gameobject of this event part
    /// </summary>
    [SerializeField]
    private GameObject _rootGameObject;

    /// <summary>
    /// Particle effect spawned after death
    /// </summary>
    [SerializeField]
    private GameObject _deathExplosionPrefab;

    /// <summary>
    /// The collider that deals damage onto the player
    /// </summary>
    [SerializeField]
    private DamageDealer _topDamageDealer;

    /// <summary>
    /// Component that maintains animation control
    /// </summary>
    [SerializeField]
    private AnimationComponent _animationComponent;

    /// <summary>
    /// Lock on targetable component
    /// </summary>
    [SerializeField]
    private Targetable _targetableComponent;

    /// <summary>
    /// Manages health as well as events
    /// </summary>
    [SerializeField]
    private Health _health;

    /// <summary>
    /// List of renderers in child objects
    /// </summary>
    private List<Renderer> _renderers;

    /// <summary>
    /// List of colliders in the children that actually damage the player
    /// </summary>
    private List<Collider> _colliders;

    /// <summary>
    /// On taking damage event callback function
    /// </summary>
    private Action<EventPart> _damage;

    /// <summary>
    /// Death callback, receiving the part and the id of the attacker that killed it.
    /// </summary>
    private Action<EventPart, int> _death;

    /// <summary>
    /// ID of the part in relation to other parts of the event
    /// </summary>
    public int PartId { get; set; }

    /// <summary>
    /// Amount of coins to distribute on death
    /// </summary>
    public int KillCoinAmount { get; set; }

    /// <summary>
    /// Identification of how to find this unique object on the network
    /// </summary>
    public Identification Id { get; set; }

    /// <summary>
    /// Spawn point for the part
    /// </summary>
    public SpawnPoint SpawnPoint
    {
        get
        {
            return _spawnPoint;
        }
    }

    /// <summary>
    /// Returns whether or not the part is alive
    /// </summary>
    public bool IsAlive
    {
        get
        {
            return _health.IsAlive;
        }
    }

    /// <summary>
    /// Initializes data
    /// </summary>
    private void Awake()
    {
        // Serialized reference wins; the component is only looked up when none is assigned, and
        // RequireComponent guarantees it exists.
        if (_health == null)
        {
            _health = GetComponent<Health>();
        }

        // Without an explicit root the part's own object is used, so renderers and colliders are
        // gathered from this object's children.
        if (_rootGameObject == null)
        {
            _rootGameObject = gameObject;
        }

        // Cached once in Awake, so renderers or colliders added to the hierarchy later are never
        // disabled on death.
        _renderers = new List<Renderer>(_rootGameObject.GetComponentsInChildren<Renderer>());
        _colliders = new List<Collider>(_rootGameObject.GetComponentsInChildren<Collider>());

        // Registered in Awake so Id exists before Start hands its UniqueId to the damage receiver.
        Id = IdManager.Instance.AddSceneObject(name, gameObject);
    }

    /// <summary>
    /// Subscribes to the health events and assigns the damage receiver's owner
    /// </summary>
    private void Start()
    {
        // Subscribed in Start rather than Awake, after the owner has had a chance to call
        // SetCallbacks and SetHealth.
        _health.OnDamage += HandleOnDamage;
        _health.OnDeath += HandleOnDeath;
        _health.HealthDamageReceiver.OwnerId = Id.UniqueId;
    }

    /// <summary>
    /// On death handler that tears apart the event object into pieces
    /// </summary>
    /// <param name="info">Damage information in regards to death</param>
    private void HandleOnDeath(DamageInfo info)
    {
        // The lock-on component goes first so nothing can target the part while the death callback
        // and animation run.
        DestroyTargetableComponent();

        // The attacker id is forwarded so the owning event can credit kills and challenge points.
        if (_death != null)
        {
            _death(this, info.AttackerId);
        }

        if (_topDamageDealer != null)
        {
            _topDamageDealer.gameObject.TrySetActive(false, true);
        }

        DestroyPart();
    }

    /// <summary>
    /// Handles when the part takes damage from something
    /// </summary>
    /// <param name="health">Health class passing the event</param>
    /// <param name="damage">The amount of damage taken</param>
    private void HandleOnDamage(Health health, float damage, bool crit)
    {
        if (_damage != null)
        {
            _damage(this);
        }
    }

    /// <summary>
    /// Assigns new death callback options
    /// </summary>
    /// <param name="damage">Callback function to receive on taking damage</param>
    /// <param name="death">Callback function to receive on death of the part</param>
    public void SetCallbacks(Action<EventPart> damage, Action<EventPart, int> death)
    {
        _damage = damage;
        _death = death;
    }

    /// <summary>
    /// Plays death animation and destroys the object if set so
    /// </summary>
    private void DestroyPart()
    {
        // With no animation component the part is never hidden here; renderers and colliders stay
        // enabled.
        if (_animationComponent != null)
        {
            AnimationClip clip = _animationComponent.PlayAnimation(Enums.AnimationType.Death);

            if (_deathExplosionPrefab != null)
            {
                // A missing death clip gives a zero delay, so the explosion spawns on the next
                // frame instead of waiting.
                float clipSecondDelay = clip != null ? clip.length : 0;
                StartCoroutine(DestroyPartRoutine(clipSecondDelay));
            }
        }
    }

    /// <summary>
    /// Spawns the death explosion prefab after the given delay
    /// </summary>
    /// <param name="secondsDelayed">Seconds to wait before spawning a prefab</param>
    private IEnumerator DestroyPartRoutine(float secondsDelayed)
    {
        yield return new WaitForSeconds(secondsDelayed);

        Instantiate(_deathExplosionPrefab, transform.position, transform.rotation);

        DisableRenderers();
        DisableColliders();
    }

    /// <summary>
    /// Destroys the lock on component
    /// </summary>
    public void DestroyTargetableComponent()
    {
        if (_targetableComponent != null)
        {
            Destroy(_targetableComponent);
        }
    }

    /// <summary>
    /// Disables all colliders 
    /// </summary>
    public void DisableColliders()
    {
        foreach (Collider collider in _colliders)
        {
            collider.enabled = false;
        }
    }

    /// <summary>
    /// Disables all renderers 
    /// </summary>
    public void DisableRenderers()
    {
        foreach (Renderer renderer in _renderers)
        {
            if (renderer != null)
            {
                renderer.enabled = false;
            }
        }
    }

    /// <summary>
    /// Sets up the max health of the part
    /// </summary>
    /// <param name="maxHealth">The amount for both starting and max health</param>
    public void SetHealth(float maxHealth)
    {
        if (_health != null)
        {
            // Current and max health are both set to the given amount, so the part always starts
            // at full health.
            _health.Init(maxHealth, maxHealth, 0f);
            _health.UpdateHealth();
        }
    }

    /// <summary>
    /// Sets the damage of the top most damageable object alone
    /// </summary>
    /// <param name="damage">The amount of damage that collider deals</param>
    public void SetTopDamage(float damage)
    {
        if (_topDamageDealer != null)
        {
            _topDamageDealer.Damage = damage;
        }
    }

    /// <summary>
    /// Returns the played clip so callers can time follow-up work by its length; null when the part
    /// has no animation component.
    /// </summary>
    public AnimationClip PlayAnimation(Enums.AnimationType animationType)
    {
        return _animationComponent != null ? _animationComponent.PlayAnimation(animationType) : null;
    }
}
