/*
 * On Start, moves a RectTransform toward a target position over a set duration, running separate X
 * and Y tweens as two coroutines at once, and falls back to its own RectTransform when none is
 * assigned.
 */
using UnityEngine;

public class TweenUIToPosition : MonoBehaviour 
{
    [SerializeField]
    private RectTransform _rectTransform;
    [SerializeField]
    private Vector2 _toPosition;

    [SerializeField]
    private float _duration;

    private void Start()
    {
        if( _rectTransform == null )
        {
            _rectTransform = GetComponent<RectTransform>();
        }

        StartCoroutine( _rectTransform.LerpToX( _toPosition.x, _duration ) );
        StartCoroutine( _rectTransform.LerpToY( _toPosition.y, _duration ) );
    }
}
