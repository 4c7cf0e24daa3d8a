/*
 * Plays a floating text animation. The text scales in along one curve and holds for
 * IntroHoldDuration. It then rises, fades and scales out along three more curves, deactivates
 * itself and raises Completed. Activate starts each run and rereads the transform and its parent,
 * because the vertical offset moves the parent and not the text. Label is assigned from outside,
 * and the text, colour and alpha setters do nothing while it is null.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

public class AnimatedText : MonoBehaviour
{
    private Transform _parentTransform;
    private Transform _textTransform;

    public AnimationCurve PositionOffset { get; set; }
    public AnimationCurve FadeCurve { get; set; }
    public AnimationCurve ScaleInCurve { get; set; }
    public AnimationCurve ScaleOutCurve { get; set; }
    public float IntroHoldDuration { get; set; }

    public Text Label { get; set; }

    /// <summary>
    /// Backing delegate for Completed. It is invoked with this instance once the object has been
    /// deactivated.
    /// </summary>
    private Action<AnimatedText> _completed;
    public event Action<AnimatedText> Completed
    {
        add
        {
            _completed += value;
        }
        remove
        {
            _completed -= value;
        }
    }

    public GameObject PositioningGameObject
    {
        get
        {
            return _parentTransform.gameObject;
        }
    }
    // Use this for initialization
    void Awake()
    {
        _textTransform = transform;
        _parentTransform = transform.parent;
    }

    /// <summary>
    /// Deactivating before invoking means a Completed handler sees the object already inactive and
    /// can call Activate again.
    /// </summary>
    private void DisableObject()
    {
        gameObject.SetActive(false);
        
        if (_completed != null)
        {
            _completed(this);
        }
    }

    private IEnumerator AnimateDamageTextRoutine()
    {
        var startLoopTime = Time.time;
        // The scale-in length is the time of the curve's last key. An empty ScaleInCurve would
        // throw here, unlike the three later curves, which fall back to 0.
        var duration = ScaleInCurve.keys[ScaleInCurve.keys.Length - 1].time;

        while (Time.time < startLoopTime + duration)
        {
            _textTransform.localScale = Vector3.one * ScaleInCurve.Evaluate(Time.time - startLoopTime);
            yield return null;
        }

        //Hold the intro for a few seconds
        yield return new WaitForSeconds(IntroHoldDuration);

        //Calculate the total duration
        var positionDuration = PositionOffset.keys.Length > 0 ? PositionOffset.keys[PositionOffset.keys.Length - 1].time : 0f;
        var fadeDuration = FadeCurve.keys.Length > 0 ? FadeCurve.keys[FadeCurve.keys.Length - 1].time : 0f;
        var scaleOutDuration = ScaleOutCurve.keys.Length > 0 ? ScaleOutCurve.keys[ScaleOutCurve.length - 1].time : 0f;

        // The second loop runs for the scale-in length plus the longest of the three outro curves.
        // For example, scale-in 0.3 s, position 1 s, fade 0.8 s and scale-out 0.5 s give 1.3 s.
        duration += Mathf.Max(positionDuration, Mathf.Max(fadeDuration, scaleOutDuration));

        // The starting world position is taken from the text, but the offsets below are applied to
        // the parent.
        var startposition = _textTransform.position;

        startLoopTime = Time.time;
        while (Time.time < startLoopTime + duration)
        {
            // X and z stay at the text's starting position, and only y follows PositionOffset.
            _parentTransform.position = new Vector3(
                startposition.x,
                startposition.y + PositionOffset.Evaluate(Time.time - startLoopTime),
                startposition.z);
            _textTransform.localScale = Vector3.one * ScaleOutCurve.Evaluate(Time.time - startLoopTime);
            SetAlpha(FadeCurve.Evaluate(Time.time - startLoopTime));
            yield return null;
        }

        DisableObject();
    }

    public void Activate()
    {
        _textTransform = transform;
        _parentTransform = _textTransform.parent;
        gameObject.SetActive(true);

        if (_textTransform != null)
        {
            _textTransform.ResetUITransformLocally();
            _textTransform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
            StartCoroutine(AnimateDamageTextRoutine());
        }
        else
        {
            Debug.LogError("Transform is null!");
        }
    }

    public void SetText(string text)
    {
        if (Label != null)
        {
            Label.text = text;
        }
    }

    public void SetColor(Color color)
    {
        if (Label != null)
        {
            Label.color = color;
        }
    }

    public void SetAlpha(float alpha)
    {
        if (Label != null)
        {
            // Only alpha changes and RGB is kept from the current colour, so a colour set with
            // SetColor survives the fade.
            Label.color = new Color(Label.color.r, Label.color.g, Label.color.b, alpha);
        }
    }
}
