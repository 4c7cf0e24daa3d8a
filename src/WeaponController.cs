/*
 * Drives one equipped weapon for a player object: Equip builds the working profile and weapon
 * model, trigger input becomes projectiles or a beam, and the class tracks ammo, reloads, recharge
 * and aim. Per-frame work runs through StateMethod, which ChangeState swaps between the ready,
 * firing and reloading handlers, while SetFireType binds FireMethod to the routine for the current
 * fire mode. Shots go through FireProjectile, which aims with GetAimingTarget's raycast and adds
 * to _shotsFired. DecreaseAmmo then settles ammo from that count, or from the currency balance for
 * special ammo. While the state is Waiting, ChangeState is ignored until ResumeReload sets the
 * state directly.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using ExitGames.Client.Photon;

public class WeaponController : MonoBehaviour
{
    /// <summary>
    /// Raycast reach for aiming, and also the distance along the fallback direction used when no
    /// usable hit is found.
    /// </summary>
    private const float AIMING_RAYCAST_LENGTH = 1000;
    /// <summary>
    /// A hit within this distance of the ray origin is not taken as the aim point, and the fallback
    /// direction is used instead.
    /// </summary>
    private const float AIMING_TOO_CLOSE_THRESHOLD = 2;
    /// <summary>
    /// Largest random offset per axis added to the normalized direction when a shot misses its
    /// accuracy roll.
    /// </summary>
    private const float PROJECTILE_DIRECTION_ADJUSTMENT = 0.05f;
    /// <summary>
    /// Extra seconds, on top of the fire rate, that must pass after a shot before Recharge starts
    /// adding ammo again.
    /// </summary>
    private const float TIME_TILL_RECHARGE = 1;
    /// <summary>
    /// Seconds between radial boost recalculations made from Update.
    /// </summary>
    private const float RADIAL_BOOST_UPDATE_COOLDOWN = 1;
    /// <summary>
    /// Yaw step in degrees between neighbouring projectiles of a burst.
    /// </summary>
    private const float SPREAD_PADDING_DEGREES = 15;

    /// <summary>
    /// Bound by SetFireType to the mode routine that FireState calls whenever a shot is allowed.
    /// </summary>
    private delegate void FireDelegate();

    /// <summary>
    /// Per-frame handler for the current state, called from Update and replaced by ChangeState.
    /// </summary>
    private delegate void StateDelegate();

    public bool IsReloading { get; private set; }

    public int PlayerId { get; set; }

    /// <summary>
    /// For special ammo this mirrors the currency balance capped at the profile capacity; for
    /// standard ammo it is counted down by DecreaseAmmo.
    /// </summary>
    public int CurrentAmmo { get; set; }

    public ModifiableAttribute AmmoCapacityMultiplier { get; set; }

    public ModifiableAttribute Damage { get; set; }

    public ModifiableAttribute FireRate { get; set; }

    public ModifiableAttribute ReloadSpeedModifier { get; set; }

    public ModifiableAttribute CriticalStrikeModifier { get; set; }

    public UIIcon Reticle { get; set; }

    public Enums.WeaponStateType State { get; private set; }

    public string WeaponAnimationLabel { get; private set; }

    public float ReloadOffSetTime { get; set; }

    /// <summary>
    /// ResetAmmo refills only while this is true; DecreaseAmmo clears it after a standard-ammo
    /// shot, and a completed reload sets it again.
    /// </summary>
    public bool AmmoIsFull { get; set; }

    public bool AutoFiring { get; private set; }

    public bool Zoom
    {
        get { return this._profile.Zoom; }
    }

    public Enums.WeaponType WeaponType
    {
        get { return this._weaponModelComponent.WeaponType; }
    }

    /// <summary>
    /// Truncated after scaling, e.g. a capacity of 30 with a modified multiplier of 1.25 gives
    /// 37.5, which becomes 37.
    /// </summary>
    public int AmmoCapacity
    {
        get
        {
            return (int)(this._profile.AmmoCapacity * this.AmmoCapacityMultiplier.ModifiedValue);
        }
    }

    public float ZoomDistance
    {
        get { return this._profile.ZoomDistance; }
    }

    public string WeaponName
    {
        get { return this._profile.WeaponPrefabName; }
    }

    public string Label
    {
        get { return this._profile.GameItemId; } 
    }

    public float ActivationDelay
    {
        get { return this._profile.ActivationDelay; }
        set { this._profile.ActivationDelay = value; }
    }

    /// <summary>
    /// The getter scales the profile value, e.g. 2 s with a modified value of 0.5 gives 1 s, while
    /// the setter writes the unscaled profile value.
    /// </summary>
    public float ReloadTime
    {
        get { return this._profile.ReloadTime * this.ReloadSpeedModifier.ModifiedValue; }
        set { this._profile.ReloadTime = value; }
    }

    /// <summary>
    /// Sticky aiming stays enabled only while this flag and the profile's StickyAimingEnabled are
    /// both true; Equip applies the same rule.
    /// </summary>
    public bool LockOnAllowed
    {
        get { return _lockOnAllowed; }
        set
        {
            _lockOnAllowed = value;
            if (this._stickyAiming != null)
            {
                this._stickyAiming.Enabled = _lockOnAllowed && _profile.StickyAimingEnabled;
            }
        }
    }

    /// <summary>
    /// Assigning a different transform re-parents the current weapon model to it at once.
    /// </summary>
    public Transform BaseTransform
    {
        get { return this._baseTransform; }
        set
        {
            if (this._baseTransform != value)
            {
                this._baseTransform = value;
                this.SetWeaponPosition();
            }
        }
    }

    public Transform ProjectileSpawnPoint { get { return this._projectileSpawnPointTransform; } }

    public WeaponModel WeaponModelComponent { get { return this._weaponModelComponent; } }

    /// <summary>
    /// Reads as Single when there is no profile, and writes are dropped in that case;
    /// ChangeFireType must be used for the new mode to take effect.
    /// </summary>
    public Enums.WeaponFireType FireType
    {
        get { return this._profile != null ? this._profile.FireType : Enums.WeaponFireType.Single; }
        set
        {
            if (this._profile != null)
            {
                this._profile.FireType = value;
            }
        }
    }

    /// <summary>
    /// Gate checked by TriggerPressed, FireState and TriggerReleased before any shot is made.
    /// </summary>
    private bool CanFire
    {
        get
        {
            if (this.State == Enums.WeaponStateType.Waiting)
            {
                return false;
            }

            // Reading this property has a side effect: an empty magazine starts a reload here and
            // blocks the shot.
            if (this.CurrentAmmo <= 0 && !this.IsReloading && this._weaponModel != null)
            {
                this.StartReloading();
                
                return false;
            }

            // Fire rate acts as the minimum gap between shots, e.g. with a last shot at 5.0 s and
            // a modified fire rate of 0.1, firing is allowed again only after 5.1 s.
            return
                !this.IsReloading &&
                this._lastShotFiredTime + this.FireRate.ModifiedValue < Time.time &&
                this._weaponModel != null;
        }
    }

    public WeaponProfile BaseProfile { get { return _baseProfile; } }

    public WeaponProfile Profile { get { return _profile; } }
    
    public Enums.AmmoTypes AmmoType { get { return this._profile != null ? this._profile.AmmoType : Enums.AmmoTypes.None; } }

    /// <summary>
    /// Soft-currency ammo reads the soft balance, and any other non-None ammo type reads the hard
    /// balance; a missing profile or None gives 0.
    /// </summary>
    public int SpecialAmmo
    {
        get
        {
            if (this._profile != null && this._profile.AmmoType != Enums.AmmoTypes.None)
            {
                return this._profile.AmmoType == Enums.AmmoTypes.SoftCurrency ? 
                    CurrencyManager.AmountOfCurrency(Enums.CurrencyType.SoftCurrency) : 
                    CurrencyManager.AmountOfCurrency(Enums.CurrencyType.HardCurrency);
            }

            return 0;
        }
    }

    [SerializeField]
    private LayerMask _aimingMask;
    [SerializeField]
    private Transform _aimingDirection;
    [SerializeField]
    private PlayersWithinRadius _playerRadiusComponent;

    private FireDelegate FireMethod;
    private StateDelegate StateMethod;

    /// <summary>
    /// The argument is the animate flag given to FireProjectile; BeamFire always passes false.
    /// </summary>
    public event Action<bool> OnWeaponFire;

    public event Action OnWeaponEquip;

    public event Action<float> OnWeaponReloadStart;

    /// <summary>
    /// Arguments are the remaining fraction of the reload and the remaining seconds, as computed in
    /// ResumeReload.
    /// </summary>
    public event Action<float, float> OnWeaponReloadResume;

    public event Action OnWeaponReloadPause;

    public event Action OnWeaponReloadComplete;

    public event Action<Enums.WeaponStateType> OnChangeState;

    public event Action<bool> OnReticleToggle;

    public event Action<Vector3> OnAimingUpdated;

    /// <summary>
    /// Receives the spawned projectile, or null when a beam fires.
    /// </summary>
    public event Action<GameObject> OnProjectileFired;

    /// <summary>
    /// Unmodified copy of the profile given to Equip; it is used for the model, the extra profile
    /// list, accuracy resets and stat overlays.
    /// </summary>
    private WeaponProfile _baseProfile;
    /// <summary>
    /// Working profile that firing reads and changes, such as accuracy and target id; it may come
    /// from an extra profile.
    /// </summary>
    private WeaponProfile _profile;
    private Transform _projectileSpawnPointTransform;
    private float _lastShotFiredTime;
    private float _reloadBegan;
    private float _lastBurstFireTime;
    private AudioComponent _audioComponent;
    private GameObject _weaponModel;
    private bool _firing;
    /// <summary>
    /// Time at which activation finishes; 0 means unset, and FireState then starts a new
    /// activation.
    /// </summary>
    private float _activationTime;
    private BeamLogic _beamLogic;
    /// <summary>
    /// Projectiles per burst. It is reset from the profile after a reload and may be raised by the
    /// radial boost.
    /// </summary>
    private int _burstCount = 1;
    /// <summary>
    /// Key of the damage modifier added by SetDamageBaseAmmoAmounts, kept so InitializeProfile can
    /// remove it before building a new profile.
    /// </summary>
    private float? _specialAmmoDamageModifierKey;
    private Action<int> _consumeSpecialAmmo;
    private Transform _baseTransform;
    private StickyAiming _stickyAiming;
    /// <summary>
    /// Index into the base profile's ExtraWeaponProfiles, advanced by one on each reload start.
    /// </summary>
    private int _currentExtraProfileIndex;
    private bool _lockOnAllowed = true;
    private WeaponModel _weaponModelComponent;
    /// <summary>
    /// Time of the latest sticky-aim lock change. FireProjectile clears the homing target on shots
    /// made within TargetDuration of it.
    /// </summary>
    private float _lockOnStartTime;
    private Transform _angleController;
    /// <summary>
    /// Recharge stays paused until this time, which FireState pushes forward on every shot.
    /// </summary>
    private float _nextRechargeTime;
    private float _rechargeAmount;
    /// <summary>
    /// Fractional ammo built up by Recharge, paid out in whole rounds.
    /// </summary>
    private float _currentRecharge;
    private bool _isChargable;
    /// <summary>
    /// Next slot to use when cycling through several spawn points; FireProjectile wraps it to 0.
    /// </summary>
    private int _lastFiredSpawnPoint;
    private Player _player;
    /// <summary>
    /// Ammo owed by shots since the last DecreaseAmmo, which subtracts it and then clears it.
    /// </summary>
    private int _shotsFired;
    private float _lastRadialBoostUpdateTime;

    /// <summary>
    /// Returns false only when the weapon model cannot be created. The working profile has already
    /// been replaced by then.
    /// </summary>
    public bool Equip(WeaponProfile profile)
    {
        if (this._profile != null)
        {
            this.UnEquip();
        }

        // The base copy must exist before SetNextExtraProfile runs, because it reads the extra
        // profile list from it.
        this._baseProfile = new WeaponProfile(profile);
        // With extra profiles, the first extra at the current index becomes the working profile;
        // otherwise the given profile is copied.
        if (!this.SetNextExtraProfile(false))
        {
            this.InitializeProfile(profile);
        }

        // The model is always built from the base profile, even when an extra profile drives
        // firing.
        this._weaponModel = GameObjectManager.Instance.CreateWeapon(this._baseProfile);
        if (this._weaponModel == null)
        {
            Logger.Error("_weaponModel is null");
            return false;
        }

        this._weaponModelComponent = this._weaponModel.GetComponent<WeaponModel>();
        if (this._weaponModelComponent != null)
        {
            this.WeaponAnimationLabel = this._weaponModelComponent.AnimationsLabel;
            this._projectileSpawnPointTransform = this._weaponModelComponent.ProjectileSpawnPoint;
            _weaponModelComponent.Populate(this);
        }
        else
        {
            this.WeaponAnimationLabel = string.Empty;
        }
        this.SetWeaponPosition();

        // Without a spawn point on the model, projectiles come from BaseTransform, which may
        // itself be null.
        if (_projectileSpawnPointTransform == null)
        {
            Logger.Warning("ProjectileSpawnPoint not found on weapon: " + _baseProfile.WeaponPrefabName);
            this._projectileSpawnPointTransform = this.BaseTransform;
        }

        if (this._stickyAiming != null)
        {
            this._stickyAiming.MaxDistance = this.Profile.StickyAimingRange;
            this._stickyAiming.AimRadius = this.Profile.StickyAimingRadius;
            this._stickyAiming.Enabled = this.LockOnAllowed && this.Profile.StickyAimingEnabled;
        }

        // Equipping starts a fresh activation delay before the first shot.
        this._activationTime = Time.time + this.ActivationDelay;

        this.DetectAudioComponent();
        // Has no effect while the state is Waiting, because ChangeState ignores every call in that
        // state.
        this.ChangeState(Enums.WeaponStateType.Ready);

        // Handlers whose declaring type name contains EquipmentController's full name are not run
        // in the loop; the last of them is invoked once all other handlers have run.
        if (this.OnWeaponEquip != null)
        {
            var list = this.OnWeaponEquip.GetInvocationList();
            Delegate lastInvoke = null;
            foreach (var invoke in list)
            {
                if (invoke.Method.DeclaringType.FullName.Contains(typeof(EquipmentController).FullName))
                {
                    lastInvoke = invoke;
                }
                else
                {
                    invoke.DynamicInvoke();
                }
            }

            if(lastInvoke != null)
            {
                lastInvoke.DynamicInvoke();
            }
        }

        // A weapon equipped on an invisible player is hidden straight away.
        if (this._weaponModelComponent != null && this._player != null && !this._player.IsVisible)
        {
            _weaponModelComponent.HideWeapon(false);
        }

        return true;
    }

    /// <summary>
    /// Equip refills ammo through InitializeProfile, so the count is saved and restored around it.
    /// The extra profile chosen is the one at the current index.
    /// </summary>
    public void ReEquipWeapon()
    {
        if (_baseProfile != null)
        {
            var currentAmmo = CurrentAmmo;
            Equip(_baseProfile);
            CurrentAmmo = currentAmmo;
        }
    }

    /// <summary>
    /// Also called from OnDestroy; it always returns true.
    /// </summary>
    public bool UnEquip()
    {
        if (this._profile != null && this._profile.AmmoType != Enums.AmmoTypes.None)
        {
            this._consumeSpecialAmmo = null;
        }

        if (this._weaponModel != null)
        {
            GameObjectManager.Instance.DestroyGameObject(this._weaponModel);
            this._weaponModel = null;
        }

        // The beam's state handler is detached before its object is destroyed, so later state
        // changes no longer reach it.
        if (this._beamLogic != null)
        {
            this.OnChangeState -= this._beamLogic.WeaponStateChange;
            GameObject obj = this._beamLogic.gameObject;

            this._beamLogic = null;

            obj.SetActive(true);
            GameObjectManager.Instance.DestroyGameObject(obj);
        }

        return true;
    }

    /// <summary>
    /// Each call adds to _shotsFired, and the caller must follow with DecreaseAmmo to charge the
    /// ammo.
    /// </summary>
    public void FireProjectile(Transform projectileSpawnPoint = null, 
        WeaponProfile profile = null,
        bool animate = true, 
        bool triggerEvent = true,
        Vector3? aimDirection = null,
        bool disableHoming = false)
    {
        // With more than one spawn point on the model, shots go round them in turn, e.g. 0, 1, 2,
        // 0 for three points.
        if (projectileSpawnPoint == null)
        {
            if (this._weaponModelComponent != null && this._weaponModelComponent.ProjectileSpawnPointList.Count > 1)
            {
                // Checked before indexing, so a shorter list after re-equipping restarts at 0
                // instead of reading past the end.
                if (this._lastFiredSpawnPoint >= this._weaponModelComponent.ProjectileSpawnPointList.Count)
                {
                    this._lastFiredSpawnPoint = 0;
                }

                projectileSpawnPoint = this._weaponModelComponent.ProjectileSpawnPointList[this._lastFiredSpawnPoint];

                this._lastFiredSpawnPoint++;
            }
            else
            {
                projectileSpawnPoint = this._projectileSpawnPointTransform;
            }
        }

        profile = profile ?? this._profile;

        if (this.OnWeaponFire != null)
        {
            this.OnWeaponFire(animate);
        }

        // Chargeable weapons charge a full burst's worth of ammo for each projectile.
        if (this._isChargable)
        {
            this._shotsFired += this._burstCount;
        }
        else
        {
            this._shotsFired++;
        }

        if (profile != null)
        {
            // A supplied direction skips the aiming raycast, so OnAimingUpdated is not raised for
            // that shot.
            Vector3 normalizedDirection = aimDirection.HasValue ? aimDirection.Value : this.GetAimingDirection();

            // This writes the target id on whatever profile is used, which is the working profile
            // unless the caller passed a copy.
            if(disableHoming)
            {
                profile.ProjectileTargetId = -1;
            }

            ExitGames.Client.Photon.Hashtable projectileData = profile.SerializeProjectile();
            // Targeting shots leave straight along the spawn point's forward axis.
            if (profile.HasTargeting)
            {
                normalizedDirection = projectileSpawnPoint.forward;

                // Shots made less than TargetDuration after the latest lock change carry no
                // target, e.g. with a duration of 0.5 s and a lock at 10.0 s, a shot at 10.3 s has
                // id -1.
                if (Time.time < _lockOnStartTime + profile.TargetDuration)
                {
                    projectileData[(byte)Enums.NetworkProjectileKeys.TargetId] = -1;
                }
            }
            else if (UnityEngine.Random.value > profile.Accuracy)
            {
                // Add some deviation to the projectile direction
                normalizedDirection += new Vector3(
                    UnityEngine.Random.Range(-PROJECTILE_DIRECTION_ADJUSTMENT, PROJECTILE_DIRECTION_ADJUSTMENT),
                    UnityEngine.Random.Range(-PROJECTILE_DIRECTION_ADJUSTMENT, PROJECTILE_DIRECTION_ADJUSTMENT),
                    UnityEngine.Random.Range(-PROJECTILE_DIRECTION_ADJUSTMENT, PROJECTILE_DIRECTION_ADJUSTMENT));

                // A shot that misses its accuracy roll also loses its homing target.
                projectileData[(byte)Enums.NetworkProjectileKeys.TargetId] = -1;
            }

            bool wasCriticalStrike = false;
            float damage = this.Damage.ModifiedMultiplier;

            // The chance is scaled by the modifier, e.g. 0.1 × 1.5 gives a 15% roll for the
            // critical bonus.
            if (UnityEngine.Random.value <= profile.CriticalStrikeChance * this.CriticalStrikeModifier.ModifiedValue)
            {
                damage *= profile.CriticalStrikeBonus;
                wasCriticalStrike = true;
            }

            GameObject projectileClone = GameObjectManager.Instance.CreateProjectile(
                profile,
                projectileSpawnPoint.position,
                projectileSpawnPoint.eulerAngles,
                normalizedDirection,
                projectileData,
                this.PlayerId,
                damage,
                wasCriticalStrike);

            // The projectile is kept from colliding with the firing object's own collider when
            // both have colliders.
            if (projectileClone != null && projectileClone.GetComponent<Collider>() != null && GetComponent<Collider>() != null)
            {
                Physics.IgnoreCollision(projectileClone.GetComponent<Collider>(), GetComponent<Collider>());
            }

            if (this.OnProjectileFired != null && triggerEvent)
            {
                this.OnProjectileFired(projectileClone);
            }

            // Accuracy drops with each shot down to DeviationCap, e.g. 0.9, deviation 0.1, cap 0.6
            // gives 0.8, 0.7, 0.6, 0.6. Entering Ready or None restores it from the base profile.
            profile.Accuracy -= profile.Deviation;
            if (profile.Accuracy <= profile.DeviationCap)
            {
                profile.Accuracy = profile.DeviationCap;
            }
        }
    }

    public void FadeOutWeapon(bool useDisintegrationEffect = true)
    {
        if (this._weaponModelComponent != null)
        {
            this._weaponModelComponent.HideWeapon(useDisintegrationEffect);
        }
    }

    public void FadeInWeapon(bool useIntegrationEffect = true, bool forceEnable = false)
    {
        if (this._weaponModelComponent != null)
        {
            this._weaponModelComponent.ShowWeapon(useIntegrationEffect, forceEnable);
        }
    }

    /// <summary>
    /// Does nothing without a profile, with special ammo, while already reloading, or when ammo is
    /// already at capacity.
    /// </summary>
    public void StartReloading()
    {
        if(_profile == null)
        {
            return;
        }

        // Special-ammo weapons never reload; their ammo follows the currency balance.
        if (this._profile.AmmoType != Enums.AmmoTypes.None)
            return;

        if (!this.IsReloading && this.CurrentAmmo < this.AmmoCapacity)
        {
            // Each reload moves on to the next extra profile, wrapping round, and
            // InitializeProfile then resets ammo and stats from it.
            this.SetNextExtraProfile(true);

            this._reloadBegan = Time.time;
            if (this.OnWeaponReloadStart != null)
            {
                this.OnWeaponReloadStart(this.ReloadTime);
            }

            this.ChangeState(Enums.WeaponStateType.Reloading);
            this.IsReloading = true;

            this.PlaySound(Enums.AudioEventType.Reload);
        }
    }

    /// <summary>
    /// Moves to Firing only when a shot is allowed right now; FireState then handles activation and
    /// the fire mode.
    /// </summary>
    public void TriggerPressed()
    {
        if (this.CanFire)
        {
            this.ChangeState(Enums.WeaponStateType.Firing);
        }
    }

    /// <summary>
    /// For HoldRelease weapons the shot is fired here on release unless ignoreFireLogic is set.
    /// </summary>
    public void TriggerReleased(bool ignoreFireLogic = false)
    {
        if (this._firing)
        {
            if(this.FireType == Enums.WeaponFireType.HoldRelease && this.CanFire && !ignoreFireLogic)
            {
                this.FireProjectile();
                this.DecreaseAmmo();

                this._lastShotFiredTime = Time.time;

                if (this.CurrentAmmo <= 0)
                {
                    this.StartReloading();
                }
            }

            this.PlaySound(Enums.AudioEventType.Deactivate);
        }

        // Clearing the flag lets SingleFire and HoldReleaseFire act again on the next press.
        this._firing = false;

        if (this.State != Enums.WeaponStateType.Reloading)
        {
            this.ChangeState(Enums.WeaponStateType.Ready);
        }

        // Resetting to 0 makes the next press start a full activation delay.
        this._activationTime = 0f;
    }

    /// <summary>
    /// The setter only updates the profile, so SetFireType must run afterwards to rebind
    /// FireMethod.
    /// </summary>
    public void ChangeFireType(Enums.WeaponFireType fireType)
    {
        this.FireType = fireType;
        // make sure to reset the fire type
        this.SetFireType();
    }

    /// <summary>
    /// Direction from the spawn point, or from this object when there is no spawn point, towards
    /// the raycast aim point.
    /// </summary>
    public Vector3 GetAimingDirection()
    {
        Vector3 target = this.GetAimingTarget();

        Vector3 origin = this._projectileSpawnPointTransform != null ? this._projectileSpawnPointTransform.position : this.transform.position;

        Vector3 normalizedDirection = (target - origin).normalized;

        return normalizedDirection;
    }

    /// <summary>
    /// ChangeState has no effect while Waiting, but ammo and the reload flag are reset anyway.
    /// </summary>
    public void HandlePlayerRespawned()
    {
        this.ChangeState(Enums.WeaponStateType.Ready);
        this.CurrentAmmo = AmmoCapacity;
        this.AmmoIsFull = true;
        this.IsReloading = false;
    }

    public void ResetWeaponScale()
    {
        _weaponModelComponent.ResetScale();
    }

    /// <summary>
    /// Falls back to the serialized aiming mask when none is given. Raises OnAimingUpdated on every
    /// call, including calls from the beam.
    /// </summary>
    public Vector3 GetAimingTarget(LayerMask? selectedAimingMask = null)
    {
        if (selectedAimingMask == null)
            selectedAimingMask = this._aimingMask;

        Vector3 rayOrigin = Vector3.zero;

        Ray ray = new Ray();
        Transform angleTransform = null;
        if (this._angleController != null)
        {
            angleTransform = this._angleController;
        }
        else
        {
            angleTransform = this._projectileSpawnPointTransform;
        }
        
        // The camera ray through the reticle is pushed forward by the muzzle's depth along the
        // camera's forward axis, so hits between the camera and the weapon are skipped.
        if (Reticle != null && this._projectileSpawnPointTransform != null && CameraManager.Instance.PlayerCamera != null)
        {
            Vector3 offset = Vector3.Project(_projectileSpawnPointTransform.position - CameraManager.Instance.PlayerCamera.transform.position, CameraManager.Instance.PlayerCamera.transform.forward);
            rayOrigin = CameraManager.Instance.PlayerCamera.ScreenToWorldPoint(Reticle.ScreenPosition);
            rayOrigin += offset;
            ray = CameraManager.Instance.PlayerCamera.ScreenPointToRay(Reticle.ScreenPosition);
            ray.origin += offset;
        }
        else if(ProjectileSpawnPoint != null && angleTransform != null)
        {
            // Without a reticle or camera, the ray starts at the muzzle and follows the angle
            // controller, or the spawn point's own forward axis.
            rayOrigin = this.ProjectileSpawnPoint.position;
            ray = new Ray(this.ProjectileSpawnPoint.position, angleTransform.forward);
        }

        Vector3 aimingTarget = Vector3.zero;
        RaycastHit hit;

        // When nothing usable is hit and there is no angle transform, the result stays at
        // Vector3.zero.
        if (Physics.Raycast(ray, out hit, AIMING_RAYCAST_LENGTH, selectedAimingMask.Value))
        {
            // A hit farther than 2 units is used; a closer one falls back to a point 1000 units
            // along the angle transform's forward axis.
            if (Vector3.Distance(rayOrigin, hit.point) > AIMING_TOO_CLOSE_THRESHOLD)
            {
                aimingTarget = hit.point;
            }
            else if (angleTransform != null)
            {
                aimingTarget = rayOrigin + (angleTransform.forward * AIMING_RAYCAST_LENGTH);
            }
        }
        else if (angleTransform != null)
        {
            aimingTarget = rayOrigin + (angleTransform.forward * AIMING_RAYCAST_LENGTH);
        }

        // Listeners receive the aim point on every call, which includes every shot that does not
        // supply its own direction.
        if (this.OnAimingUpdated != null)
        {
            this.OnAimingUpdated(aimingTarget);
        }

        return aimingTarget;
    }

    /// <summary>
    /// Sets up default attribute objects so the properties that read them work before any Equip
    /// call.
    /// </summary>
    void Awake()
    {
        this.AmmoIsFull = true;
        this.IsReloading = false;
        this.StateMethod = ReadyState;
        this.ReloadSpeedModifier = new ModifiableAttribute(0.1f);
        this.FireRate = new ModifiableAttribute(0.1f);
        this.Damage = new ModifiableAttribute(0f);
        this.AmmoCapacityMultiplier = new ModifiableAttribute(0.1f);
        this.CriticalStrikeModifier = new ModifiableAttribute(0f);
        this.ChangeState(Enums.WeaponStateType.Ready);
        this._stickyAiming = GetComponent<StickyAiming>();
        this._currentExtraProfileIndex = 0;
        ReloadOffSetTime = 0;

        // A component set in the inspector wins; otherwise one on this object is looked up.
        this._playerRadiusComponent = this._playerRadiusComponent != null ? this._playerRadiusComponent : GetComponent<PlayersWithinRadius>();

        this._player = this.GetComponent<Player>();

        if(this._player != null)
        {
            // The angle controller is read only once player setup completes, because it comes from
            // the character model.
            this._player.PlayerSetupComplete += GetAngleController;
        }
    }

    /// <summary>
    /// The time already spent is added to ReloadOffSetTime, and the Waiting state then blocks all
    /// state changes until ResumeReload.
    /// </summary>
    public void PauseReload()
    {
        if (this.IsReloading)
        {
            this.ReloadOffSetTime += Time.time - this._reloadBegan;
            this.SetStateToWait();

            if (this.OnWeaponReloadPause != null)
            {
                this.OnWeaponReloadPause();
            }
        }
    }

    /// <summary>
    /// State is set directly first because ChangeState ignores calls while the state is Waiting;
    /// the following ChangeState then binds ReloadState and raises OnChangeState.
    /// </summary>
    public void ResumeReload()
    {
        this.IsReloading = true;
        this.State = Enums.WeaponStateType.Reloading;
        this.ChangeState(Enums.WeaponStateType.Reloading);

        this._reloadBegan = Time.time;

        if (this.OnWeaponReloadResume != null)
        {
            if (ReloadTime > 0)
            {
                // E.g. a 2 s reload paused after 0.8 s passes 0.6 and 1.2.
                this.OnWeaponReloadResume((this.ReloadTime - this.ReloadOffSetTime) / this.ReloadTime, this.ReloadTime - this.ReloadOffSetTime);
            }
            else
            {
                // prevents a divide by 0 when ReloadTime is not set
                this.OnWeaponReloadResume(1f, this.ReloadTime - this.ReloadOffSetTime);
            }
        }
    }

    /// <summary>
    /// Ends a reload without refilling standard ammo; only special ammo is synced to the balance.
    /// </summary>
    public void CancelReload()
    {
        if (this.IsReloading)
        {
            this.ReloadOffSetTime = 0;
            this.PlaySound(Enums.AudioEventType.ReloadFinished);

            this.CheckSetCurrentAmmoToSpecial();
            
            this._burstCount = this._profile.BurstCount;
            this.IsReloading = false;
            this._activationTime = Time.time + this.ActivationDelay;

            if (this.OnWeaponReloadComplete != null)
            {
                this.OnWeaponReloadComplete();
            }

            this.ChangeState(Enums.WeaponStateType.Ready);
        }
    }

    public void SetStateToWait()
    {
        this.ChangeState(Enums.WeaponStateType.Waiting);
    }

    /// <summary>
    /// Refills only standard-ammo weapons that are still marked full.
    /// </summary>
    public void ResetAmmo()
    {
        if (this.AmmoIsFull && this._profile.AmmoType == Enums.AmmoTypes.None)
            this.CurrentAmmo = this.AmmoCapacity;
    }

    public void ResetShotsFired()
    {
        this._shotsFired = 0;
    }

    /// <summary>
    /// AutoFiring is true only for the given number of seconds.
    /// </summary>
    private IEnumerator AutoFireRoutine(float duration)
    {
        AutoFiring = true;
        yield return new WaitForSeconds(duration);
        AutoFiring = false;
    }

    public void AutoFire(float duration)
    {
        StartCoroutine(AutoFireRoutine(duration));
    }

    /// <summary>
    /// The lock handler is hooked here; Awake has already fetched the StickyAiming component.
    /// </summary>
    void Start()
    {
        this.DetectAudioComponent();

        if(this._stickyAiming != null)
        {
            this._stickyAiming.OnSetLock += HandleOnSetLock;
        }
    }

    /// <summary>
    /// Handler for PlayerSetupComplete, registered in Awake.
    /// </summary>
    private void GetAngleController()
    {
        if(this._player != null)
        {
            this._angleController = _player.CharacterModelComponent.AngleTransform;
        }
    }

    /// <summary>
    /// An unknown mode only logs an error and leaves the previous FireMethod in place.
    /// </summary>
    private void SetFireType()
    {
        switch (this.FireType)
        {
            case Enums.WeaponFireType.Single:
                this.FireMethod = this.SingleFire;
                break;
            case Enums.WeaponFireType.Burst:
                this.FireMethod = this.BurstFire;
                break;
            case Enums.WeaponFireType.Automatic:
                this.FireMethod = this.AutomaticFire;
                break;
            case Enums.WeaponFireType.HoldRelease:
                this.FireMethod = this.HoldReleaseFire;
                break;
            case Enums.WeaponFireType.Beam:
                this.FireMethod = this.BeamFire;
                break;
            case Enums.WeaponFireType.AllSpawnPoints:
                this.FireMethod = this.FireFromAllSpawnPoints;
                break;
            default:
                Logger.Error("Unknown FireType: " + this.FireType);
                break;
        }
    }

    /// <summary>
    /// In Training mode the profile is switched to no special ammo, so the later check does nothing
    /// there even though the switch still sees the original type.
    /// </summary>
    private void SetAmmoType(Enums.AmmoTypes type)
    {
        if (BBLGameManager.Instance.CurrentGameModeType == Enums.GameModeType.Training)
            this._profile.AmmoType = Enums.AmmoTypes.None;

        switch (type)
        {
            case Enums.AmmoTypes.None:
                return;

            default:
                this.CheckSetCurrentAmmoToSpecial();
                return;
        }
    }

    /// <summary>
    /// Adds one damage modifier picked by how much special ammo the player holds against the
    /// profile's thresholds.
    /// </summary>
    private void SetDamageBaseAmmoAmounts(Dictionary<int, float> damageThresholds)
    {
        // If the current ammo type in play is none and the game mode is not training, do not set up the default amounts as there is no cost.
        if (_profile.AmmoType == Enums.AmmoTypes.None && BBLGameManager.Instance.CurrentGameModeType != Enums.GameModeType.Training)
            return;

        if (damageThresholds.Count <= 0)
        {
            Logger.Warning("damageThresholds contains no entries.");
            return;
        }

        // The thresholds may not come in sequential order.
        // Sort the keys and add them to a new dictionary ordered by damage threshold from lowest to highest.
        var sortedDictionary = new Dictionary<int, float>();
        // Keys are sorted ascending so the scan below can stop at the first threshold the balance
        // does not exceed.
        var sortedKeys = new List<int>(damageThresholds.Keys);
        sortedKeys.Sort((x, y) =>
        {
            if (x > y) return 1;
            else if (x < y) return -1;
            else return 0;
        });

        foreach (var key in sortedKeys)
        {
            sortedDictionary.Add(key, damageThresholds[key]);
        }

        // By default, grab the smallest damage threshold off the sorted dictionary until we find the best threshold based on our current amount of ammo type. 
        int keyToUse = 0;

        // Picks the largest key strictly below SpecialAmmo, or the smallest key otherwise, e.g.
        // keys 10, 50, 100 and a balance of 60 give 50. In Training the ammo type is None, so the
        // balance is 0 and the smallest key wins.
        foreach (var thresholdPair in sortedDictionary)
        {
            if (thresholdPair.Key == sortedKeys[0])
            {
                keyToUse = thresholdPair.Key;
            }
            else
            {
                if (SpecialAmmo > thresholdPair.Key)
                    keyToUse = thresholdPair.Key;
                else
                    break;
            }
        }

        // If the dictionary contains our optimal damage threshold, add the boost to the Damage component.
        if (damageThresholds.ContainsKey(keyToUse))
        {
            // The key is stored so InitializeProfile can remove this modifier on the next profile
            // change.
            _specialAmmoDamageModifierKey = Damage.AddModifier(-1, damageThresholds[keyToUse]);
        }
    }

    /// <summary>
    /// Runs the current state handler each frame, then recharge for chargeable weapons, and
    /// recomputes the radial boost at most once a second.
    /// </summary>
    void Update()
    {
        this.StateMethod();

        if (this._isChargable)
        {
            this.Recharge();
        }
        
        if((_lastRadialBoostUpdateTime + RADIAL_BOOST_UPDATE_COOLDOWN) < Time.time)
        {
            _lastRadialBoostUpdateTime = Time.time;
            UpdateRadialBoostValue();
        }
    }

    /// <summary>
    /// Starts a reload only at exactly zero ammo, and only when the player's equipment controller
    /// allows reloads or there is no player component.
    /// </summary>
    private void ReadyState()
    {
        if (this.CurrentAmmo == 0 && !this.IsReloading && (_player == null || !_player.EquipmentControllerComponent.ReloadDisabled))
        {
            this.StartReloading();            
        }
    }

    /// <summary>
    /// Changes the state, rebinds StateMethod and raises OnChangeState, except while Waiting, when
    /// the call is ignored entirely.
    /// </summary>
    private void ChangeState(Enums.WeaponStateType nextState)
    {
        if (State != Enums.WeaponStateType.Waiting)
        {
            this.State = nextState;

            switch (this.State)
            {
                case Enums.WeaponStateType.None:
                case Enums.WeaponStateType.Ready:
                    // Returning to Ready or None restores accuracy that shots had lowered.
                    if(Profile != null && BaseProfile != null)
                    {
                        Profile.Accuracy = BaseProfile.Accuracy;
                    }

                    this.IsReloading = false;
                    this.StateMethod = this.ReadyState;
                    break;
                case Enums.WeaponStateType.Firing:
                    this.StateMethod = this.FireState;
                    break;
                case Enums.WeaponStateType.Activating:
                    this.StateMethod = this.FireState;
                    break;
                case Enums.WeaponStateType.Reloading:
                    this.StateMethod = this.ReloadState;
                    break;
                case Enums.WeaponStateType.Waiting:
                    this.State = Enums.WeaponStateType.Waiting;
                    this.StateMethod = this.Waiting;
                    break;
                // Aiming leaves StateMethod as it was, so FireState keeps running; HoldReleaseFire
                // then does nothing because _firing is already set.
                case Enums.WeaponStateType.Aiming:
                    break;
                default:
                    Logger.Error("Unrecognized weapon state: " + this.State);
                    break;
            }

            if (this.OnChangeState != null)
            {
                this.OnChangeState(this.State);
            }
        }
    }   

    /// <summary>
    /// Per-frame handler while paused; nothing runs until ResumeReload changes the state.
    /// </summary>
    private void Waiting()
    {

    }

    /// <summary>
    /// Per-frame handler for Firing and Activating that calls FireMethod once the activation delay
    /// has passed.
    /// </summary>
    private void FireState()
    {
        if (this.CanFire)
        {
            // The activation sound plays on each frame a shot is allowed while _firing is false,
            // so modes that set it play the sound once per press.
            if (!_firing)
            {
                PlaySound(Enums.AudioEventType.Activate);
            }

            if (this.ActivationDelay <= 0)
            {
                // Each shot pushes recharge back by the fire rate plus one second.
                _nextRechargeTime = Time.time + this.FireRate.ModifiedValue + TIME_TILL_RECHARGE;
                this.FireMethod();
            }
            else
            {
                // E.g. with a 0.5 s delay, the first frame at 3.0 s sets 3.5 s and enters
                // Activating; shots start on the first frame at or after 3.5 s.
                if (_activationTime == 0f)
                {
                    this._activationTime = Time.time + this.ActivationDelay;
                }

                if (Time.time >= _activationTime)
                {
                    _nextRechargeTime = Time.time + this.FireRate.ModifiedValue + TIME_TILL_RECHARGE;
                    this.FireMethod();
                }
                else if (this.State != Enums.WeaponStateType.Activating)
                {
                    this.ChangeState(Enums.WeaponStateType.Activating);
                }
            }
        }
    }

    /// <summary>
    /// _firing stays set until TriggerReleased, so holding the trigger gives one shot per press.
    /// </summary>
    private void SingleFire()
    {
        if (!this._firing)
        {
            AutomaticFire();
        }

        this._activationTime = 0f;
        this.ChangeState(Enums.WeaponStateType.Ready);
    }

    /// <summary>
    /// Only arms the weapon; the shot itself is fired from TriggerReleased.
    /// </summary>
    private void HoldReleaseFire()
    {
        if (!this._firing)
        {
            this._firing = true;
            this.ChangeState(Enums.WeaponStateType.Aiming);
        }
    }

    /// <summary>
    /// Nothing sets _firing here, so a held trigger fires a new burst whenever CanFire allows.
    /// </summary>
    private void BurstFire()
    {
        _lastShotFiredTime = Time.time;

        // The burst shrinks to the ammo left, e.g. a 3-round burst with 2 rounds fires 2.
        int bulletsToFire = _burstCount > CurrentAmmo ? CurrentAmmo : _burstCount;

        Vector3 eulerAngles = _projectileSpawnPointTransform.eulerAngles;

        // Fans the burst out in steps of 15 degrees, centred on the muzzle. With 3 bullets the first
        // yaw offset is 30 x 0.5 = -15, giving -15, 0 and 15; with 2 it is -7.5, giving -7.5 and
        // 7.5.
        if (bulletsToFire > 1)
        {
            float paddingPerPair = SPREAD_PADDING_DEGREES * (bulletsToFire - 1);

            eulerAngles.y -= paddingPerPair * 0.5f;
        }

        for (int i = 0; i < bulletsToFire; i++)
        {
            // Directions come from the spawn point's rotation, not from the aiming raycast, and
            // each call adds to _shotsFired.
            FireProjectile(null, null, true, true, Quaternion.Euler(eulerAngles) * Vector3.forward);
            eulerAngles.y += SPREAD_PADDING_DEGREES;
        }

        // One call charges the whole burst, since _shotsFired holds all of its shots.
        this.DecreaseAmmo();
    }

    /// <summary>
    /// One shot per allowed frame; FireRate alone limits the rate while the trigger is held.
    /// </summary>
    private void AutomaticFire()
    {
        this._firing = true;
        this.FireProjectile();
        this.DecreaseAmmo();
        this._lastShotFiredTime = Time.time;
    }

    /// <summary>
    /// The beam object is created only on the first call; later calls only count shots and spend
    /// ammo while the trigger is held.
    /// </summary>
    private void BeamFire()
    {
        if (this.OnWeaponFire != null)
        {
            this.OnWeaponFire(false);
        }

        // The beam gets the aiming method as a delegate, so it can re-aim on its own.
        if (this._beamLogic == null)
        {
            GameObject beamClone = GameObjectManager.Instance.CreateProjectile(
                this._profile,
                this._projectileSpawnPointTransform.position,
                this._projectileSpawnPointTransform.eulerAngles,
                this._projectileSpawnPointTransform.eulerAngles,
                this._profile.SerializeProjectile(),
                this.PlayerId,
                this.Damage.ModifiedMultiplier,
                false);

            if (beamClone != null)
            {
                this._beamLogic = beamClone.GetComponent<BeamLogic>();
                if (this._beamLogic != null)
                {
                    this._beamLogic.Initialize(this._projectileSpawnPointTransform, this.GetAimingTarget, this.PlayerId);

                    // The beam follows weapon state changes until UnEquip detaches it.
                    this.OnChangeState += this._beamLogic.WeaponStateChange;
                }
            }
        }

        if (this.OnProjectileFired != null)
        {
            this.OnProjectileFired(null);
        }

        // Beams bypass FireProjectile, so the shot is counted here for DecreaseAmmo.
        this._shotsFired++;

        this.DecreaseAmmo();
        this._lastShotFiredTime = Time.time;

        this._firing = true;
    }

    /// <summary>
    /// Fires once from every spawn point on the model and charges all the shots in one DecreaseAmmo
    /// call.
    /// </summary>
    private void FireFromAllSpawnPoints()
    {
        List<Transform> projectileSpawnPoints = this._weaponModelComponent.ProjectileSpawnPointList;

        for (int i = 0; i < projectileSpawnPoints.Count; i++)
        {
            Transform projectileSpawnPoint = projectileSpawnPoints[i];

            Vector3? aimDirection = null;
            // Only the first spawn point aims at the raycast target; the others fire along their
            // own forward axes.
            if (i > 0)
            {
                aimDirection = projectileSpawnPoint.forward;
            }

            // Each shot uses a fresh profile built from Profile, so the accuracy drop and the
            // cleared homing target land on that copy and not on the working profile.
            this.FireProjectile(projectileSpawnPoint, new WeaponProfile(Profile), true, true, aimDirection, true);
        }

        this.DecreaseAmmo();

        this._lastShotFiredTime = Time.time;
    }

    /// <summary>
    /// Adds ammo over time after the post-shot pause, at RechargeAmount rounds per second.
    /// </summary>
    private void Recharge()
    {
        if (!this.IsReloading && this._nextRechargeTime < Time.time)
        {
            this._currentRecharge += Time.deltaTime * this._rechargeAmount;
            // Whole rounds are paid out once the total passes 1, e.g. 1.6 rounds to 2 and leaves
            // -0.4 to carry over. The result is clamped to capacity.
            if (this._currentRecharge > 1)
            {
                int roundedAmount = Mathf.RoundToInt(this._currentRecharge);
                this.CurrentAmmo = Mathf.Clamp(this.CurrentAmmo + roundedAmount, 0, this.AmmoCapacity);
                this._currentRecharge -= roundedAmount;
            }
        }
        else
        {
            // Reloading, or a recent shot, discards any partial recharge.
            this._currentRecharge = 0f;
        }
    }

    /// <summary>
    /// Per-frame handler while reloading that refills ammo once the remaining reload time has
    /// passed.
    /// </summary>
    private void ReloadState()
    {
        // Paused time is subtracted, e.g. a 2 s reload paused after 0.8 s and resumed at 10 s
        // finishes after 11.2 s.
        if ((this._reloadBegan + (ReloadTime - ReloadOffSetTime)) < Time.time)
        {
            ReloadOffSetTime = 0;
            this.PlaySound(Enums.AudioEventType.ReloadFinished);

            this.CurrentAmmo = this.AmmoCapacity;

            this.AmmoIsFull = true;
            
            this.CheckSetCurrentAmmoToSpecial();
            
            // Any burst size raised by the radial boost is dropped here until the next boost
            // update.
            this._burstCount = this._profile.BurstCount;
            this.IsReloading = false;
            this._activationTime = Time.time + this.ActivationDelay;

            if (this.OnWeaponReloadComplete != null)
            {
                this.OnWeaponReloadComplete();
            }

            this.ChangeState(Enums.WeaponStateType.Ready);
        }
    }

    /// <summary>
    /// Special ammo asks the consumer callback to spend one unit and resyncs from the balance;
    /// standard ammo subtracts the shots counted since the last call, never going below 0.
    /// </summary>
    private void DecreaseAmmo()
    {
        if (this._profile.AmmoType != Enums.AmmoTypes.None)
        {
            if (this._consumeSpecialAmmo != null)
            {
                this._consumeSpecialAmmo(-1);
            }

            // For special ammo, the full flag means some balance is left.
            this.AmmoIsFull = this.SpecialAmmo > 0;
            this.CurrentAmmo = Mathf.Min(this.SpecialAmmo, this._profile.AmmoCapacity);
        }
        else
        {
            this.AmmoIsFull = false;
            // E.g. 10 rounds after a 3-shot burst leaves 7, and 2 rounds after 3 shots leaves 0.
            this.CurrentAmmo = this.CurrentAmmo - this._shotsFired <= 0 ? 0 : this.CurrentAmmo - this._shotsFired;
            this._shotsFired = 0;
        }
    }

    protected void DetectAudioComponent()
    {
        if (this._weaponModel != null)
        {
            this._audioComponent = _weaponModel.GetComponent<AudioComponent>();
        }
    }

    /// <summary>
    /// Special ammo is shown as the currency balance capped at the profile capacity.
    /// </summary>
    private void CheckSetCurrentAmmoToSpecial()
    {
        if (this._profile.AmmoType != Enums.AmmoTypes.None)
        {
            this.CurrentAmmo = Mathf.Min(this.SpecialAmmo, this._profile.AmmoCapacity);
        }
    }

    protected void PlaySound(Enums.AudioEventType audioEventType, int index = -1)
    {
        if (this._audioComponent != null)
        {
            this._audioComponent.PlaySound(audioEventType, index);
        }
    }

    /// <summary>
    /// Rebuilds the working profile and every value derived from it, refilling standard ammo.
    /// </summary>
    private void InitializeProfile(WeaponProfile profile)
    {
        this._profile = new WeaponProfile(profile);

        // The old special-ammo damage modifier is removed first so that modifiers do not pile up
        // across profile changes.
        if (this._specialAmmoDamageModifierKey != null)
        {
            this.Damage.RemoveModifier(this._specialAmmoDamageModifierKey.Value);
            this._specialAmmoDamageModifierKey = null;
        }

        // Reads the new working profile through AmmoCapacity, so the magazine matches the new
        // profile.
        this.CurrentAmmo = this.AmmoCapacity;

        this.FireRate.BaseValue = this._profile.FireRate;
        this.Damage.BaseValue = this._profile.Damage;

        this.FireType = this._profile.FireType;
        this.State = Enums.WeaponStateType.Ready;
        this.ActivationDelay = this._profile.ActivationDelay;

        this.Profile.ProjectileTargetId = -1;

        // A BurstCount of 0 or less is raised to 1.
        this._burstCount = Mathf.Max(1, this._profile.BurstCount);
        this._rechargeAmount = this._profile.RechargeAmount;
        this._isChargable = this._profile.IsChargeableWeapon;

        // Must run before SetDamageBaseAmmoAmounts, which reads the ammo type it may reset for
        // Training.
        this.SetAmmoType(this._profile.AmmoType);
        this.SetFireType();
        this.SetDamageBaseAmmoAmounts(this._profile.DamageThresholdValues);
    }

    /// <summary>
    /// Places the model at the origin of BaseTransform, or of this object when there is none.
    /// </summary>
    private void SetWeaponPosition()
    {
        if (this._weaponModel != null)
        {
            Transform parent = this.BaseTransform != null ? this.BaseTransform : this.transform;

            this._weaponModel.transform.parent = parent;
            this._weaponModel.transform.localPosition = Vector3.zero;
            this._weaponModel.transform.localRotation = Quaternion.identity;
        }
    }

    /// <summary>
    /// Any lock change restarts the lock timer. A lock stores the target's network id, or -1 when
    /// it has none; unlocking clears the target.
    /// </summary>
    private void HandleOnSetLock(bool isLocked)
    {
        _lockOnStartTime = Time.time;

        if (isLocked)
        {
            int targetIdentificationId = -1;

            Identification netId = IdManager.Instance.GetId(_stickyAiming.CurrentTargetGameObject);

            if(netId != null)
            {
                targetIdentificationId = netId.UniqueId;
            }

            this.Profile.ProjectileTargetId = targetIdentificationId;
        }
        else
        {
            this.Profile.ProjectileTargetId = -1;
        }
    }


    /// <summary>
    /// Returns false when the base profile has no extra profiles, and the caller then sets up the
    /// plain profile itself.
    /// </summary>
    private bool SetNextExtraProfile(bool isReloading)
    {
        if (_baseProfile == null || _baseProfile.ExtraWeaponProfiles.Count <= 0)
        {
            return false;
        }

        if(isReloading)
        {
            // On reload the index advances and wraps, e.g. with 3 extras it goes 0, 1, 2, 0.
            _currentExtraProfileIndex++;

            if (_currentExtraProfileIndex >= _baseProfile.ExtraWeaponProfiles.Count)
            {
                _currentExtraProfileIndex = 0;
            }
        }

        // A lookup that returns null leaves the current working profile in place before the
        // overlay below.
        WeaponProfile profile = ProfileManager.Instance.GetWeaponProfile(_baseProfile.ExtraWeaponProfiles[_currentExtraProfileIndex]);
        if (profile != null)
        {
            InitializeProfile(profile);
        }

        // set reload time stat after base profile is initialized
        _profile.ReloadTime = _baseProfile.ReloadTime;
        // Damage is scaled by the base profile, e.g. an extra's 1.5 against a base of 20 gives 30.
        _profile.Damage *= _baseProfile.Damage;

        _profile.CriticalStrikeChance = _baseProfile.CriticalStrikeChance;
        _profile.CriticalStrikeBonus = _baseProfile.CriticalStrikeBonus;

        return true;
    }

    /// <summary>
    /// Recomputes the burst size from the number of qualifying players within the boost radius.
    /// </summary>
    private void UpdateRadialBoostValue()
    {
        if (_player == null || _profile == null || _profile.RadialBoostRadius <= 0 || _profile.RadialBoostAmount <= 0)
        {
            return;
        }

        if(_playerRadiusComponent == null)
        {
            Logger.Error("WeaponController: UpdateRadialBoostValue(), player radius component is null!");
            return;
        }

        // Nearby players found within RadialBoostRadius.
        var playerList = _playerRadiusComponent.GetPlayers(_profile.RadialBoostRadius);

        if (_profile.RadialBoostPlayerType != Enums.GeneralPlayerType.Both)
        {
            // When this player has no team, the id stays -1 for the comparison.
            int playerNetworkId = IdManager.Instance.GetPlayerNetworkId(_player.OwnerId);

            Team team = BBLGameManager.Instance.GetPlayerTeam(playerNetworkId);

            int teamId = -1;

            if (team != null)
            {
                teamId = team.TeamId;
            }
            
            // Removes dead players, players without a Player component or team, and players on the
            // wrong side: other teams for Friendly boosts, the same team otherwise.
            playerList.RemoveAll(delegate (GameObject player)
            {
                Player playerComponent = player.GetComponent<Player>();

                if(playerComponent != null && playerComponent.IsAlive)
                {
                    int otherNetworkId = IdManager.Instance.GetPlayerNetworkId(playerComponent.OwnerId);
                
                    Team otherTeam = BBLGameManager.Instance.GetPlayerTeam(otherNetworkId);
                
                    if (otherTeam != null)
                    {
                        if(_profile.RadialBoostPlayerType == Enums.GeneralPlayerType.Friendly)
                        {
                            return !(otherTeam.TeamId == teamId);
                        }
                        else
                        {
                            return (otherTeam.TeamId == teamId);
                        }
                    }
                }

                // Any player that fails the checks above is removed from the list.
                return true;
            });
        }

        switch (_profile.RadialBoostType)
        {
            case Enums.ModifiableTypes.BurstCount:
                // E.g. a base burst of 1, two qualifying players and an amount of 1 give 3; the
                // amount is truncated to an int.
                this._burstCount = _profile.BurstCount + playerList.Count * (int)_profile.RadialBoostAmount;
                break;
            default:
                Logger.Debug("WeaponController, UpdateRadialBoostValue, implement your ModifiableType!");
                break;
        }
    }

    /// <summary>
    /// Destroys the weapon model and any beam together with this component.
    /// </summary>
    private void OnDestroy()
    {
        UnEquip();
    }
}
