/*
 * A button that, after StartCooldown, ignores presses and releases for CooldownDuration seconds.
 * During that time a cutoff bar drains or fills and the dimmer is on; afterwards an optional
 * one-shot callback runs. Setting a new CooldownDuration cancels a running cooldown and resets the
 * bar.
 */
using UnityEngine;
using System;
using System.Collections;

public class CooldownButton : UIButton
{
    public GameObject ButtonBackground;

    [SerializeField]
    private UICutoffBar _cooldownBar;
    [SerializeField]
    private bool _shouldFill; // Is the cooldown on the button going up or down

    private Action _cooldownFinishedCallback;
    private bool _canClick;
    private float _cooldownDuration;

    public float CooldownDuration
    {
        get
        {
            return _cooldownDuration;
        }
        set
        {
            // Only a changed value resets, so assigning the same duration repeatedly does not
            // interrupt a cooldown.
            if(_cooldownDuration != value)
            {
                _cooldownDuration = value;
                ResetCooldown();
            }
        }
    }
    public bool CanClick
    {
        get { return _canClick; }
    }

    protected override void Awake()
    {
        base.Awake();

        _canClick = true;
    }

    protected override void Start()
    {
        base.Start();
    }

    void ResetCooldown()
    {
        // The string form of StopCoroutine only stops coroutines started by name, which is why
        // StartCooldown starts the routine by name.
        StopCoroutine("CooldownRoutine");
        if (_shouldFill)
        {
            _cooldownBar.SetToPercent(1f);
        }
        else
        {
            _cooldownBar.SetToPercent(0f);
        }

        _canClick = true;
    }

    public override void RaiseButtonPressed()
    {
        if (_canClick)
        {
            base.RaiseButtonPressed();
        }
    }

    public override void RaiseButtonReleased(Vector2 position)
    {
        if (_canClick)
        {
            base.RaiseButtonReleased(position);
        }
    }

    public void StartCooldown(Action cooldownFinishedCallback = null)
    {
        // If this object is active in the hierarchy then run the cooldown coroutine, otherwise leave it be
        if(gameObject.activeInHierarchy)
        {
            _cooldownFinishedCallback = cooldownFinishedCallback;
            StopCoroutine("CooldownRoutine");
            StartCoroutine("CooldownRoutine");
        }
    }

    private IEnumerator CooldownRoutine()
    {
        SetDimmerActive(true);
        _canClick = false;

        if (!_shouldFill)
        {
            _cooldownBar.DrainBar(CooldownDuration);
        }
        else
        {
            _cooldownBar.FillBar(CooldownDuration);
        }

        yield return new WaitForSeconds(CooldownDuration);

        _canClick = true;
        SetDimmerActive(false);

        if (_cooldownFinishedCallback != null)
        {
            _cooldownFinishedCallback();
            // The callback is cleared after it runs, so each StartCooldown callback fires at most
            // once.
            _cooldownFinishedCallback = null;
        }
    }
}
