using UnityEngine;

/// <summary>
/// Follows Target smoothly, keeping the offset it had from Target when Target was set and turning
/// towards Target's rotation.
/// </summary>
public class SmoothFollow : MonoBehaviour
{
    [SerializeField]
    private float _damping = 5f;

    private Transform _target;
    private Vector3 _offset;

    public Transform Target
    {
        get { return _target; }
        set
        {
            _target = value;
            if (_target != null)
            {
                _offset = transform.position - _target.position;
            }
        }
    }

    private void LateUpdate()
    {
        if (_target == null)
        {
            return;
        }

        float step = _damping * Time.deltaTime;
        transform.position = Vector3.Lerp(transform.position, _target.position + _offset, step);
        transform.rotation = Quaternion.Slerp(transform.rotation, _target.rotation, step);
    }
}
