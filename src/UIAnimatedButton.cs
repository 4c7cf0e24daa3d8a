/*
 * Extends the base button with intro and outro animation clips and a click callback that fires
 * only after a delay. Awake registers both clips with the Animation component, if one exists, and
 * subscribes to the base click event, which starts the delayed coroutine.
 */
using System;
using System.Collections;

using UnityEngine;

public class UIAnimatedButton : UIButton
{
    [SerializeField]
    AnimationClip _introAnimation;

    [SerializeField]
    AnimationClip _outroAnimation;

    [SerializeField]
    Enums.HudButtonAction _action;

    [SerializeField]
    float _pressDuration;

    Animation _animation;

    public Action ClickedCallback;

    protected override void Awake()
    {
        base.Awake();

        _animation = GetComponent<Animation>();
        if (_animation != null)
        {
            // Each clip is registered under its own name, so PlayIntro and PlayOutro can start it
            // by that name.
            _animation.AddClip(_introAnimation, _introAnimation.name);
            _animation.AddClip(_outroAnimation, _outroAnimation.name);
        }

        ButtonClickedEvent += HandleButtonClicked;

		Action = (int)_action;
    }

    void HandleButtonClicked(UIButton button)
    {
        StartCoroutine(DelayedCallback());
    }

    IEnumerator DelayedCallback()
    {
        yield return new WaitForSeconds(_pressDuration);

        if (ClickedCallback != null)
            ClickedCallback();
    }

    public float PlayIntro()
    {
        _animation.Play(_introAnimation.name);

        // Returns the clip length so callers can wait for the animation to finish.
        return _introAnimation.length;
    }

    public float PlayOutro()
    {
        _animation.Play(_outroAnimation.name);

        return _outroAnimation.length;
    }
}
