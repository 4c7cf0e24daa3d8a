/*
 * Shared base for consumable effects that are added as components to a player object. Awake caches
 * the sibling components and routes the health death event into Finish. Each effect therefore ends
 * either on death or, through WaitForEffectDuration, after the profile's duration.
 */
using UnityEngine;
using System.Collections;

public abstract class KillCoinConsumableBase : MonoBehaviour
{
    protected const string KILL_COIN_CONSUMABLES = Constants.ResourcesPaths.KILL_COIN_CONSUMABLES;

    //Game Objects
    protected GameObject _spawnedObject;

    //Resources
    protected PhotonView _photonView;
    protected Health _health;
    protected Player _player;
    protected EquipmentController _equipmentController;
    protected InputStrategyBase _inputStrategy;

    //Values
    protected KillCoinConsumableProfile _profile;

    protected virtual void Awake()
    {
        _photonView = GetComponent<PhotonView>();
        _health = GetComponent<Health>();
        _player = GetComponent<Player>();
        _equipmentController = GetComponent<EquipmentController>();
        _inputStrategy = GetComponent<InputStrategyBase>();

        if (_health != null)
        {
            _health.OnDeath += Finish;
        }
    }

    protected IEnumerator WaitForEffectDuration()
    {
        // Wait for duration of ability
        if (_profile != null)
        {
            // With no profile there is no wait, so Finish runs during the StartCoroutine call
            // itself.
            yield return new WaitForSeconds(_profile.Duration);
        }

        Finish(new DamageInfo());
    }

    protected abstract void Finish(DamageInfo info);

    public void SetProfile(KillCoinConsumableProfile profile)
    {
        _profile = profile;
    }
}
