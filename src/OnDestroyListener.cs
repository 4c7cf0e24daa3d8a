using System;
using UnityEngine;

/// <summary>
/// Raises OnDestroyEvent when its game object is destroyed.
/// </summary>
public class OnDestroyListener : MonoBehaviour
{
    public event Action OnDestroyEvent;

    private void OnDestroy()
    {
        if (OnDestroyEvent != null)
        {
            OnDestroyEvent();
        }
    }
}
