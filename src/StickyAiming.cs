using UnityEngine;
using System;

public class StickyAiming : MonoBehaviour
{
    public event Action<bool> OnSetLock = null;

    // this is set who is responsible for actually drawing the miniature reticle in screen space
    public UIIcon Reticle { get; set; }

    // set this true to activate auto aiming, such as when player right clicks
    public bool Enabled { get; set; }

    // check the current target for display purposes
    // can be null
    public GameObject CurrentTargetGameObject { get; set; }

    // max distance to even perform a check for
    public float MaxDistance { get { return _maxDistance; } set { _maxDistance = value; } }

    // max width and height of aim reticle
    public float AimRadius { get { return _aimRadius; } set { _aimRadius = value; } }

    private Rect _reticleArea;

    private Vector2 _currentTargetScreenPosition;
    private Vector2 _centerScreen;
    private bool _isLockedOn;

    private Targetable _targetable;
    private Player _playerComponent;

    private Transform _aimingOrigin;
    private GameObject _lastTargetGameObject;

    [SerializeField]
    private LayerMask _avoidencMask;

    [SerializeField]
    private float _maxDistance = 40;

    [SerializeField]
    private float _aimRadius = 70;

    [SerializeField]
    private bool _debugReticleArea;

    void Awake()
    {
        // A centered square of side _aimRadius: at 1920x1080 with a radius of 70 it spans x 925 to
        // 995 and y 505 to 575. Changing AimRadius later only takes effect when this rect is
        // rebuilt on weapon equip.
        _reticleArea = new Rect(Screen.width * 0.5f - _aimRadius * 0.5f, Screen.height * 0.5f - _aimRadius * 0.5f, _aimRadius, _aimRadius);

        _playerComponent = GetComponent<Player>();
        _aimingOrigin = transform;

        if (_playerComponent != null
           && _playerComponent.EquipmentControllerComponent != null
           && _playerComponent.EquipmentControllerComponent.CurrentWeapon != null) {
            // Only the weapon held at Awake is subscribed, so equips raised by any other weapon
            // object never reach HandleWeaponEquip.
            _playerComponent.EquipmentControllerComponent.CurrentWeapon.OnWeaponEquip += HandleWeaponEquip;
        }
    }

    /// <summary>
    /// resets values when the weapon is changed.
    /// </summary>
    void HandleWeaponEquip()
    {
        // reset the origin anchoring for the sticky aiming
        _aimingOrigin = _playerComponent.EquipmentControllerComponent.CurrentWeapon.ProjectileSpawnPoint;
        _reticleArea = new Rect(Screen.width * 0.5f - _aimRadius * 0.5f, Screen.height * 0.5f - _aimRadius * 0.5f, _aimRadius, _aimRadius);
    }


    void Start()
    {
        _targetable = GetComponent<Targetable>();
        // Integer division drops half a pixel on odd screen sizes, and the center is fixed at
        // Start, so a later resize is not followed.
        _centerScreen = new Vector2(Screen.width / 2, Screen.height / 2);

        if (GameObjectManager.Instance.LocalPlayer != gameObject)
        {
            // Only the local player runs aim assist; remote copies of the player prefab drop the
            // component.
            Destroy(this);
        }
    }

    void Update()
    {
        if (Reticle == null)
        {
            return;
        }

        if (!Enabled)
        {
            Reticle.ScreenPosition = _centerScreen;
            CurrentTargetGameObject = null;
            if (_isLockedOn)
            {
                SetLockedOn(false);
            }

            return;
        }

        // for optimization purposes can be limited to update periodically
        UpdateTarget();

        // idle reticle
        if (CurrentTargetGameObject == null)
        {
            Reticle.ScreenPosition = _centerScreen; // resets to center screen

            if (_isLockedOn)
            {
                SetLockedOn(false);
            }
        }
        else
        {
            Reticle.ScreenPosition = _currentTargetScreenPosition;

            // Lock start fires once here; a change of target is reported further down as a second
            // true, with no false in between.
            if (!_isLockedOn)
            {
                SetLockedOn(true);
            }
            // check to make sure the current target is not the same as the last target.
            else if (CurrentTargetGameObject != _lastTargetGameObject)
            {
                // last target GO is different.
                _lastTargetGameObject = CurrentTargetGameObject;
                // _lastTargetGameObject is only updated on a target change while already locked,
                // so the first lock leaves it stale and the next frame reports the same target
                // again.
                SetLockedOn(true);
            }
        }
    }

    /// <summary>
    /// performs raycast and updates the current target screen position
    /// </summary>
    void UpdateTarget()
    {
        if (_aimingOrigin != null)
        {
            // reset the nearest target screen position
            _currentTargetScreenPosition = Vector2.one * -1;

            // remove the last target from memory
            CurrentTargetGameObject = null;

            // Starting at max distance makes the range check and the nearest-so-far check one
            // comparison; each accepted target lowers the bar, so only a strictly nearer one
            // replaces it.
            float closestEnemyDistance = _maxDistance; // z is distance to camera

            // loop through all targetable enemies and see if they are valid targets
            foreach (var targetable in Targetable.TargetableList)
            {
                // don't need to check against the targeting component of the local player
                if (_targetable != null && _targetable == targetable)
                {
                    continue;
                }

                // get the target in screen space
                Vector3 screenSpaceTargetPoint = CameraManager.Instance.PlayerCamera.WorldToScreenPoint(targetable.TargetBounds.center);

                // make sure this target is within distance and within the cross hair reticle.
                if (screenSpaceTargetPoint.z > 0
                    && screenSpaceTargetPoint.z < closestEnemyDistance
                    && _reticleArea.Contains(screenSpaceTargetPoint))
                {
                    // now check if there's a collider between the target, then make sure this target is within the lock on range
                    if (Physics.Linecast(_aimingOrigin.position, targetable.TargetBounds.center, _avoidencMask.value) == false)
                    {
                        // Screen z is depth from the camera, not from the aiming origin, so
                        // "nearest" is judged from the camera.
                        closestEnemyDistance = screenSpaceTargetPoint.z;
                        _currentTargetScreenPosition = screenSpaceTargetPoint;
                        CurrentTargetGameObject = targetable.gameObject;
                    }
                }
            }
        }
    }

    // triggers a callback each time lockon is set, callback may be called twice if new target but its close enough and not worth the refactor.
    void SetLockedOn(bool isLockedOn)
    {
        _isLockedOn = isLockedOn;

        if (OnSetLock != null)
        {
            OnSetLock.Invoke(_isLockedOn);
        }
    }
}
