/*
 * Raises the damage of the weapon held at use time until a set number of shots are fired, the
 * weapon's equip event fires, or a reload starts. The ActiveWeapon setter is the single switch for
 * the effect. It unhooks the damage modifier and events from the old weapon and hooks them onto
 * the new one, so setting it to null ends the effect. SHOW, HIDE and FIRE keys are passed to
 * CallRPCEvent, and OnRPCEvent reacts to them with an indicator and per-shot effects.
 * ParseEffectsString and LoadEffects must run first, because OnRPCEvent only uses prefabs that are
 * already loaded.
 */
using UnityEngine;
using ObmeLor.Common;

public class ProjectileDamageModifier : AbilityBase
{
    private const string SHOW_EVENT = "SHOW";
    private const string HIDE_EVENT = "HIDE";
    private const string FIRE_EVENT = "FIRE";

    /// <summary>
    /// Handle returned by Damage.AddModifier, kept so DisableModifier removes exactly the modifier
    /// that EnableModifier added.
    /// </summary>
    private float _key;
    /// <summary>
    /// Counts down once per fired projectile from NumShotsToAffect; reaching zero or below cancels
    /// the effect.
    /// </summary>
    private int _numShotsLeft;
    private GameObject _indicatorPrefab;
    private GameObject _effectPrefab;
    private GameObject _indicator;
    private WeaponController _activeWeapon;

    public WeaponController ActiveWeapon 
    {
        get { return _activeWeapon; }
        
        // Does nothing when the same weapon is assigned again, so a repeated Use on the same
        // weapon never stacks a second modifier or duplicate event handlers.
        private set
        {
            if (_activeWeapon != value)
            {
                if (_activeWeapon != null)
                {
                    DisableModifier(_activeWeapon);
                }
                _activeWeapon = value;
                if (_activeWeapon != null)
                {
                    EnableModifier(_activeWeapon);
                }
            }
        }
    }

    private int _numShotsToAffect = 1;
    public int NumShotsToAffect { get { return _numShotsToAffect; } set { _numShotsToAffect = value; } }
    
    private float _effectDuration = 1;
    public float EffectDuration { get { return _effectDuration; } set { _effectDuration = value; } }
    
    public float DamageMultiplier { get; set; }
    public string IndicatorPrefabName { get; set; }
    public string EffectPrefabName { get; set; }

    /// <summary>
    /// Reads up to four comma-separated fields: shots, indicator prefab name, effect prefab name,
    /// effect seconds. For example, "3,Glow,Burst,0.5" gives 3 shots, prefabs Abilities/Glow and
    /// Abilities/Burst, and 0.5 s effects. Empty or missing fields leave the current values
    /// unchanged.
    /// </summary>
    public void ParseEffectsString(string data)
    {
        if (!string.IsNullOrEmpty(data))
        {
            string[] splitData = data.Split(',');

            if (splitData.Length >= 1 && !string.IsNullOrEmpty(splitData[0]))
            {
                // A non-empty count that fails to parse falls back to 1 rather than keeping the
                // previous value.
                this._numShotsToAffect = Parsers.ParseInt(splitData[0]) ?? 1;
            }

            if (splitData.Length >= 2 && !string.IsNullOrEmpty(splitData[1]))
            {
                this.IndicatorPrefabName = splitData[1];
            }

            if (splitData.Length >= 3 && !string.IsNullOrEmpty(splitData[2]))
            {
                this.EffectPrefabName = splitData[2];
            }

            if (splitData.Length >= 4 && !string.IsNullOrEmpty(splitData[3]))
            {
                this._effectDuration = Parsers.ParseFloat(splitData[3]) ?? 1f;
            }
        }
    }

    /// <summary>
    /// Loads each prefab only when a name is set and nothing is loaded yet, so repeated calls do
    /// not reload, and a changed name after loading has no effect.
    /// </summary>
    public void LoadEffects()
    {   
        if (!string.IsNullOrEmpty(this.IndicatorPrefabName) && this._indicatorPrefab == null)
        {
            this._indicatorPrefab = ObmeLorResources.Instance.Load("Abilities/" + IndicatorPrefabName) as GameObject;
        }
        
        if (!string.IsNullOrEmpty(this.EffectPrefabName) && this._effectPrefab == null)
        {
            this._effectPrefab = ObmeLorResources.Instance.Load("Abilities/" + EffectPrefabName) as GameObject;
        }
    }

    protected override void OnDestroy()
    {
        if (this._effectPrefab != null)
        {
            this._effectPrefab = null;
        }
        
        if (this._indicatorPrefab != null)
        {
            this._indicatorPrefab = null;
        }
        
        base.OnDestroy();
    }

    public override void OnRPCEvent(string key)
    {
        // Effects attach to the current weapon's projectile spawn point when the whole chain
        // exists; otherwise they use this ability's own transform.
        Transform offsetTransform = this._equipmentController != null && 
            this._equipmentController.CurrentWeapon != null && 
            this._equipmentController.CurrentWeapon.ProjectileSpawnPoint != null ? 
            this._equipmentController.CurrentWeapon.ProjectileSpawnPoint : this.transform;
           
        switch (key)
        {

            case HIDE_EVENT:
                if (this._indicator != null)
                {
                    Destroy(_indicator);
                    _indicator = null;
                }
                break;

            case SHOW_EVENT:
                // At most one indicator exists at a time; a second SHOW while one is shown is
                // ignored.
                if (this._indicatorPrefab != null && this._indicator == null)
                {
                    this._indicator = GameObject.Instantiate(_indicatorPrefab) as GameObject;
                    // Parenting first and then resetting the local transform pins the indicator
                    // exactly onto the spawn point and makes it follow the weapon.
                    this._indicator.transform.parent = offsetTransform;
                    this._indicator.transform.localPosition = Vector3.zero;
                    this._indicator.transform.localRotation = Quaternion.identity;
                    this._indicator.transform.localScale = Vector3.one;
                }
                break;

            case FIRE_EVENT:
                if (this._effectPrefab != null)
                {
                    // Each shot spawns an unparented effect at the spawn point's current pose,
                    // which is removed after EffectDuration seconds.
                    GameObject effect = GameObject.Instantiate(_effectPrefab) as GameObject;
                    effect.transform.position = offsetTransform.position;
                    effect.transform.rotation = offsetTransform.rotation;

                    Destroy(effect, this.EffectDuration);
                }
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Order matters for the setter. The old weapon's DisableModifier runs before this, so _key
    /// always belongs to the weapon currently hooked.
    /// </summary>
    protected virtual void EnableModifier(WeaponController weapon)
    {
        CallRPCEvent(SHOW_EVENT);
        this._key = weapon.Damage.AddModifier(-1, this.DamageMultiplier);
        weapon.OnProjectileFired += this.ProjectileFired;
        weapon.OnWeaponEquip += CancelEffect;
        weapon.OnWeaponReloadStart += CancelEffectOnReload;
    }
                                             
    protected virtual void DisableModifier(WeaponController weapon)
    {
        CallRPCEvent(HIDE_EVENT);
        weapon.Damage.RemoveModifier(this._key);
        weapon.OnProjectileFired -= this.ProjectileFired;
        weapon.OnWeaponEquip -= CancelEffect;
        weapon.OnWeaponReloadStart -= CancelEffectOnReload;
    }
    
    /// <summary>
    /// Sends FIRE before decrementing, so the last affected shot still shows its effect before the
    /// modifier is removed.
    /// </summary>
    private void ProjectileFired(GameObject projectileObject)
    {
        if (this._activeWeapon != null)
        {
            CallRPCEvent(FIRE_EVENT);
            this._numShotsLeft--;
            if (_numShotsLeft <= 0)
            {
                CancelEffect();
            }
        }
    }

    private void CancelEffect()
    {
        this.ActiveWeapon = null;
    }

    /// <summary>
    /// Adapts the reload-start event's float argument to CancelEffect; the value is ignored.
    /// </summary>
    private void CancelEffectOnReload(float t)
    {
        CancelEffect();
    }

    /// <summary>
    /// Only the owning client applies the modifier and resets the shot count. Other clients see the
    /// effects only through the RPC keys.
    /// </summary>
    public override void Use()
    {
        if (_player.IsMine)
        {
            this.ActiveWeapon = _equipmentController.CurrentWeapon;
            this._numShotsLeft = this.NumShotsToAffect;
        }
    }
}
