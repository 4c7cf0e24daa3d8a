using System;
using UnityEngine;

/// <summary>
/// Invokes Delegate once, InvokeDelay seconds after it was added, then removes itself. The delay
/// only counts down while the game object is active.
/// </summary>
public class DelayedDelegateInvoker : MonoBehaviour
{
    private float _elapsed;

    public float InvokeDelay { get; set; }

    public Action Delegate { get; set; }

    private void Update()
    {
        _elapsed += Time.deltaTime;

        if (_elapsed >= InvokeDelay)
        {
            Destroy(this);

            if (Delegate != null)
            {
                Delegate();
            }
        }
    }
}
