/*
 * Provides a lazily created camera switcher that survives scene loads and computes an aiming point
 * from the player camera. Setting CurrentCamera first disables the tracked cameras (current,
 * player, death and weekly challenge death), then enables only the new one.
 */
using System.Collections.Generic;
using UnityEngine;


public class CameraManager : MonoBehaviour
{
    private const string CAMERA_MANAGER_NAME = "CameraManager";

    private static CameraManager _instance;

    private static Camera _menuCamera;
    private static Camera _currentCamera;

    public static CameraManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // On first access a new GameObject is created to host the component, and
                // DontDestroyOnLoad keeps it alive across scene loads.
                var manager = new GameObject(CAMERA_MANAGER_NAME);
                _instance = manager.AddComponent<CameraManager>();
                DontDestroyOnLoad(manager);
            }

            return _instance;
        }
    }


    public Camera CurrentCamera
    {
        get
        {
            return _currentCamera;
        }
        set
        {
            // Also disables the previous current camera, even when it is not one of the three
            // named cameras.
            DisableAllCameras();
            _currentCamera = value;
            // Assigning null leaves every tracked camera disabled.
            if (_currentCamera != null) _currentCamera.enabled = true;
        }
    }

    public Camera PlayerCamera { get; set; }
    public Camera DeathCamera { get; set; }
    public Camera WeeklyChallengeDeathCamera { get; set; }

    public Vector3 AimingPoint
    {
        get 
        {
            // Integer division gives the pixel center; for example, 1920×1080 becomes (960, 540),
            // with z at 0. This needs PlayerCamera to be set.
            Vector3 screenCenter = PlayerCamera.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height / 2));
            return screenCenter;
        }
    }

    private void DisableAllCameras()
    {
        List<Camera> allCameras = new List<Camera>() {_currentCamera, PlayerCamera, DeathCamera, WeeklyChallengeDeathCamera};
        foreach (var activeCamera in allCameras)
        {
            if (activeCamera != null)
            {
                activeCamera.enabled = false;
            }
        }
    }
}
