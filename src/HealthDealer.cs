/*
 * Heals objects touching this trigger: once when each collider first enters, and every physics
 * step while inside if constant healing is on. Only objects carrying a PhotonView owned by the
 * local client and a Health component are healed.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Attach to a game object (bullet, area effect, etc.) to heal to a PlayerMediator
/// </summary>
public class HealthDealer : MonoBehaviour
{
    [SerializeField]
    private PhotonView _photonView;

    [SerializeField]
    private bool _constantHealing = false;

    /// <summary>
    /// Entries are never removed or cleared, so a collider that leaves and returns is not healed
    /// again on entry.
    /// </summary>
    private List<Collider> _colliders;
    private ModifiableAttribute _healAmount;

    private void Awake()
    {
        _colliders = new List<Collider>();
        _healAmount = new ModifiableAttribute(0);
    }

    public float Healing
    {
        get { return _healAmount.ModifiedValue; }
        set { _healAmount.BaseValue = value; }
    }

    public bool CriticalHit { get; set; }
    
    private void OnTriggerEnter(Collider other)
    {
        if (!_colliders.Contains(other))
        {
            Heal(other);
            _colliders.Add(other);
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (!_constantHealing)
        {
            return;
        }

        Heal(other);
    }

    private void Heal(Collider other)
    {
        var photonView = other.GetComponent<PhotonView>();

        // The isMine check means each client heals only objects it owns.
        if (photonView != null && photonView.isMine)
        {
            var health = other.GetComponent<Health>();

            if (health != null)
            {
                health.Heal(_healAmount.ModifiedValue, false);
            }
        }
    }
}
