/*
 * Forwards Unity's enter, stay and exit collision messages for this object as C# events, so other
 * scripts can react to this collider's contacts.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(Collider))]
public class CollisionHandler : MonoBehaviour, ICollisionHandler
{
    public event Action<Collision> CollisionEnter;

    public event Action<Collision> CollisionStay;

    public event Action<Collision> CollisionExit;

    public void OnCollisionEnter(Collision collision)
    {
        // Each null check skips raising an event with no subscribers, which would otherwise throw.
        if (CollisionEnter != null)
        {
            CollisionEnter(collision);
        }
    }

    public void OnCollisionStay(Collision collision)
    {
        if (CollisionStay != null)
        {
            CollisionStay(collision);
        }
    }

    public void OnCollisionExit(Collision collision)
    {
        if (CollisionExit != null)
        {
            CollisionExit(collision);
        }
    }
}
