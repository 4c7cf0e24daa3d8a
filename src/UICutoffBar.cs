using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A bar that shows a 0 to 1 value by cutting off a filled image, used for health, cooldown,
/// reload and experience. The value is set at once or interpolated over time.
/// </summary>
public class UICutoffBar : MonoBehaviour
{
    private const string INTERPOLATE_ROUTINE = "InterpolateRoutine";

    /// <summary>
    /// The filled image whose fillAmount is the bar's value. Defaults to the image on this object.
    /// </summary>
    [SerializeField]
    private Image _bar;

    private float _interpolateFrom;
    private float _interpolateTo;
    private float _interpolateTime;

    public Color Color
    {
        set { _bar.color = value; }
    }

    protected virtual void Awake()
    {
        if (_bar == null)
        {
            _bar = GetComponent<Image>();
        }
    }

    /// <summary>
    /// Sets the bar at once, stopping any interpolation still running. 0.25 shows a quarter.
    /// </summary>
    public void SetToPercent(float percent)
    {
        StopInterpolation();
        _bar.fillAmount = Mathf.Clamp01(percent);
    }

    /// <summary>
    /// Sets the bar to where current lies between min and max; 5 between 0 and 20 shows a quarter.
    /// </summary>
    public void SetToValue(float current, float min, float max)
    {
        SetToPercent((current - min) / (max - min));
    }

    /// <summary>
    /// Fills the bar from empty to full over the given seconds.
    /// </summary>
    public void FillBar(float seconds)
    {
        InterpolateBar(0f, 1f, seconds);
    }

    /// <summary>
    /// Drains the bar from full to empty over the given seconds.
    /// </summary>
    public void DrainBar(float seconds)
    {
        InterpolateBar(1f, 0f, seconds);
    }

    /// <summary>
    /// Drains the bar from fromPercent to empty over secondsLeft, e.g. to resume a paused drain.
    /// </summary>
    public void DrainBar(float fromPercent, float secondsLeft)
    {
        InterpolateBar(fromPercent, 0f, secondsLeft);
    }

    /// <summary>
    /// Moves the bar from one value to another over time seconds, replacing any running
    /// interpolation. A time of zero or less jumps straight to the end value.
    /// </summary>
    public void InterpolateBar(float from, float to, float time)
    {
        StopInterpolation();

        _interpolateFrom = from;
        _interpolateTo = to;
        _interpolateTime = time;
        StartCoroutine(INTERPOLATE_ROUTINE);
    }

    /// <summary>
    /// Stops a running interpolation; the bar keeps the value it has reached.
    /// </summary>
    public void StopInterpolation()
    {
        StopCoroutine(INTERPOLATE_ROUTINE);
    }

    private IEnumerator InterpolateRoutine()
    {
        float from = _interpolateFrom;
        float to = _interpolateTo;
        float time = _interpolateTime;
        float elapsed = 0f;

        _bar.fillAmount = Mathf.Clamp01(from);

        while (elapsed < time)
        {
            yield return null;

            elapsed += Time.deltaTime;
            _bar.fillAmount = Mathf.Clamp01(Mathf.Lerp(from, to, elapsed / time));
        }

        _bar.fillAmount = Mathf.Clamp01(to);
    }
}
