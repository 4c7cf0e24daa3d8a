/*
 * Trigger volume that slows players who touch it. Each qualifying contact adds a timed
 * movement-speed modifier to the Player, once on entry, or on every physics step inside the volume
 * when _constant is set. The friendly-fire mode and the owner of _photonview decide which
 * colliders count.
 */
using UnityEngine;
using System.Collections.Generic;
using ObmeLor.Common;
using Enums;

[RequireComponent(typeof(Collider))]
public class MovementModifier : MonoBehaviour
{
    [SerializeField] bool _constant;
    [SerializeField] PhotonView _photonview;
    [SerializeField] Enums.FriendlyFireMode _friendlyFireMode;
    [SerializeField] float _movementModifier = 0.5f;
    [SerializeField] float _secondsModified = 1;
    /// <summary>
    /// Caches Player components by GameObject so GetComponent isn't repeated. Objects without a
    /// Player are never cached, so they are looked up again on every contact.
    /// </summary>
    Dictionary<GameObject, Player> _playerComponents = new Dictionary<GameObject, Player>();

    public float MovementSpeedPercent
    {
        get { return _movementModifier; }
        set { _movementModifier = value; }
    }
    public float SecondsModified
    {
        get { return _secondsModified; }
        set { _secondsModified = value; }
    }
    public bool ConstantTrigger
    {
        get { return _constant; }
        set { _constant = value; }
    }
    
    void OnTriggerEnter(Collider other)
    {
        if (DetermineFriendlyFire.ShouldCollideWithObject(_friendlyFireMode, _photonview.owner, other))
        {
            SlowTrigger(other);
        }
    }
    void OnTriggerStay(Collider other)
    {
        if (!_constant)
            return;

        if (DetermineFriendlyFire.ShouldCollideWithObject(_friendlyFireMode, _photonview.owner, other))
        {
            SlowTrigger(other);
        }
    }
    void SlowTrigger(Collider other)
    {
        if(_playerComponents.ContainsKey(other.gameObject))
        {
            // With the default values, each call adds a 0.5 modifier lasting 1 second.
            _playerComponents[other.gameObject].MovementSpeed.AddModifier(_secondsModified, _movementModifier);
        }
        else
        {
            Player playerComponent = other.gameObject.GetComponent<Player>();
            if(playerComponent != null)
            {
                playerComponent.MovementSpeed.AddModifier(_secondsModified, _movementModifier);
                _playerComponents.Add(other.gameObject, playerComponent);
            }
        }
    }
}
