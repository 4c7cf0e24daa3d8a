using System.Collections;
using UnityEngine;

/// <summary>
/// Scales this transform from a start scale to an end scale over a duration, e.g. to pop a box in
/// (zero to one) or out (one to zero).
/// </summary>
public class ChangeScaleOverTime : MonoBehaviour
{
    private const string SCALE_ROUTINE = "Scale";

    [SerializeField]
    private Vector3 _startScale = Vector3.zero;

    [SerializeField]
    private Vector3 _endScale = Vector3.one;

    [SerializeField]
    private float _duration = 0.25f;

    /// <summary>
    /// Starts the scaling from the start scale, cancelling one still running.
    /// </summary>
    public void ChangeScale()
    {
        StopCoroutine(SCALE_ROUTINE);
        StartCoroutine(SCALE_ROUTINE);
    }

    private IEnumerator Scale()
    {
        float elapsed = 0f;
        transform.localScale = _startScale;

        while (elapsed < _duration)
        {
            yield return null;

            elapsed += Time.deltaTime;
            transform.localScale = Vector3.Lerp(_startScale, _endScale, elapsed / _duration);
        }

        transform.localScale = _endScale;
    }
}
