/*
 * Sets the configured Animator trigger each time the base handler reports that its chosen cloud
 * function succeeded; the result string is ignored.
 */
using System;
using UnityEngine;

public class CloudCodeSucceededAnimationTriggerer : CloudScriptSuccededHandler
{
    [SerializeField] protected Animator _animator;
    [SerializeField] private String _trigger;

    protected override void HandleTriggeringFunctionSucceeded(String result)
    {
        Debug.Log("Reroll succeeded");
        _animator.SetTrigger(_trigger);
        return;
    }
}
