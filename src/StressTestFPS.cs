using UnityEngine;

/// <summary>
/// Script attached to the UI FPS counter. The texture and the position of the counter
/// has to be specified via the Unity3d interface.
/// </summary>
public class StressTestFPS : MonoBehaviour
{
    private float _accum  ; // FPS accumulated over the interval
    private int _frames  ; // Frames drawn over the interval
    private float _timeLeft ; // Left time for current interval
    public float _updateInterval = 0.5f;
    /// <summary>
    /// Intialize the timeleft variable
    /// </summary>
    void Start()
    {
        _timeLeft = _updateInterval;
    }

    // Update is called once per frame
    void Update()
    {
        _timeLeft -= Time.deltaTime;
        // Adds this frame's instantaneous rate, scaled by timeScale, so slow motion lowers the
        // reading; the average is a mean of per-frame rates, not frames over elapsed time.
        _accum += Time.timeScale / Time.deltaTime;
        ++_frames;

        // Interval ended - update GUI text and start new interval
        if (_timeLeft <= 0.0)
        {
            // display two fractional digits (f2 format)
            float fps = _accum/_frames;
            string format = System.String.Format("{0:F2} FPS", fps);
            GetComponent<GUIText>().text = format;

            // Below 10 is red, 10 up to 30 is yellow, 30 and above is green; for example 24.5
            // shows yellow.
            if (fps < 10) GetComponent<GUIText>().material.color = Color.red;
            else
                if (fps < 30) GetComponent<GUIText>().material.color = Color.yellow;
                else
                    GetComponent<GUIText>().material.color = Color.green;
            // The new interval starts from the full length, so any overshoot past zero is dropped
            // rather than carried over.
            _timeLeft = _updateInterval;
            _accum = 0.0F;
            _frames = 0;
        }
    }
}
