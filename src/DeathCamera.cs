/*
 * Builds a single camera on the character, outside the rig and arm hierarchy. It is placed above
 * the character by the player's height plus the inherited character offset and starts disabled.
 * The collision and opacity handling of NoClippingCamera still runs in LateUpdate.
 */
using UnityEngine;


public class DeathCamera : NoClippingCamera
{
    private const string DEATH_CAMERA_NAME = "DeathCamera";

    /// <summary>
    /// For players that are not local, base Start removes this component unless it is a character
    /// death camera in weekly challenge mode.
    /// </summary>
    protected override bool ShouldDestroyCameraIfPlayerIsNotMine() {
        return !(_isCharacterDeathCamera && BBLGameManager.Instance.CurrentGameModeType == Enums.GameModeType.WeeklyChallenge);
    }

    [SerializeField]
    private bool _isCharacterDeathCamera = false;
    [SerializeField]
    private Quaternion _characterCameraRotation = new Quaternion(90f, 0f, 0f, 0f);

    /// <summary>
    /// The target fields and the camera must exist before base.Start, which reads CameraComponent
    /// to apply the view settings.
    /// </summary>
    protected override void Start()
    {
        _targetGameObject = gameObject;
        _targetOffset = _characterCameraOffset;
        _targetRotation = _characterCameraRotation;

        BuildCamera(DEATH_CAMERA_NAME);

        base.Start();
    }

    protected override void BuildCamera(string cameraName)
    {
        _cameraGameObject = new GameObject(cameraName);
        _cameraGameObject.transform.parent = _targetGameObject.transform;
        _cameraGameObject.transform.rotation = _targetRotation;
        _cameraGameObject.AddComponent<GUILayer>();

        CameraComponent = _cameraGameObject.GetComponent<Camera>();
        CameraComponent.nearClipPlane = _nearClipPlane;
        CameraComponent.enabled = false;

        var player = _targetGameObject.GetComponent<Player>();
        if (player != null)
        {
            // With the default offset (0.4, 0, -1.5) and a height of 1.8, the local position
            // becomes (0.4, 1.8, -1.5).
            Vector3 cameraPositionOffset = new Vector3(0f, player.Height, 0f);
            _cameraGameObject.transform.localPosition = cameraPositionOffset + _targetOffset;
        }

        // Aiming happens after positioning, so the camera faces the character's pivot rather than
        // its head.
        _cameraGameObject.transform.LookAt(_targetGameObject.transform.position);
    }
}
