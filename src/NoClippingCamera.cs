using System;
using UnityEngine;


/// <summary>
/// Core camera class, which contains all collision logic for the camera.
/// </summary>
public class NoClippingCamera : CameraBase
{
    #region Private Fields

    //How quickly the camera smoothly interpolates to match it's target position
    [SerializeField]
    private float _cameraSmoothDampTimeWhenSideCollision = 0.1f;
    [SerializeField]
    private float _cameraSmoothDampTimeWhenBetweenCollision = 0.01f;
    private float _cameraSmoothDampTime;

    // How much closer the camera should come in when terrain collision is detected
    [SerializeField]
    private float _zoomOffset = 0.4f;

    // How close the near clip plane should be if terrain collision is detected
    [SerializeField]
    private float _nearClipPlaneWhenZoomed = 0.01f;

    // Collision settings
    [SerializeField]
    private LayerMask _collisionLayerMask;
    [SerializeField]
    private LayerMask _playerCollisionLayerMask;

    // How "far away" the terrain should be before it's considered in the problem area
    [SerializeField]
    private float _distanceToTestMultiplier = 2f;

    private Vector3 _velocityCameraSmooth = Vector3.zero;

    // Used for determining out the new near clip plane values.
    [SerializeField]
    protected Player _player;
    private Transform _playerTransform;
    private Vector3 _playerTopPosition;
    private Vector3 _playerHeightPosition;
    private Vector3 _defaultCameraPosition;
    private float _originalNearClipPlane;
    protected Transform _boom;

    // Determines type of collision
    private Vector3 _lastCollisionPoint;
    private bool _isColliding;
    private bool _sideCollision;
    private bool _betweenCollision;

    protected WeaponController _weaponController;

    private Renderer[] _playerRenderers;

    [SerializeField]
    protected Vector3 _characterCameraOffset = new Vector3(0.4f, 0f, -1.5f);

    [SerializeField]
    protected float _nearClipPlane = 0.1f;
    [SerializeField]
    protected float _farClipPlane = 1000f;
    #endregion
    public Transform Boom
    {
        get { return _boom; }
    }

    //where the camera is located
    public Transform CameraTransform
    {
        get { return CameraComponent != null ? CameraComponent.transform : null; }
    }

    public float ZoomSensitivity { get; protected set; }

    protected override void Start()
    {
        base.Start();
        ZoomSensitivity = 1f;

        _player = _player != null ? _player : GetComponent<Player>();
        if (_player != null)
        {
            _weaponController = GetComponentInChildren<WeaponController>();

            _player.PlayerSetupComplete += OnPlayerSetupComplete;

            //if the player is locally controlled, apply the view settings that are specifie din the game manager
            if (_player.IsMine)
            {
                _playerTransform = transform;

                //Apply viewing settings
                if (CameraComponent != null)
                {
                    CameraComponent.cullingMask = _cullingMask;
                    CameraComponent.clearFlags = _clearFlags;

                    _originalNearClipPlane = CameraComponent.GetComponent<Camera>().nearClipPlane;
                    _playerHeightPosition = new Vector3(0f, _player.GetComponent<Collider>().bounds.size.y, 0f);

                    if (_boom != null)
                    {
                        _defaultCameraPosition = CameraComponent.transform.position - _boom.position;
                    }
                    else
                    {
                        _defaultCameraPosition = _playerTransform.InverseTransformPoint(CameraComponent.transform.position);
                    }
                }
            }
            //otherwise remove the camera if it is not the local players camera
            else if (ShouldDestroyCameraIfPlayerIsNotMine())
            {
				Destroy (this);
            }
        }
    }

    protected virtual bool ShouldDestroyCameraIfPlayerIsNotMine() {
        return true;
    }

    protected virtual void LateUpdate()
    {
        if (CameraManager.Instance.CurrentCamera != CameraComponent
            || _player == null
            || !_player.IsMine)
        {
            return;
        }

        _playerTopPosition = _playerTransform.position + _playerHeightPosition;

        Vector3 baseTempPosition = GetOriginalCameraPosition();
        Vector3 currentPosition = baseTempPosition;

        // Detect for terrain clipping (this means the camera will smoothly move out of the terrain
        CompensateForTerrainClipping(_playerTopPosition, ref currentPosition);

        // Compensate for player obstructing camera
        CompensateForPlayerObstructingCamera(_playerTopPosition, currentPosition);

        SmoothPosition(CameraComponent.transform.position, currentPosition);
        if (!_isColliding && CameraComponent.transform.position == baseTempPosition)
        {
            CameraComponent.nearClipPlane = _originalNearClipPlane;
        }
    }

    /// <summary>
    /// Enables the camera.
    /// </summary>
    public void Enable()
    {
        if (CameraComponent != null)
        {
            CameraComponent.enabled = true;
        }
    }

    /// <summary>
    /// Disables the camera.
    /// </summary>
    public void Disable()
    {
        if (CameraComponent != null)
        {
            CameraComponent.enabled = false;
        }
    }

    /// <summary>
    /// Creates a camera on the character with specific parameters like position, rotation, and offset from
    /// the character the camera is built on.
    /// </summary>
    /// <param name="cameraName">The name of the camera.</param>
    protected virtual void BuildCamera(string cameraName = "CharacterCamera")
    {
        _cameraGameObject = new GameObject(cameraName);
        _cameraRigGameObject = new GameObject(cameraName + RIG_NAME);
        _cameraDepthPositionGameObject = new GameObject(cameraName + DEPTH_POSITION_NAME);
        _cameraArmGameObject = new GameObject(cameraName + ARM_NAME);
        //arm is the boom pole (if we want to include it in the future)
        _boom = _cameraRigGameObject.transform;

        _cameraArmGameObject.transform.position = _cameraRigGameObject.transform.position;
        _cameraArmGameObject.transform.parent = _cameraRigGameObject.transform;

        _cameraDepthPositionGameObject.transform.position = _cameraArmGameObject.transform.position;
        _cameraDepthPositionGameObject.transform.parent = _cameraArmGameObject.transform;

        _cameraGameObject.transform.position = _cameraDepthPositionGameObject.transform.position;
        _cameraGameObject.transform.parent = _cameraDepthPositionGameObject.transform;

        CameraComponent = _cameraGameObject.AddComponent<Camera>();

        CameraComponent.nearClipPlane = _nearClipPlane;
        CameraComponent.farClipPlane = _farClipPlane;
        CameraComponent.enabled = false;

        _cameraGameObject.AddComponent<GUILayer>();

        //there's editor specific warnings we get about missing the flare layer component
        //so we suppress this warning in the editor only
#if !UNITY_EDITOR
        _cameraGameObject.AddComponent<FlareLayer>();
#endif

        //set the CharacterCameraOffset as the positional offset for the camera
        _cameraArmGameObject.transform.localPosition = _targetOffset;
        _cameraRigGameObject.transform.position = _targetGameObject.transform.position;

        //make the camera a child of the game object
        _cameraRigGameObject.transform.parent = _targetGameObject.transform;
    }

    /// <summary>
    /// Gets the original camera position, with respect to the offset and transform of the character this camera
    /// is built on.
    /// </summary>
    private Vector3 GetOriginalCameraPosition()
    {
        if (_boom != null)
        {
            return _boom.TransformPoint(_defaultCameraPosition);
        }
        return _playerTransform.TransformPoint(_defaultCameraPosition);
    }

    /// <summary>
    /// Smooth the camera between two points.
    /// </summary>
    private void SmoothPosition(Vector3 fromPos, Vector3 toPos)
    {
        CameraComponent.transform.position = Vector3.SmoothDamp(fromPos, toPos, ref _velocityCameraSmooth, _cameraSmoothDampTime);
    }

    /// <summary>
    /// Detects if there is terrain collision, and calculates the new FoV/near clip plane of the camera.
    /// </summary>
    private void CompensateForTerrainClipping(Vector3 fromObject, ref Vector3 toTarget)
    {
        // Resets collision booleans, and tests collision
        _isColliding = IsColliding(fromObject, ref toTarget);

        if (_isColliding)
        {
            // If there is collision, the terrain near clip plane is used
            CameraComponent.nearClipPlane = _nearClipPlaneWhenZoomed;

            // If the terrain is on the side, zoom in on the target
            if (!_betweenCollision && _sideCollision)
            {
                _cameraSmoothDampTime = _cameraSmoothDampTimeWhenSideCollision;
                Vector3 directionVector = CameraComponent.transform.position - _playerTopPosition;
                toTarget -= (directionVector.normalized * _zoomOffset);
            }
            // If there is terrain between our position and the camera, move the camera closer to the target
            else if ((_betweenCollision && !_sideCollision) || (_betweenCollision && _sideCollision))
            {
                _cameraSmoothDampTime = _cameraSmoothDampTimeWhenBetweenCollision;
                Vector3 directionVector = _lastCollisionPoint - _playerTopPosition;
                toTarget = _lastCollisionPoint - (directionVector.normalized * _zoomOffset);
            }
        }
        else if (_weaponController.State == Enums.WeaponStateType.Firing)
        {
            CameraComponent.nearClipPlane = _nearClipPlaneWhenZoomed;
        }

        //if there is collision, make the player transparent.
        float opacity = Mathf.Abs(Vector3.Distance(CameraComponent.transform.position, _playerTopPosition));
        SetPlayerOpacity(opacity);
    }

    /// <summary>
    /// Detects if a player is between the camera and the target (i.e. the player obstructing the view.), makes the player transparent.
    /// </summary>
    private void CompensateForPlayerObstructingCamera(Vector3 fromObject, Vector3 toTarget)
    {
        RaycastHit hit;
        bool isPlayerObstructedFromCamera = Physics.Linecast(fromObject, toTarget, out hit, _playerCollisionLayerMask);
        if (isPlayerObstructedFromCamera && hit.collider.transform == _playerTransform)
        {
            float dist = Mathf.Abs((Vector3.Distance(hit.point, fromObject)));
            SetPlayerOpacity(dist);
        }
    }

    /// <summary>
    /// Determines if there is collision between two objects. 6 Ray casts
    /// </summary>
    private bool IsColliding(Vector3 fromObject, ref Vector3 toTarget)
    {
        //Sets collision distance to the original clip plane times a multiplier, 
        Vector3 upTemp = CameraComponent.transform.up;
        Vector3 upTempNeg = -upTemp;

        Vector3 rightTemp = CameraComponent.transform.right;
        Vector3 rightTempNeg = -rightTemp;

        Vector3 forwardTempNeg = -CameraComponent.transform.forward;

        float testDistance = _originalNearClipPlane * _distanceToTestMultiplier;
        upTemp.Normalize();
        upTemp *= testDistance;
        upTempNeg.Normalize();
        upTempNeg *= testDistance;
        rightTemp.Normalize();
        rightTemp *= testDistance;
        rightTempNeg.Normalize();
        rightTempNeg *= testDistance;
        forwardTempNeg.Normalize();
        forwardTempNeg *= testDistance;

        // Cast our rays to detect terrain collision
        RaycastHit hit, hitUp, hitDown, hitLeft, hitRight, hitForward;
        bool isCornered = Physics.Linecast(fromObject, toTarget, out hit, _collisionLayerMask);
        bool topCast = Physics.Raycast(toTarget, upTemp, out hitUp, testDistance, _collisionLayerMask);
        bool bottomCast = Physics.Raycast(toTarget, upTempNeg, out hitDown, testDistance, _collisionLayerMask);
        bool leftCast = Physics.Raycast(toTarget, rightTemp, out hitRight, testDistance, _collisionLayerMask);
        bool rightCast = Physics.Raycast(toTarget, rightTempNeg, out hitLeft, testDistance, _collisionLayerMask);
        bool forwardCast = Physics.Raycast(toTarget, forwardTempNeg, out hitForward, testDistance, _collisionLayerMask);
        bool collision = isCornered || topCast || bottomCast || leftCast || rightCast || forwardCast;

        // If these are true, it means the collision is on the side, not between our player and camera
        _sideCollision = topCast || bottomCast || leftCast || rightCast || forwardCast;
        _betweenCollision = isCornered;

        // Debug rays
        Debug.DrawLine(fromObject, toTarget, Color.cyan);
        Debug.DrawRay(toTarget, upTemp, Color.yellow);
        Debug.DrawRay(toTarget, upTempNeg, Color.yellow);
        Debug.DrawRay(toTarget, rightTemp, Color.yellow);
        Debug.DrawRay(toTarget, rightTempNeg, Color.yellow);
        Debug.DrawRay(toTarget, forwardTempNeg, Color.yellow);
        if (isCornered)
        {
            _lastCollisionPoint = hit.point;
            Debug.DrawRay(hit.point, hit.normal, Color.red);
        }

        if (topCast)
        {
            Debug.DrawRay(hitUp.point, hitUp.normal, Color.red);
        }
        if (bottomCast)
        {
            Debug.DrawRay(hitDown.point, hitDown.normal, Color.red);
        }
        if (leftCast)
        {
            Debug.DrawRay(hitRight.point, hitRight.normal, Color.red);
        }
        if (rightCast)
        {
            Debug.DrawRay(hitLeft.point, hitLeft.normal, Color.red);
        }
        if (forwardCast)
        {
            Debug.DrawRay(hitForward.point, hitForward.normal, Color.red);
        }

        return collision;
    }

    private void OnPlayerSetupComplete() {
        _playerRenderers = _player.GetComponentsInChildren<Renderer>();
    }

    /// <summary>
    /// Sets player's opacity, used to allow player to see what is happening when the camera is much closer than
    /// normal to the player.
    /// </summary>
    /// <param name="opacity">Value between 0 and 1 that the player's renderers are interpolated to, relative to
    /// their current opacity.</param>
    private void SetPlayerOpacity(float opacity)
    {
        if (_playerRenderers != null && _playerRenderers.Length > 0 && !BBLGameManager.Instance.FirstPersonMode)
        {
            foreach (Renderer r in _playerRenderers)
            {
                if (r != null)
                {
                    if (r.material.HasProperty("_Color"))
                    {
                        Color color = r.material.color;
                        color.a = opacity;
                        r.material.color = color;
                    }
                    else if (r.material.HasProperty("_Alpha"))
                    {
                        r.material.SetFloat("_Alpha", opacity);
                    }
                }
            }
        }
    }
}
