using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Attach to a game object (bullet, area effect, etc.) to deal damage to a Damage Receiver
/// </summary>
public class DamageDealer : MonoBehaviour
{
    /// <summary>
    /// The explicit accessors keep a protected backing delegate, so subclasses can invoke
    /// _onDealtDamage directly.
    /// </summary>
    public event Action<DamageDealer, DamageReceiver> OnDealtDamage
    {
        add
        {
            _onDealtDamage += value;
        }
        remove
        {
            _onDealtDamage -= value;
        }
    }

    [SerializeField]
    protected bool _canHurtOwner = true;

    [SerializeField]
    protected Enums.DamageElement _damageElement;

    [SerializeField]
    protected Enums.DamageType _damageType;

    [SerializeField]
    protected bool _overrideGlobalFriendlyFire = false;

    [SerializeField]
    protected bool _constantDamage = false;

    [SerializeField]
    protected bool _instantKill = false;

    protected bool _criticalHit = false;

    protected string _damagingItemProfileLabel;

    protected System.Action<DamageDealer, DamageReceiver> _onDealtDamage;
    protected List<Collider> _collisions = new List<Collider>();
    protected Vector3 _fallOffPoint;
    protected bool _doesFallOffDamaage;
    protected float _fallOffPercentMultiplier = 1f;
    protected float _fallOffUnitScale = 1f;
    protected float _maxPercentFallOff = 0.8f;
    protected float _percentFallOffPerUnit;

    protected ModifiableAttribute _damage = new ModifiableAttribute(0);        // Amount of damage dealt

    public int OwnerId { get; set; }                                    // Tells us the uniqueID that owns this collider

    public bool ConstantDamage
    {
        get { return _constantDamage; }
        set
        {
            _constantDamage = value;
        }
    }

    /// <summary>
    /// Reads include active modifiers. Writes change only the base value, so modifiers that are
    /// already applied stay in effect.
    /// </summary>
    public float Damage
    {
        get { return _damage.ModifiedValue; }
        set { _damage.BaseValue = value; }
    }

    public float DamageMultiplier
    {
        get { return _damage.ModifiedMultiplier; }
    }

    public bool CriticalHit
    {
        get { return _criticalHit; }
        set { _criticalHit = value; }
    }

    public string DamagingItemProfileLabel
    {
        get { return _damagingItemProfileLabel; }
        set { _damagingItemProfileLabel = value; }
    }

    /// <summary>
    /// Updates the collision properties of the applicable objects entering our space
    /// </summary>
    protected virtual void OnTriggerEnter(Collider other)
    {
        // Each collider is damaged at most once per enable. OnEnable clears the list, so a
        // re-enabled object can hit the same colliders again.
        if (!_collisions.Contains(other))
        {
            DealDamage(other);
            _collisions.Add(other);
        }
    }

    protected virtual void OnEnable()
    {
        _collisions.Clear();
    }

    /// <summary>
    /// Called for trigger colliders that have constant damage enabled
    /// </summary>
    protected virtual void OnTriggerStay(Collider other)
    {
        // Constant damage applies on every stay callback, independent of the once-per-collider
        // list used on enter.
        if (!ConstantDamage)
        {
            return;
        }

        DealDamage(other);
    }

    /// <summary>
    /// Deals damage to a target if it is a valid damage receiver
    /// </summary>
    protected virtual bool DealDamage(Collider other)
    {
        DamageReceiver damageReceiver = other.gameObject.GetComponent<DamageReceiver>();

        if (damageReceiver != null)
        {
            // A hit on the owner gets past the next check only when _canHurtOwner is set.
            bool hitsOwner = OwnerId == damageReceiver.OwnerId;

            if (_canHurtOwner || !hitsOwner)
            {
                int damageOwnerID = IdManager.Instance.GetPlayerNetworkId(OwnerId);
                int receiverOwnerID = IdManager.Instance.GetPlayerNetworkId(damageReceiver.OwnerId);

                // Only allow players to hit other players on different teams
                if (PlayersOnSameTeam(damageOwnerID, receiverOwnerID) && (!_canHurtOwner || !hitsOwner) && !BBLGameManager.Instance.FriendlyFire && !_overrideGlobalFriendlyFire)
                {
                    // A self-hit allowed by _canHurtOwner skips the team rule. Any other same-team
                    // hit is dropped unless global friendly fire or this dealer's override is on.
                    return false;
                }

                Health health = damageReceiver.GetComponent<Health>();

                // A target with no Health component, or one that is already dead, takes nothing
                // and raises no event.
                if (health != null && health.IsAlive)
                {
                    // Determine the amount of damage dealt, based on distance
                    var damageAmount = CalculateDamage(other);

                    // Instant kill replaces the fall-off amount with the target's max health. This
                    // assignment also sets the base Damage of this dealer.
                    if (_instantKill == true)
                    {
                        Damage = health.MaxHealth;

                        damageAmount = Damage;
                    }

                    // If we deal damage
                    if (damageAmount > 0)
                    {
                        // Make the damage receiver take damage
                        var damageInfo = new DamageInfo { VictimId = damageReceiver.OwnerId, AttackerId = OwnerId, DamageAmount = damageAmount, ElementOfDamage = _damageElement, IsCritical = _criticalHit, DamagingGameItemLabel = _damagingItemProfileLabel, TypeOfDamage = _damageType };
                        MakeReceiverTakeDamage(damageReceiver, damageInfo);

                        // Damage dealt event
                        if (_onDealtDamage != null)
                        {
                            _onDealtDamage(this, damageReceiver);
                        }

                        // Returns true only when a positive amount was passed to the receiver.
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Handles calling a receivers egts damaged method, can be overridden to make the bullet do different actions after causing damage
    /// </summary>
    protected virtual void MakeReceiverTakeDamage(DamageReceiver damageReceiver, DamageInfo info)
    {
        if (damageReceiver != null)
        {
            // Applies the damage locally through TakeDamage. That method raises OnDamage only on
            // the client that owns the receiver, or when it has no PhotonView.
            damageReceiver.TakeDamage(info);
        }
        else
        {
            Logger.Error("cannot damage a null receiver");
        }
    }

    /// <summary>
    /// Determines the amount to damage to deal, based on distance to shooter
    /// </summary>
    protected virtual float CalculateDamage(Collider other)
    {
        float amt = Damage;

        // A hit within one unit of the fall-off point does full damage. Example: unit 1, distance
        // 3.5, 0.1 per unit and multiplier 1 give 3 units and a 0.3 reduction, so 70% lands. The
        // cap of 0.8 keeps at least 20%.
        if (_doesFallOffDamaage && _fallOffUnitScale > 0)
        {
            float distance = Vector3.Distance(_fallOffPoint, other.ClosestPointOnBounds(_fallOffPoint));

            if (distance > _fallOffUnitScale)
            {
                float numFallOffUnits = Mathf.Floor(distance / _fallOffUnitScale);
                float percentMultiplier = 1f - Mathf.Clamp(numFallOffUnits * _fallOffPercentMultiplier * _percentFallOffPerUnit, 0, _maxPercentFallOff);
                amt *= percentMultiplier;
            }
        }

        return amt;
    }

    protected bool PlayersOnSameTeam(int playerId1, int playerId2)
    {
        Team playerTeam = BBLGameManager.Instance.GetPlayerTeam(playerId1);
        Team otherTeam = BBLGameManager.Instance.GetPlayerTeam(playerId2);

        // If either player has no team, the two never count as teammates.
        return playerTeam != null && otherTeam != null && playerTeam.TeamId == otherTeam.TeamId;
    }

    /// <summary>
    /// The modifier is applied on top of the base damage and is read back through Damage and
    /// DamageMultiplier.
    /// </summary>
    public void AddModifiedDamage(float duration, float amount)
    {
        _damage.AddModifier(duration, amount);
    }

    public void ResetStats()
    {
        _damage.ClearModifiers();
    }
}
