/*
 * Shows queued text messages one at a time: each plays an intro clip, stays for _idleDuration,
 * then plays an outro. ShowTimeLeft can also show a countdown with a time icon. Update drives the
 * queue with two timestamps. _outroStartTime is when the current message leaves, or NULL_TIME
 * while no outro is pending, and _endTime holds back the next message until the previous outro has
 * finished. DisplayForDuration and DisplayPermanently play the same clips outside the queue and
 * are guarded by _isAnimating.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Announcement : UIElement
{
    private const string GUI_ICON_PATH = "GUI/Icons/";
    private const string ICON_TIME = "Time";
    private const string TIME_FORMAT = "{0:00}:{1:00}";
    private const int SECONDS_IN_MINUTE = 60;
    private const int NULL_TIME = -1;

    [SerializeField]
    private UIText _text;
    [SerializeField]
    private UIIcon _icon;
    [SerializeField]
    private AnimationClip _introAnimation;
    [SerializeField]
    private AnimationClip _outroAnimation;
    [SerializeField]
    private float _idleDuration;

    private string _currentIconName;
    private Queue<string> _messageQueue;
    private float _outroStartTime = NULL_TIME;
    private float _endTime;
    private Animation _animation;
    private bool _isAnimating;

    /// <summary>
    /// Clips are registered under their own names so Play can find them by name. The element is
    /// hidden only when an Animation component exists.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        _messageQueue = new Queue<string>();
        _animation = GetComponent<Animation>();

        if (_animation != null)
        {
            if (_introAnimation != null)
            {
                _animation.AddClip(_introAnimation, _introAnimation.name);
            }

            if (_outroAnimation != null)
            {
                _animation.AddClip(_outroAnimation, _outroAnimation.name);
            }

            Hide();
        }
    }

    private void DisplayIcon(string iconName)
    {
        if (_icon != null)
        {
            _icon.RemoveIcon();
            _icon.CreateIcon(GUI_ICON_PATH + iconName, 1f);
        }
    }

    public void ShowTimeLeft(float time, bool warningTime)
    {
        // The icon is rebuilt only when switching to the time icon, so calling this every frame
        // does not recreate it.
        if(_currentIconName != ICON_TIME)
        {
            DisplayIcon(ICON_TIME);
        }

        _currentIconName = ICON_TIME;

        // The cast drops fractions, so 125.7 seconds gives 2 minutes and 5 seconds, shown as
        // "02:05".
        var minutes = (int)time / SECONDS_IN_MINUTE;
        var seconds = (int)time % SECONDS_IN_MINUTE;

        if (warningTime)
        {
            _text.SetColor(Color.red);
        }
        else
        {
            _text.SetColor(Color.white);
        }

        _text.SetText(string.Format(TIME_FORMAT, minutes, seconds));
    }

    private void DisplayText(string text)
    {
        _text.SetColor(Color.white);
        _text.SetText(text);
    }

    public void QueueMessage(string text)
    {
        _messageQueue.Enqueue(text);
    }

    public void Hide()
    {
        // Hiding works by zero scale, not deactivation, so coroutines and Update keep running.
        transform.localScale = Vector3.zero;
    }

    public void DisplayForDuration()
    {
        if (!_isAnimating && gameObject.activeInHierarchy)
        {
            StartCoroutine(DisplayerForDurationCoroutine());
        }
    }

    private IEnumerator DisplayerForDurationCoroutine()
    {
        _isAnimating = true;
        _animation.Play(_introAnimation.name);
        // Waits through the intro plus the idle time before the outro starts.
        yield return new WaitForSeconds(_introAnimation.length + _idleDuration);
        _animation.Play(_outroAnimation.name);
        yield return new WaitForSeconds(_outroAnimation.length);
        _isAnimating = false;
    }

    public void DisplayPermanently()
    {
        // Unlike DisplayForDuration, no outro follows here and _isAnimating stays set, so later
        // calls to either display method are ignored.
        if (!_isAnimating && gameObject.activeInHierarchy)
        {
            _isAnimating = true;
            _animation.Play(_introAnimation.name);
        }
    }

    private void Update()
    {
        if (_messageQueue.Count > 0)
        {
            // A new message starts only after the previous _endTime and while no outro is pending.
            // It stays at the head of the queue until its outro begins. For example, shown at 10 s
            // with a 0.5 s intro, 2 s idle and 0.5 s outro: the outro starts after 12.5 s and the
            // next message after 13 s.
            if (Time.time > _endTime && _outroStartTime == NULL_TIME)
            {
                DisplayText(_messageQueue.Peek());
                if (_animation != null && _introAnimation != null)
                {
                    _animation.Play(_introAnimation.name);
                    _outroStartTime = Time.time + _introAnimation.length + _idleDuration;
                    _endTime = _outroStartTime;
                    if (_outroAnimation != null)
                    {
                        _endTime = _outroStartTime + _outroAnimation.length;
                    }
                }
            }
            else if (_outroStartTime != NULL_TIME && Time.time > _outroStartTime)
            {
                // The message leaves the queue when its outro starts, not when it ends. _endTime
                // still delays the next one.
                _messageQueue.Dequeue();
                _outroStartTime = NULL_TIME;
                if (_animation != null && _outroAnimation != null)
                {
                    _animation.Play(_outroAnimation.name);
                }
            }
        }
    }
}
