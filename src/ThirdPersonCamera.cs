using UnityEngine;


/// <summary>
/// Creates and contains a third person camera.
/// </summary>
public class ThirdPersonCamera : NoClippingCamera
{
    private const string THIRD_PERSON_CAMERA_NAME = "ThirdPersonCamera";

    //since we're zooming in faster, we need to zoom in out faster as well.
    private const float ZOOM_OUT_SPEED_MULT = 3f;

    //the rate that the scope closes and opens
    private float _zoomRate = 45f;

    //default Field of View
    private float _baseFoV = 60;
    
    protected override void Start()
    {
        _targetGameObject = gameObject;
        _targetOffset = _characterCameraOffset;
        _targetRotation = base.gameObject.transform.rotation;

        BuildCamera(THIRD_PERSON_CAMERA_NAME);

        base.Start();
    }

    /// <summary>
    /// Only this camera or the first person camera is enabled, depending on FirstPersonMode.
    /// </summary>
    protected override void HandlePerspectiveModeChanged() {
        base.HandlePerspectiveModeChanged();

        CameraComponent.enabled = !BBLGameManager.Instance.FirstPersonMode;
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();

        // The zoom runs after the base update. The base may return early, but the zoom still runs
        // every frame.
        HandleZoom();
    }

    /// <summary>
    /// Enables and disables the third person zoom, based on whether or not the weapon indicates to zoom. The zoom
    /// also has a sense of how fast the field of view should change before it starts.
    /// </summary>
    protected virtual void HandleZoom()
    {
        float field = CameraComponent.fieldOfView;

        // Unlike the first person camera, there is no 45 degree cap here; any ZoomDistance is
        // used.
        if (_weaponController.State == Enums.WeaponStateType.Firing && _weaponController.Zoom)
        {
            field = Mathf.MoveTowards(field, _weaponController.ZoomDistance, _zoomRate * Time.deltaTime);
        }
        else
        {
            field = Mathf.MoveTowards(field, _baseFoV, _zoomRate * Time.deltaTime * ZOOM_OUT_SPEED_MULT);
        }

        CameraComponent.fieldOfView = field;
        // Aim sensitivity follows the ratio of sines of the current and base FOV. It equals 1 at
        // 60 degrees.
        ZoomSensitivity = Mathf.Sin(Mathf.Deg2Rad * field) / Mathf.Sin(Mathf.Deg2Rad * _baseFoV);
    }
}
