/*
 * Forwards each AnimationTrigger call to the assigned Callback, and does nothing while none is
 * set.
 */
using System;
using UnityEngine;

public class AnimationEventRelayer : MonoBehaviour
{
    public Action Callback { get; set; }

    public void AnimationTrigger()
    {
        if (Callback != null)
        {
            Callback();
        }
        return;
    }
}
