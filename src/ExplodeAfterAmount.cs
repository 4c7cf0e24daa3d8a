/*
 * Status effect that spawns an explosion prefab each time its timer fills, for a set number of
 * explosions, and then removes itself. Attributes from the profile set the fill duration, the
 * count and whether the timer fills by itself. The base class's EffectLoop calls UpdateEffect on
 * each tick. Without the damage-over-time flag the timer only advances through outside UpdateValue
 * calls and drains back toward its start in between. Each explosion gets its owner, damage and
 * lifetime from WeaponProfile.
 */
using System.Collections.Generic;
using System.Globalization;
using ObmeLor.Common;
using UnityEngine;

public class ExplodeAfterAmount : StatusEffectBase
{
    /// <summary>
    /// This Flag is set only on the Remote player, whenever an explosion is triggered and Object with this attribute element is to be destroyed. 
    /// This is done to avoid calling Photon Destroy indirectly from a Remote Client. The object is destroyed by the Buff Sync message call from the Master/Local client.
    /// </summary>
    public bool ShouldDestroyObject { get; set; }

    private float _durationToExplode;
    private float _currentTime; // this ticks up and down depending on the isDot flag
    private float _startTime;
    private bool _isDot;
    private string _explosionPrefabName;
    /// <summary>
    /// Defaults to one explosion when the profile has no TimesToExplode attribute.
    /// </summary>
    private int _timesToExplode = 1;
    /// <summary>
    /// Scales WeaponProfile.ExplosionDamage for every explosion; for example, 40 × 1.5 gives 60
    /// damage.
    /// </summary>
    private float _damageMultiplier = 1f;
    public float DamageMultiplier
    {
        get { return _damageMultiplier; }
        set { _damageMultiplier = value; }
    }

    protected override void Start()
    {
        base.Start();
        // base.Start has already read the attributes, and both clocks start at the same instant,
        // so the gap between them begins at zero.
        _startTime = Time.time;
        _currentTime = Time.time;

        if(WeaponProfile != null)
        {
            _explosionPrefabName = WeaponProfile.ExplosionPrefabName;
        }
    }

    protected override void UpdateEffect()
    {
        // The gap between _currentTime and _startTime is the fill level. With a duration of 1 and
        // a frame delta of 0.02, a damage-over-time effect fills in about 50 ticks.
        if(_currentTime >= _startTime + _durationToExplode) 
        {
            _startTime = Time.time;
            _currentTime = Time.time;

            Explode();
        }

        if(_isDot) 
        {
            _currentTime += Time.deltaTime;
        }
        else if(_currentTime > _startTime) 
        {
            // Without damage over time the fill drains by one delta per tick but never goes below
            // _startTime. Each UpdateValue call adds twice the delta, so the timer fills only if
            // it is fed faster than it drains.
            _currentTime -= Time.deltaTime;
        }
    }

    protected override void ReadAttributes(KeyValuePair<Enums.GameItemAttributeTypes, string> entry)
    {
        Enums.GameItemAttributeTypes attributeType = entry.Key;
        string attributeValue = entry.Value.ToString();

        switch(attributeType) 
        {
            case Enums.GameItemAttributeTypes.DamageOverTime:
                bool? dot = Parsers.ParseBoolean(attributeValue);
                if(dot != null) 
                {
                    _isDot = (bool) dot;
                }
                break;

            case Enums.GameItemAttributeTypes.AppliedEffectDuration:
                // InvariantCulture parses "1.5" the same way in every locale. If the attribute is
                // absent the duration stays 0, so the first tick fires.
                _durationToExplode = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                break;

            case Enums.GameItemAttributeTypes.TimesToExplode:
                _timesToExplode = int.Parse(attributeValue);
                break;

            default:
                break;
        }
    }

    public override void UpdateValue()
    {
        _currentTime += Time.deltaTime * 2;
    }

    private void Explode()
    {
        // The name is taken from WeaponProfile in Start; when there is no profile the name is null
        // and the path is just "Projectiles/".
        Object prefab = ObmeLorResources.Instance.Load("Projectiles/" + _explosionPrefabName);
        if(prefab != null)
        {
            GameObject go = (GameObject)Object.Instantiate(prefab, transform.position, Quaternion.identity);
            DamageDealer dd = go.GetComponent<DamageDealer>();
            DestroyAfterSeconds timer = go.GetComponent<DestroyAfterSeconds>();

            // The explosion is spawned either way, but it is configured only when it has both a
            // DamageDealer and a DestroyAfterSeconds.
            if(dd != null && timer != null)
            {
                if(WeaponProfile != null)
                {
                    dd.DamagingItemProfileLabel = WeaponProfile.GameItemId;
                    dd.OwnerId = OwnerId;
                    dd.Damage = WeaponProfile.ExplosionDamage.ModifiedValue * DamageMultiplier;
                    timer.TimeToLive = WeaponProfile.ExplosionDuration;
                }
                else
                {
                    Debug.LogWarning("Weapon profile is null, hence can't deal damage");
                }
            }
        }
        // The count drops even when the prefab failed to load, so a missing prefab still uses up
        // explosions.
        _timesToExplode--;
        if(_timesToExplode <= 0)
        {
            // ShouldDestroyObject removes the whole GameObject; otherwise only this component is
            // removed and the object stays.
            if(ShouldDestroyObject)
            {
                Object.Destroy(gameObject);
            }
            else
            {
                Object.Destroy(this);
            }
        }
    }
}
