using UnityEngine;

public abstract class CameraBase : MonoBehaviour
{
    //keeps render textures and camera building logic consistent between the classes

    protected const string ARM_NAME = "Arm";
    protected const string RIG_NAME = "Rig";
    protected const string DEPTH_POSITION_NAME = "Z_Position";

    //there's editor specific warnings we get about missing the flare layer component
    //so we suppress this warning in the editor only
#if !UNITY_EDITOR
    protected const string FLARE_LAYER_COMPONENT = "FlareLayer";
#endif

    protected Vector3 _targetOffset;
    protected Quaternion _targetRotation;
    protected GameObject _targetGameObject;

    protected GameObject _cameraGameObject;
    protected GameObject _cameraRigGameObject;
    protected GameObject _cameraArmGameObject;
    protected GameObject _cameraDepthPositionGameObject;

    //Culling and depth settings
    [SerializeField]
    protected LayerMask _cullingMask = ~0;

    [SerializeField]
    protected CameraClearFlags _clearFlags = CameraClearFlags.Skybox;

    public Camera CameraComponent { get; protected set; }

    // ------------------------
    //  Unity Callbacks
    // ------------------------
    protected virtual void Start()
    {
        BBLGameManager.Instance.PerspectiveModeChanged += HandlePerspectiveModeChanged;
    }

    protected virtual void OnDestroy() {
        BBLGameManager.Instance.PerspectiveModeChanged -= HandlePerspectiveModeChanged;
    }

    protected virtual void HandlePerspectiveModeChanged() { }
}
