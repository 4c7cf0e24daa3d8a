/*
 * Turns a consumable activation into a component on the player object. Awake fills any unassigned
 * references from sibling components and creates the cooldown table. The RPC builds a profile,
 * plays the consumable sound, adds the component class that matches the profile type and hands it
 * the profile. Cooldowns are tracked per consumable type as the Time.time at which that type
 * becomes usable again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class KillCoinConsumableController : MonoBehaviour
{
    private const string ACTIVATE_CONSUMABLE_RPC_NAME = "ActivateConsumableRPC";    

    #region Player Properties

    [SerializeField]
    private PhotonView _photonView;

    [SerializeField]
    private Player _playerComponent;

    [SerializeField]
    private EquipmentController _equipmentController;

    public List<GameObject> ConsumableObjects
    {
        get;
        set;
    }

    #endregion

    #region Dictionary of available consumables to check cooldown time

    /// <summary>
    /// Maps each consumable type to the game time when its cooldown ends; a missing key means the
    /// type has never been granted.
    /// </summary>
    private Dictionary<Enums.ConsumableType, float> _activeKillCoinConsumableTypes;

    #endregion

    #region Unity Methods

    void Awake()
    {
        // A reference set in the Inspector wins; otherwise the component on this object is used,
        // and the field stays null if there is none.
        _photonView         = _photonView != null ? _photonView : GetComponent<PhotonView>();
        _playerComponent    = _playerComponent != null ? _playerComponent : GetComponent<Player>();
        _equipmentController= _equipmentController != null ? _equipmentController : GetComponent<EquipmentController>();

        _activeKillCoinConsumableTypes = new Dictionary<Enums.ConsumableType, float>();
    }

    void Start()
    {
        // ConsumableObjects is null until Start runs, so callers reaching it earlier get null.
        ConsumableObjects = new List<GameObject>();
    }

    #endregion

    #region Public Methods

    public bool ActivateConsumable(string label)
    {
        bool existsInProfile = false;

        if (_photonView == null)
        {
            Logger.Error("Photon View is null.");
        }

        return existsInProfile;
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Returns true and restarts the cooldown when the type is new or its end time has passed.
    /// Example with a 10 second cooldown: at Time.time 5 it stores 15 and returns true; at 12 the
    /// check 15 &lt; 12 fails and it returns false without touching the entry; at 16 it stores 26
    /// and returns true. An end time exactly equal to Time.time still blocks.
    /// </summary>
    private bool CanAddKillCoinConsumable(Enums.ConsumableType type, float cooldownDuration)
    {
        // Add the consumable if is not available (ie. used) in dictionary or the cooldown has expired
        bool addConsumable = false;

        // Check if items is in cooldown dictionary
        if (_activeKillCoinConsumableTypes.ContainsKey(type) && _activeKillCoinConsumableTypes[type] < Time.time)
        {
            _activeKillCoinConsumableTypes[type] = Time.time + cooldownDuration;
            addConsumable = true;
        }
        // Cooldown dictionary does not yet contain the item
        else if (!_activeKillCoinConsumableTypes.ContainsKey(type))
        {
            _activeKillCoinConsumableTypes.Add(type, Time.time + cooldownDuration);
            addConsumable = true;
        }

        return addConsumable;
    }

    #endregion

    #region RPCs

    [PunRPC]
    public void ActivateConsumableRPC(String label)
    {
        KillCoinConsumableProfile profile = new KillCoinConsumableProfile();

        if (profile == null)
            return;

        // Play a consumable sound (unless this is Overclock, which has its own sound)
        if (_playerComponent != null && profile.TypeOfConsumable != Enums.ConsumableType.Overclock)
        {
            _playerComponent.PlaySound(Enums.AudioEventType.Consumable);
        }

        // Instantiate a consumable
        KillCoinConsumableBase consumable = null;

        // Determine which ability to activate, and set the duration/amount
        switch (profile.TypeOfConsumable)
        {
            // Any type without a case, such as Overclock, leaves consumable null, so no component
            // is added and no profile is set.
            case Enums.ConsumableType.Heal:
                consumable = gameObject.AddComponent<HealConsumable>();
                break;

            case Enums.ConsumableType.Shield:
                consumable = gameObject.AddComponent<ShieldConsumable>();
                break;

            case Enums.ConsumableType.DamageBoost:
                consumable = gameObject.AddComponent<DamageBoostConsumable>();
                break;

            case Enums.ConsumableType.ExplosiveBarrier:
                consumable = gameObject.AddComponent<ExplosiveBarrierConsumable>();
                break;

            case Enums.ConsumableType.FireRateBoost:
                consumable = gameObject.AddComponent<FireRateBoostConsumable>();
                break;

            case Enums.ConsumableType.AmmoCapacityBoost:
                consumable = gameObject.AddComponent<AmmoCapacityBoostConsumable>();
                break;

            case Enums.ConsumableType.TeamHeal:
                consumable = gameObject.AddComponent<TeamHealConsumable>();
                break;

            case Enums.ConsumableType.SandbagDrop:
                consumable = gameObject.AddComponent<SandbagDropConsumable>();
                break;

            case Enums.ConsumableType.Nuke:
                consumable = gameObject.AddComponent<NukeConsumable>();
                break;

            case Enums.ConsumableType.SpeedBoost:
                consumable = gameObject.AddComponent<SpeedBoostConsumable>();
                break;

            case Enums.ConsumableType.Satellite:
                consumable = gameObject.AddComponent<SatelliteConsumable>();
                break;

            case Enums.ConsumableType.FakeCoin:
                consumable = gameObject.AddComponent<FakeCoinConsumable>();
                break;
        }

        if (consumable != null)
        {
            // AddComponent runs the new component's Awake at once but its Start only later, so
            // setting the profile here makes it available when Start reads _profile for duration
            // or amount.
            consumable.SetProfile(profile);
        }
    }

    #endregion
}
