using System;
using UnityEngine;

/// <summary>
/// Raises TransformChildrenRemoved with this transform whenever it loses a child.
/// </summary>
public class ReportTransformChildrenRemoved : MonoBehaviour
{
    private int _childCount;

    public event Action<Transform> TransformChildrenRemoved;

    private void Awake()
    {
        _childCount = transform.childCount;
    }

    private void OnTransformChildrenChanged()
    {
        // Added children only update the count.
        bool childRemoved = transform.childCount < _childCount;
        _childCount = transform.childCount;

        if (childRemoved && TransformChildrenRemoved != null)
        {
            TransformChildrenRemoved(transform);
        }
    }
}
