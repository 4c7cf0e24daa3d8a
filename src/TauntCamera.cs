/*
 * Places a fixed camera in front of the taunting character, raised by the player's height and
 * turned back toward it. LateUpdate is overridden to do nothing, so the pose stays put.
 */
using UnityEngine;


/// <summary>
/// Creates a camera used when a player taunts.
/// </summary>
public class TauntCamera : NoClippingCamera
{
    private const string TAUNT_CAMERA_NAME = "TauntCamera";

    [SerializeField]
    private Vector3 _cameraOffset = new Vector3(0.2f, 0f, 2f);
    [SerializeField]
    private float _aimingRotation = 5f;

    /// <summary>
    /// The value is only exposed here and is not applied to the camera.
    /// </summary>
    public float AimingRotation { get { return _aimingRotation; } }

    protected override void Start()
    {
        _targetGameObject = gameObject;
        _targetOffset = _cameraOffset;
        _targetRotation = transform.rotation;

        BuildCamera(TAUNT_CAMERA_NAME);

        base.Start();
    }

    protected override void BuildCamera(string cameraName)
    {
        // The name passed in is ignored, and every taunt camera object gets the same fixed name.
        _cameraGameObject = new GameObject(TAUNT_CAMERA_NAME);
        _cameraGameObject.transform.parent = _targetGameObject.transform;
        _cameraGameObject.transform.rotation = _targetRotation;
        _cameraGameObject.AddComponent<GUILayer>();

        CameraComponent = _cameraGameObject.GetComponent<Camera>();
        CameraComponent.nearClipPlane = _nearClipPlane;
        CameraComponent.enabled = false;

        var player = _targetGameObject.GetComponent<Player>();
        if (player != null)
        {
            Vector3 cameraPositionOffset = new Vector3(0f, player.Height, 0f);
            // With the default offset (0.2, 0, 2) and a height of 1.8, the local position becomes
            // (0.2, 1.8, 2), which is in front of the character along its local forward axis.
            _cameraGameObject.transform.localPosition = cameraPositionOffset + _targetOffset;
        }

        _cameraGameObject.transform.LookAt(_targetGameObject.transform.position);
    }

    /// <summary>
    /// Leaving out base.LateUpdate skips the terrain clipping, smoothing and opacity changes that
    /// NoClippingCamera applies each frame.
    /// </summary>
    protected override void LateUpdate()
    {/*does nothing during update to maintain a fixed pose*/}
}
