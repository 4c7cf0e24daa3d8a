using UnityEngine;

/// <summary>
/// Manages the MOGA controller used for MOGA gamepad capabilities.
/// </summary>
public class MogaControllerManager
{
    /// <summary>
    /// Private static singleton to hold the instance.
    /// </summary>
    private static MogaControllerManager _instance;
    
    /// <summary>
    /// The actual MOGA controller.
    /// </summary>
    private MogaController _mogaController;
    
    /// <summary>
    /// Public singleton to get instance
    /// </summary>
    public static MogaControllerManager Instance
    {
        get
        {
            // Lazily created on first access and never reset, so every caller shares this one
            // manager for the life of the process.
            if (_instance == null)
            {
                _instance = new MogaControllerManager();
            }
            return _instance;
        }
    }
    
    /// <summary>
    /// The connection state of the controller, 0 if there is no controller.
    /// </summary>
    public int Connection
    {
        get
        {
            if (_mogaController != null)
            {
                // getState is queried with 1 for the connection state and 4 for the pad version;
                // both getters fall back to 0 whenever no controller is held.
                return _mogaController.getState(1);
            }
            return 0;
        }
    }
    
    /// <summary>
    /// The pad version of the controller, 0 if there is no controller.
    /// </summary>
    public int PadVersion
    {
        get
        {
            if (_mogaController != null)
            {
                return _mogaController.getState(4);
            }
            return 0;
        }
    }
    
    /// <summary>
    /// The MOGA controller
    /// </summary>
    public MogaController Controller
    {
        get
        {
            return _mogaController;
        }
    }
    
    /// <summary>
    /// Pauses the controller, for use when the app is paused.
    /// </summary>
    public void PauseController()
    {
        // Pause and resume do nothing until a controller has been assigned, so calling them early
        // is harmless.
        if (_mogaController != null)
        {
            _mogaController.onPause();
        }
    }
    
    /// <summary>
    /// Resumes the controller, for use when the app is resumed.
    /// </summary>
    public void ResumeController()
    {
        if (_mogaController != null)
        {
            _mogaController.onResume();
        }
    }
}
