using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Attach to a game object (bullet, area effect, etc.) to deal damage to a DamageReceiver
/// </summary>
public class PeriodicDamageDealer : DamageDealer
{
    public float PeriodicDamageTick { get; set; }

    [SerializeField]
    private ParticleSystem[] _onDealtDamageParticles;

    protected float _timeToDamage;

    protected override void OnEnable()
    {
        base.OnEnable();

        // The first tick is due as soon as the object is enabled.
        _timeToDamage = Time.time;
    }

    /// <summary>
    /// Updates the collision properties of the applicable objects entering our space
    /// </summary>
    protected override void OnTriggerEnter(Collider other)
    {
        // Entering only registers the collider. Damage waits for the next tick in Update.
        if (!_collisions.Contains(other))
        {
            _collisions.Add(other);
        }
    }

    /// <summary>
    /// Updates the collision properties of the applicable objects leaving our space
    /// </summary>
    protected void OnTriggerExit(Collider other)
    {
        if (_collisions.Contains(other))
        {
            _collisions.Remove(other);
        }
    }

    private void Update()
    {
        // A tick of zero or less turns periodic damage off.
        if (PeriodicDamageTick > 0 && Time.time >= _timeToDamage)
        {
            // The next tick is scheduled from the current time, so frame delays push later ticks
            // back.
            _timeToDamage = Time.time + PeriodicDamageTick;

            foreach (var collision in _collisions)
            {
                // Destroyed colliders compare equal to null and are skipped, but they stay in the
                // list.
                if (collision != null)
                {
                    DealDamage(collision);
                }
            }

            // The particles restart on every tick, even when nothing was hit.
            foreach (var particle in _onDealtDamageParticles)
            {
                particle.Clear();
                particle.Play();
            }
        }
    }
}
