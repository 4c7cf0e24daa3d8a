using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class AnchorWorldCanvasRectTransform : MonoBehaviour
{
    [SerializeField]
    private Camera _cameraRenderingThis;

    [SerializeField]
    private TextAnchor _anchor;

    [SerializeField]
    private bool _anchorInUpdate;

    [SerializeField]
    private float _distanceFromCamera;

    private RectTransform _rectTrans;

    void Awake()
    {
        // Safe cast because RequireComponent guarantees a RectTransform.
        _rectTrans = transform as RectTransform;
    }

    /// <summary>
    /// Placed in Start, after every Awake, so the cached transform and camera references are set.
    /// </summary>
    void Start()
    {
        AnchorRectTrans();
    }

    // Under normal circumstances we don't need to anchor in Update, but given screen size adjusting, and other factors, it may be needed.
    void LateUpdate()
    {
        if (_anchorInUpdate)
        {
            AnchorRectTrans();
        }
    }

    private void AnchorRectTrans()
    {
        // The pivot is set before the position, so the matching corner of the rect lands on the
        // screen point.
        _rectTrans.pivot = AnchorUtils.PivotForAnchor(_anchor);
        // _distanceFromCamera becomes the depth passed to ScreenToWorldPoint; zero places it on
        // the camera itself.
        _rectTrans.position = _cameraRenderingThis.ScreenToWorldPoint(AnchorUtils.ScreenPointForAnchor(_anchor, _distanceFromCamera));
    }
}
