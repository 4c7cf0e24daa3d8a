using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plays a list of animation events one after another on the player's animator, bounded by a time
/// budget.
/// </summary>
public class PlayAnimationEventAbility : AbilityBase
{   
    private const string LOOP_ANIMATION_MODE = "LOOP";

    [SerializeField]
    private AnimationComponent _animationComponent;

    [SerializeField]
    private List<Enums.AnimationType> _animationEvents = new List<Enums.AnimationType>();

    public int AnimationIndex { get; set; }
    public Enums.AnimationListType AnimationList { get; set; }

    [SerializeField]
    private float _animationLength = 10;

    [SerializeField]
    private bool _loopAnimation;

    [SerializeField]
    private bool _playOnStart;

    private float _animationEndTime;
    private float _animationTime; // amount of time the animation will play

    /// <summary>
    /// Play-on-start runs use the serialized length as the budget; all other runs use the ability's
    /// duration.
    /// </summary>
    private void Start()
    {
        if (this._playOnStart)
        {
            this._animationTime = _animationLength;
            this.Use();
        }
        else
        {
            this._animationTime = this.AbilityDuration;
        }
    }

    /// <summary>
    /// Input is semicolon separated, for example "Idle;Attack;LOOP"; the LOOP token turns on
    /// looping rather than adding an event.
    /// </summary>
    public void ParseStringToAnimationEvent(string animationEventString)
    {
        string[] animationEvents = animationEventString.Split(';');
        // Each call replaces the event list, but a loop flag set earlier stays set.
        this._animationEvents = new List<Enums.AnimationType>();
        foreach (string animEvent in animationEvents)
        {
            ParseAnimationEvent(animEvent);
        }
    }

    private void ParseAnimationEvent(string animEvent)
    {
        if (animEvent == LOOP_ANIMATION_MODE)
        {
            this._loopAnimation = true;
            return;
        }

        // Matching is by exact, case-sensitive enum name, and the name's position is cast to the
        // enum, so this holds only while the enum values run 0, 1, 2 in declaration order.
        List<string> enumAnimations = new List<string>(System.Enum.GetNames(typeof(Enums.AnimationType)));
        if (enumAnimations.Contains(animEvent))
        {
            this._animationEvents.Add((Enums.AnimationType)enumAnimations.IndexOf(animEvent));
        }
        else
        {
            Logger.Error("Invalid AnimationEvent: " + animEvent + " on gameobject " + this.name + " for label: " + this.Profile.GameItemId);
        }
    }

    public override void Use()
    {
        // A serialized component takes precedence; otherwise the player's animator is used.
        if (this._animationComponent == null &&
            this._player != null && this._player.PlayerAnimationComponent != null)
         {
            this._animationComponent = this._player.PlayerAnimationComponent;
        }
        // The end time is fixed on each use, so using again restarts the full budget.
        this._animationEndTime = Time.time + this._animationTime;

        if (this._animationComponent != null && this._animationEvents.Count > 0)
        {
            // Stops any earlier sequence so two coroutines never drive the animator at once.
            this.StopAllCoroutines();
            StartCoroutine(PlayAllAnimations());
        }
        else
        {
            Logger.Error("Could not play animation, AnimationComponent missing on gameObject: " + this.name + this.Profile.GameItemId);
        }
    }

    private IEnumerator PlayAllAnimations()
    {
        int currentAnimationIndex = 0;
    
        // loop through all animations until end of duration or end of animations
        // if time runs out in the middle of an animation, just stop the animation.
        while (Time.time < this._animationEndTime && currentAnimationIndex < this._animationEvents.Count)
        { 
            // play animation, stores animation clip for time keeping purposes
            AnimationClip anim = this._animationComponent.PlayAnimation(
                                        this._animationEvents[currentAnimationIndex],
                                        this.AnimationIndex,
                                        true);

            // When no clip comes back, wait one frame and retry the same event; the time check
            // still ends the loop.
            if (anim != null)
            {    
                // if we aren't on the last animation in the list
                // or the end of the ability's lifetime run out or we aren't looping the animation
                // move on to the next animation
                // the modifier keeps the last animation from potentially playing half way through
                yield return new WaitForSeconds(Mathf.Clamp(anim.length,
                                                            0,
                                                            this._animationEndTime - Time.time));

                // On the last event, a looping ability replays it until time runs out; otherwise
                // the sequence ends.
                if (currentAnimationIndex == this._animationEvents.Count - 1)
                {
                    if (!this._loopAnimation)
                    {
                        break;
                    }
                }
                else
                {
                    ++currentAnimationIndex;
                }   
            }
            else
            {
                yield return null;
            }
        }
    }
}
