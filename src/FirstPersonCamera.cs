using UnityEngine;


/// <summary>
/// Creates and contains a first person camera.
/// </summary>
public class FirstPersonCamera : NoClippingCamera
{
    private const string ANGLE_TRANSFORM_NAME = "CameraAngleTransform";
    private const string FIRST_PERSON_CAMERA_NAME = "FirstPersonCamera";

    //since we're zooming in faster, we need to zoom in out faster as well.
    private const float ZOOM_OUT_SPEED_MULT = 3f;

    #region Private Fields

    private GameObject _angleTransformGameObject;

    //the rate that the scope closes and opens
    private float _zoomRate = 45f;

    //default Field of View
    private float _baseFoV = 60;

    #endregion
    
    protected override void Start()
    {
        _targetGameObject = gameObject;
        _targetOffset = _characterCameraOffset;
        _targetRotation = base.gameObject.transform.rotation;

        BuildCamera(FIRST_PERSON_CAMERA_NAME);

        base.Start();
    }

    protected override void HandlePerspectiveModeChanged() {
        base.HandlePerspectiveModeChanged();

        CameraComponent.enabled = BBLGameManager.Instance.FirstPersonMode;
    }

    protected override void BuildCamera(string cameraName)
    {
        base.BuildCamera(cameraName);

        // Any serialized player reference takes priority over the one on this object.
        _player = _player != null ? _player : GetComponent<Player>();
        if (_player != null)
        {
            _angleTransformGameObject = new GameObject(ANGLE_TRANSFORM_NAME);
            _angleTransformGameObject.transform.parent = _player.transform;
            _angleTransformGameObject.transform.localPosition = Vector3.zero;
            _angleTransformGameObject.transform.localRotation = Quaternion.identity;
            // The world pose is copied after parenting, so the angle transform starts at the
            // player's AngleTransform.
            _angleTransformGameObject.transform.position = _player.AngleTransform.position;
            _angleTransformGameObject.transform.rotation = _player.AngleTransform.rotation;

            _cameraGameObject.transform.parent = _angleTransformGameObject.transform;
            _cameraGameObject.transform.localRotation = Quaternion.identity;
            _cameraGameObject.transform.localPosition = _targetOffset;
        }

        _boom = null; //first person camera has no boom
    }


    /// <summary>
    /// This replaces the base LateUpdate completely, so the first person camera does no clipping
    /// checks or smoothing.
    /// </summary>
    protected override void LateUpdate()
    {
        if (_player != null && _player.AngleTransform != null)
        {
            _angleTransformGameObject.transform.position = _player.AngleTransform.position;
            _angleTransformGameObject.transform.rotation = _player.AngleTransform.rotation;

            HandleZoom();
        }
    }

    /// <summary>
    /// Enables and disables the first person zoom, based on whether or not the weapon indicates to zoom. The zoom
    /// also has a sense of how fast the field of view should change before it starts.
    /// </summary>
    protected virtual void HandleZoom()
    {
        float field = CameraComponent.fieldOfView;

        // Zoom applies only while firing and only for zoom FOVs of 45 degrees or less; wider zoom
        // values are ignored.
        if (_weaponController.State == Enums.WeaponStateType.Firing && _weaponController.Zoom && _weaponController.ZoomDistance <= 45f)
        {
            field = Mathf.MoveTowards(field, _weaponController.ZoomDistance, _zoomRate * Time.deltaTime);
        }
        else
        {
            // Zooming out runs three times faster, 135 degrees per second against 45 for zooming
            // in.
            field = Mathf.MoveTowards(field, _baseFoV, _zoomRate * Time.deltaTime * ZOOM_OUT_SPEED_MULT);
        }

        CameraComponent.fieldOfView = field;
        // This scales aim sensitivity with the zoom. At a 30 degree FOV the value is sin 30 / sin
        // 60, about 0.577.
        ZoomSensitivity = Mathf.Sin(Mathf.Deg2Rad * field) / Mathf.Sin(Mathf.Deg2Rad * _baseFoV);
    }
}
