/*
 * Drives a weapon's visuals: Populate hooks WeaponController events so firing plays an attack
 * sound, moves and fires the muzzle flash, and switches the attack or idle animation, and
 * OnDestroy unhooks them. Start builds the disintegration particle from the renderer's mesh and
 * instantiates the muzzle flash under the spawn point. Populate can swap in the profile's muzzle
 * flash prefab, but only SetupMuzzleFlash in Start instantiates it, so that swap takes effect only
 * when Populate runs before Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponModel : DisintegrateComponent
{
    public string AnimationsLabel
    {
        get { return _animationsLabel; }
    }

    public Enums.WeaponType WeaponType
    {
        get { return _weaponType; }
    }

    public Transform ProjectileSpawnPoint
    {
        get { return _projectileSpawnPoint; }
    }

    public List<Transform> ProjectileSpawnPointList
    {
        get { return _projectileSpawnPointList; }
    }

    [SerializeField]
    private string _animationsLabel;

    [SerializeField]
    private Enums.WeaponType _weaponType;

    [SerializeField]
    private Transform _projectileSpawnPoint;

    [SerializeField]
    private List<Transform> _projectileSpawnPointList;

    [SerializeField]
    private GameObject _disintegratePrefab;

    /// <summary>
    /// Inspector default, replaced in Populate when the profile names a muzzle flash that loads.
    /// </summary>
    [SerializeField]
    private GameObject _muzzleFlashPrefab;

    [SerializeField]
    private AudioComponent _audioComponent;

    [SerializeField]
    private AnimationComponent _animationComponent;

    /// <summary>
    /// Scale captured in Awake so ResetScale can restore it.
    /// </summary>
    private Vector3 _localScale;
    private WeaponController _weaponController;
    private MuzzleFlashController _muzzleFlashController;
    private ParticleSystem _disintegrateParticleSystem;

    protected void Awake()
    {
        // Inspector references win; otherwise look up the components, the animation one also in
        // children.
        _audioComponent = _audioComponent != null ? _audioComponent : GetComponent<AudioComponent>();
        _animationComponent = _animationComponent != null ? _animationComponent : GetComponentInChildren<AnimationComponent>();

        _localScale = transform.localScale;
    }

    protected override void Start()
    {
        // Base Start runs first, then the particle and muzzle flash are built.
        base.Start();

        SetupDisintegrateParticle();
        SetupMuzzleFlash();
    }

    public void Populate(WeaponController weaponController)
    {
        _weaponController = weaponController;

        if (_weaponController != null)
        {
            _weaponController.OnProjectileFired += HandleWeaponFire;

            _weaponController.OnWeaponReloadStart += HandleWeaponReloadStart;

            _weaponController.OnWeaponReloadResume += HandleWeaponReloadResumed;

            // Subscribed only when an animation component exists, since HandleOnWeaponFire uses it
            // without a null check; OnDestroy still removes it, which is a no-op if it was never
            // added.
            if (_animationComponent != null)
            {
                _weaponController.OnWeaponFire += HandleOnWeaponFire;
            }

            // Check if a muzzle flash has been set in the profile
            if (_weaponController.Profile != null && !string.IsNullOrEmpty(_weaponController.Profile.MuzzleFlashName))
            {
                // Loads from a MuzzleFlashes folder by the profile's name; if the load returns
                // null, the inspector prefab stays.
                GameObject muzzleFlashPrefab = ObmeLorResources.Instance.Load<GameObject>("MuzzleFlashes/" + _weaponController.Profile.MuzzleFlashName);

                if (muzzleFlashPrefab != null)
                {
                    _muzzleFlashPrefab = muzzleFlashPrefab;
                }
            }
        }
    }

    private void OnDestroy()
    {
        // Unhooks the handlers so the controller stops calling into this destroyed model.
        if (_weaponController != null)
        {
            _weaponController.OnProjectileFired -= HandleWeaponFire;

            _weaponController.OnWeaponReloadStart -= HandleWeaponReloadStart;

            _weaponController.OnWeaponReloadResume -= HandleWeaponReloadResumed;

            _weaponController.OnWeaponFire -= HandleOnWeaponFire;
        }
    }

    private void HandleOnWeaponFire(bool isFiring)
    {
        if (isFiring)
        {
            _animationComponent.PlayAnimation(Enums.AnimationType.Attack, Enums.AnimationListType.FullBody);
        }
        else
        {
            _animationComponent.PlayAnimation(Enums.AnimationType.Idle, Enums.AnimationListType.FullBody);
        }
    }

    public void HandleWeaponFire(GameObject projectile)
    {
        if (_audioComponent != null)
        {
            _audioComponent.PlaySound(Enums.AudioEventType.Attack, -1);
        }

        if (_muzzleFlashController != null)
        {
            // Moves the flash to the fired projectile's position, or back to its parent's origin
            // when no projectile is given.
            if (projectile != null)
            {
                _muzzleFlashController.transform.position = projectile.transform.position;
            }
            else
            {
                _muzzleFlashController.transform.localPosition = Vector3.zero;
            }

            _muzzleFlashController.HandleWeaponFire();
        }
    }

    public void HandleWeaponReloadStart(float duration)
    {
        if (_muzzleFlashController != null)
        {
            _muzzleFlashController.HandleWeaponReload();
        }
    }

    /// <summary>
    /// A resumed reload is handled like a new one; both arguments go unused.
    /// </summary>
    private void HandleWeaponReloadResumed(float remainingFraction, float remainingSeconds)
    {
        if (_muzzleFlashController != null)
        {
            _muzzleFlashController.HandleWeaponReload();
        }
    }

    private void SetupMuzzleFlash()
    {
        if (_muzzleFlashPrefab == null)
        {
            return;
        }

        // Destroys any existing flash first so repeated calls leave only one.
        if (_muzzleFlashController != null)
        {
            Destroy(_muzzleFlashController.gameObject);

            _muzzleFlashController = null;
        }

        var muzzleFlashObject = (GameObject)Instantiate(_muzzleFlashPrefab);
        // Falls back to the weapon's own transform when no spawn point is set; zeroed local
        // position and rotation line the flash up with that parent.
        muzzleFlashObject.transform.parent = _projectileSpawnPoint != null ? _projectileSpawnPoint : gameObject.transform;
        muzzleFlashObject.transform.localPosition = Vector3.zero;
        muzzleFlashObject.transform.localRotation = Quaternion.identity;

        _muzzleFlashController = muzzleFlashObject.GetComponent<MuzzleFlashController>();
    }

    private void SetupDisintegrateParticle()
    {
        if (_disintegratePrefab != null && _renderer != null)
        {
            MeshFilter meshFilter = _renderer.GetComponent<MeshFilter>();

            if (meshFilter != null)
            {
                CreateDisintegrateParticle(meshFilter.mesh);
            }

            // If the renderer has both a MeshFilter and a SkinnedMeshRenderer, two particles are
            // built and the field keeps the skinned one.
            SkinnedMeshRenderer skinnedMeshRenderer = _renderer.GetComponent<SkinnedMeshRenderer>();

            if (skinnedMeshRenderer != null)
            {
                CreateDisintegrateParticle(skinnedMeshRenderer.sharedMesh);
            }
        }
    }

    private void CreateDisintegrateParticle(Mesh mesh)
    {
        GameObject _disintegrateParticle = Instantiate(_disintegratePrefab, Vector3.zero, transform.rotation) as GameObject;
        _disintegrateParticle.transform.parent = transform;
        // Placing the particle at the mesh bounds centre and scaling it to the bounds size fits
        // the effect to the mesh; bounds of size (0.2, 0.1, 1) give that local scale.
        _disintegrateParticle.transform.localPosition = mesh.bounds.center;
        _disintegrateParticle.transform.localScale = mesh.bounds.size;

        _disintegrateParticleSystem = _disintegrateParticle.GetComponent<ParticleSystem>();
    }

    public void HideWeapon(bool useDisintegrationEffect = true)
    {
        if (useDisintegrationEffect)
        {
            Disintegrate();
            PlayDisintegrateParticle();
        }
        else
        {
            // Without the effect the renderer is simply turned off; ShowWeapon's forceEnable flag
            // turns it back on.
            _renderer.enabled = false;
        }
    }

    public void ShowWeapon(bool useIntegrationEffect = true, bool forceEnable = false)
    {
        if (forceEnable)
        {
            _renderer.enabled = true;
        }

        if (useIntegrationEffect)
        {
            Integrate();
            // The same particle system plays for both hiding and showing.
            PlayDisintegrateParticle();
        }
    }

    private void PlayDisintegrateParticle()
    {
        if (_disintegrateParticleSystem != null)
        {
            _disintegrateParticleSystem.Play();
        }
    }

    public void ResetScale()
    {
        transform.localScale = _localScale;
    }
}
