/*
 * Drives a legacy Animation component through three sets of clips keyed by animation type: full
 * body, upper body and lower body. Awake turns each inspector list into a dictionary and adds any
 * listed clip the Animation lacks. Every play request ends in the private PlayAnimation overload,
 * which puts the clip on a fixed layer, records which type that layer shows and until when, and,
 * for prioritized requests, locks that set against unprioritized plays until the clip ends. The
 * dictionaries and layer records exist only after Awake has found an Animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class AnimationComponent : MonoBehaviour {

    /// <summary>
    /// The three lists are read only in Awake, so assigning a new list afterwards does not change
    /// which clips can be played.
    /// </summary>
    public List<AnimationTypeComponent> AnimationList {
        get { return _animationsList; }
        set { _animationsList = value; }
    }

    public List<AnimationTypeComponent> UpperAnimationList {
        get { return _upperAnimationsList; }
        set { _upperAnimationsList = value; }
    }

    public List<AnimationTypeComponent> LowerAnimationList {
        get { return _lowerAnimationsList; }
        set { _lowerAnimationsList = value; }
    }

    /// <summary>
    /// False until Awake has found an Animation; after that it is true while any clip on it is
    /// playing.
    /// </summary>
    public bool IsPlaying
    {
        get
        {
            if (_animation != null)
            {
                return _animation.isPlaying;
            }

            return false;
        }
    }

	/// <summary>
	/// These values are written to AnimationState.layer. The legacy Animation system weights higher
	/// layers first, so full-body clips (2) take precedence over lower-body (1), and lower-body
	/// over upper-body (0).
	/// </summary>
	private const int UPPER_ANIMATION_LAYER = 0;
	private const int LOWER_ANIMATION_LAYER = 1;
	private const int FULL_ANIMATION_LAYER = 2;
	/// <summary>
	/// PopulateAnimation looks for these substrings in clip names with a case-sensitive Contains.
	/// </summary>
	private const string IDLE_ANIMATION_LABEL = "Idle";
	private const string FIRE_ANIMATION_LABEL = "Fire";
	private const string RELOAD_IN_ANIMATION_LABEL = "ReloadIn";
	private const string RELOAD_OUT_ANIMATION_LABEL = "ReloadOut";
	private const string RUN_ANIMATION_LABEL = "Run";
	private const string SPRINT_ANIMATION_LABEL = "Sprint";

    [SerializeField]
	private List<AnimationTypeComponent> _animationsList = new List<AnimationTypeComponent>();
    [SerializeField]
    private List<AnimationTypeComponent> _upperAnimationsList = new List<AnimationTypeComponent>();
    [SerializeField]
    private List<AnimationTypeComponent> _lowerAnimationsList = new List<AnimationTypeComponent>();

    /// <summary>
    /// Built once in Awake from the matching lists. When a type is listed twice, the first entry
    /// that has clips wins.
    /// </summary>
    private Dictionary<Enums.AnimationType, AnimationTypeComponent> _animationsDictionary;
    private Dictionary<Enums.AnimationType, AnimationTypeComponent> _upperAnimationsDictionary;
    private Dictionary<Enums.AnimationType, AnimationTypeComponent> _lowerAnimationsDictionary;

    /// <summary>
    /// Holds the Animation's states as they were at the end of Awake. PopulateAnimations searches
    /// only this list.
    /// </summary>
    private List<AnimationState> _animationStates;
    /// <summary>
    /// Time.time until which unprioritized plays on each set are refused. The value starts at 0, so
    /// nothing is locked at first.
    /// </summary>
    private float _animationLockedUntilTime;
    private float _upperAnimationLockedUntilTime;
    private float _lowerAnimationLockedUntilTime;

    [SerializeField]
    private Animation _animation;
    /// <summary>
    /// These two maps, one for the type and one for the end time, are keyed by layer number. Awake
    /// seeds both for the three layer constants.
    /// </summary>
    private Dictionary<int, Enums.AnimationType> _currentLayerAnimation;
    private Dictionary<int, float> _currentLayerTimeStamp;

	void Awake(){
        _animation = gameObject.GetComponent<Animation>();

	    if (_animation != null) {
	        _animationsDictionary = PopulateAnimationDictionary(_animationsList);
	        _upperAnimationsDictionary = PopulateAnimationDictionary( _upperAnimationsList );
	        _lowerAnimationsDictionary = PopulateAnimationDictionary( _lowerAnimationsList );

            _animationStates = new List<AnimationState>();

            _currentLayerAnimation = new Dictionary<int, Enums.AnimationType>();
            _currentLayerTimeStamp = new Dictionary<int, float>();

            _currentLayerAnimation.Add(LOWER_ANIMATION_LAYER,Enums.AnimationType.Idle);
            _currentLayerAnimation.Add(UPPER_ANIMATION_LAYER,Enums.AnimationType.Idle);
            _currentLayerAnimation.Add(FULL_ANIMATION_LAYER,Enums.AnimationType.Idle);

            _currentLayerTimeStamp.Add(LOWER_ANIMATION_LAYER, 0);
            _currentLayerTimeStamp.Add(UPPER_ANIMATION_LAYER, 0);
            _currentLayerTimeStamp.Add(FULL_ANIMATION_LAYER, 0);

            // This runs after the three dictionaries are built, so the snapshot includes states
            // for clips that CheckAddClip has just added.
            foreach (AnimationState state in _animation)
            {
                _animationStates.Add(state);
            }
	    }
	}

    /// <summary>
    /// Returns the recorded type only while the layer's end time has not passed. A 1.5 s clip
    /// played at t=10 is reported until t=11.5, and None is returned after that.
    /// </summary>
    public Enums.AnimationType CurrentAnimationType(int layer) {
        if (_currentLayerAnimation.ContainsKey(layer)) {
            if (_currentLayerTimeStamp[layer] >= Time.time) {
                return _currentLayerAnimation[layer];
            }
        }

        return Enums.AnimationType.None;
    }

    /// <summary>
    /// Plays each type that is not None on its own set, in the order full, upper, lower, with a
    /// random clip and no priority, so an active lock can refuse it. Death is never sent to the
    /// full-body set from here.
    /// </summary>
    public void SyncAnimation(Enums.AnimationType upperBody, Enums.AnimationType lowerBody, Enums.AnimationType fullBody) {
        if (fullBody != Enums.AnimationType.None && fullBody != Enums.AnimationType.Death) {
            PlayAnimation(fullBody, Enums.AnimationListType.FullBody, -1);
        }
        if (upperBody != Enums.AnimationType.None) {
            PlayAnimation(upperBody, Enums.AnimationListType.UpperBody, -1);
        }
        if (lowerBody != Enums.AnimationType.None) {
            PlayAnimation(lowerBody, Enums.AnimationListType.LowerBody, -1);
        }
    }

	/// <summary>
	/// For each state whose clip name contains the label, PopulateAnimation may replace the first
	/// clip of a matching upper-body entry. The lower-body and full-body sets are never changed.
	/// </summary>
	public void PopulateAnimations(string label){
        for (int i = 0; i < _animationStates.Count; i++) {
            if (_animationStates[i].clip.name.Contains(label)) {
                PopulateAnimation(_animationStates[i]);
            }
        }
	}

    /// <summary>
    /// Relies on the implicit bool conversion of UnityEngine.Object, so a clip is added only when
    /// no clip of that name exists yet. A different asset with a name already in use is not added.
    /// </summary>
    private void CheckAddClip(AnimationClip clip) {
        if (clip != null && _animation.GetClip(clip.name) == false) {
            _animation.AddClip(clip, clip.name);
        }
    }

    /// <summary>
    /// Labels are tested in the order Idle, Fire, ReloadIn, ReloadOut, Run, Sprint, and the first
    /// match wins. A Fire clip also fills AttackActivation when that entry exists. Indexing element
    /// 0 is possible because only entries with at least one clip reach the dictionaries.
    /// </summary>
    private void PopulateAnimation(AnimationState anim) {
        if (anim.clip.name.Contains(IDLE_ANIMATION_LABEL) && _upperAnimationsDictionary.ContainsKey(Enums.AnimationType.Idle)) {
            _upperAnimationsDictionary[Enums.AnimationType.Idle].AnimationClips[0].Clip = anim.clip;
        }else if (anim.clip.name.Contains(FIRE_ANIMATION_LABEL) && _upperAnimationsDictionary.ContainsKey(Enums.AnimationType.Attack)) {
            _upperAnimationsDictionary[Enums.AnimationType.Attack].AnimationClips[0].Clip = anim.clip;
            if (_upperAnimationsDictionary.ContainsKey(Enums.AnimationType.AttackActivation)) {
                _upperAnimationsDictionary[Enums.AnimationType.AttackActivation].AnimationClips[0].Clip = anim.clip;
            }
        }
        else if (anim.clip.name.Contains(RELOAD_IN_ANIMATION_LABEL) && _upperAnimationsDictionary.ContainsKey(Enums.AnimationType.ReloadStart)) {
            _upperAnimationsDictionary[Enums.AnimationType.ReloadStart].AnimationClips[0].Clip = anim.clip;
        }
        else if (anim.clip.name.Contains(RELOAD_OUT_ANIMATION_LABEL) && _upperAnimationsDictionary.ContainsKey(Enums.AnimationType.ReloadOut)) {
            _upperAnimationsDictionary[Enums.AnimationType.ReloadOut].AnimationClips[0].Clip = anim.clip;
        }
        else if (anim.clip.name.Contains(RUN_ANIMATION_LABEL) && _upperAnimationsDictionary.ContainsKey(Enums.AnimationType.RunForward)) {
            _upperAnimationsDictionary[Enums.AnimationType.RunForward].AnimationClips[0].Clip = anim.clip;
        }
        else if (anim.clip.name.Contains(SPRINT_ANIMATION_LABEL) && _upperAnimationsDictionary.ContainsKey(Enums.AnimationType.SprintForward)) {
            _upperAnimationsDictionary[Enums.AnimationType.SprintForward].AnimationClips[0].Clip = anim.clip;
        }
    }

    /// <summary>
    /// The cache starts with the clips the Animation already holds. This keeps AddClip from being
    /// called again for a clip asset shared by several entries. Entries with no clips, and later
    /// entries repeating a type, are skipped.
    /// </summary>
    private Dictionary<Enums.AnimationType, AnimationTypeComponent> PopulateAnimationDictionary( List<AnimationTypeComponent> animList) {
		Dictionary<Enums.AnimationType, AnimationTypeComponent> state = new Dictionary<Enums.AnimationType, AnimationTypeComponent>();
        // add a list to avoid duplicates
        var cachedAnimState = new List<AnimationClip>();
        foreach (AnimationState animState in _animation)
        {
            cachedAnimState.Add(animState.clip);
        }

		foreach (AnimationTypeComponent item in animList) {
            bool animTypeCheck = item.AnimationClips.Count > 0;
			if (animTypeCheck && state.ContainsKey(item.CurrentAnimationType) == false) {
				state.Add(item.CurrentAnimationType, item);
                foreach (ComponentAnimationClip clip in item.AnimationClips) {
                    if (!cachedAnimState.Contains(clip.Clip))
                    {
                        CheckAddClip(clip.Clip);
                        cachedAnimState.Add(clip.Clip);
                    }
                }
			}
		}

		return state;
	}

    /// <summary>
    /// Each call starts a separate coroutine and leaves earlier ones running. CrossFade and Stop
    /// end all of them.
    /// </summary>
    public void StringLoopingAnimationOverTime(float seconds, Enums.AnimationListType animType, Enums.AnimationType inAnimation, Enums.AnimationType loopAnimation, Enums.AnimationType outAnimation, bool forceOutAnimation = false) {
        StartCoroutine(StringLoopingAnimationOverTimeRoutine(seconds, animType, inAnimation, loopAnimation, outAnimation, forceOutAnimation));
    }

    /// <summary>
    /// Ends running sequences and all clips. The lock times and layer records are left as they are,
    /// so an earlier prioritized clip can still block unprioritized plays.
    /// </summary>
    public void Stop() {
        StopAllCoroutines();
        _animation.Stop();
    }

    /// <summary>
    /// Stops running sequences first, then fades by name to the set's first clip. This path does
    /// not set the clip's layer and does not update the layer records or the locks.
    /// </summary>
    public void CrossFade(Enums.AnimationType animationType, Enums.AnimationListType listType, float fadeLength = 0.2f, PlayMode mode = PlayMode.StopSameLayer)
    {
        StopAllCoroutines();

        AnimationClip clip = GetAnimationClip(animationType, listType, 0);
        if (clip != null && _animation != null)
        {
            _animation.CrossFade(clip.name, fadeLength, mode);
        }
    }

    /// <summary>
    /// Stops a clip only when its entry exists, the index lies inside that entry's list and the
    /// clip is not null. Any other case does nothing.
    /// </summary>
    public void StopAnimation(Enums.AnimationType animEvent, Enums.AnimationListType animType, int index = 0) {
        AnimationTypeComponent tempAnimationComponent = null;
        switch (animType) {
            case Enums.AnimationListType.UpperBody:
                _upperAnimationsDictionary.TryGetValue( animEvent, out tempAnimationComponent );
                break;
            case Enums.AnimationListType.LowerBody:
                _lowerAnimationsDictionary.TryGetValue( animEvent, out tempAnimationComponent );
                break;
            case Enums.AnimationListType.FullBody:
                _animationsDictionary.TryGetValue( animEvent, out tempAnimationComponent );
                break;
            default:
                return;
        }
        if (tempAnimationComponent != null) {
            if (tempAnimationComponent.AnimationClips.Count > index) {
                if (tempAnimationComponent.AnimationClips[index].Clip != null) {
                    _animation.Stop( tempAnimationComponent.AnimationClips[index].Clip.name );
                }
            }
        }
	}

    /// <summary>
    /// Example: with seconds=5, a 1 s in clip and a 1.5 s out clip, the routine waits 1 s, then
    /// replays the loop each frame for 5-1-1.5=2.5 s, then starts the out clip, which ends at the 5
    /// s mark.
    /// </summary>
    private IEnumerator StringLoopingAnimationOverTimeRoutine(float seconds, Enums.AnimationListType animType, Enums.AnimationType inAnimation, Enums.AnimationType loopAnimation, Enums.AnimationType outAnimation, bool forceOutAnimation = false)
    {
        var endTime = Time.time + seconds;
        AnimationClip inClip = PlayAnimation(inAnimation, animType, prioritizeAnimation: true);

        if (inClip == null)
        {
            yield break;
        }

        // The wait is capped at the time budget, so an in clip longer than seconds cannot overrun
        // it.
        yield return new WaitForSeconds(Mathf.Min(inClip.length, seconds));

        // The loop time is measured against the out set's first clip, index 0.
        AnimationClip endClip = GetAnimationClip(outAnimation, animType);
        if (endClip == null)
        {
            yield break;
        }
        var loopingTime = endTime - Time.time - endClip.length;

        // Each prioritized replay renews the set's lock, so unprioritized plays stay blocked while
        // the loop runs.
        while (loopingTime > 0)
        {
            PlayAnimation(loopAnimation, animType, prioritizeAnimation: true);
            yield return null;
            loopingTime -= Time.deltaTime;
        }

        // The out clip is dropped only when the budget is fully spent, for example when the in
        // clip used all of it. forceOutAnimation plays it anyway.
        if (Time.time >= endTime && !forceOutAnimation)
        {
            yield break;
        }

        PlayAnimation(outAnimation, animType, prioritizeAnimation: true);
    }

	/// <summary>
	/// Tries the type on all three sets, and each set is gated by its own lock. The calls run in
	/// the order full, lower, upper, but the result prefers full, then upper, then lower. Null
	/// means no set played anything.
	/// </summary>
	public AnimationClip PlayAnimation( Enums.AnimationType animationType, int index = -1, bool prioritizeAnimation = false) {
        if ( _animation != null)
        {
		    // Play animation and track.
            AnimationClip resultFullBody = PlayAnimation( ref _animationLockedUntilTime, _animationsDictionary, animationType, index, prioritizeAnimation, FULL_ANIMATION_LAYER);
		    AnimationClip resultLowerBody = PlayAnimation( ref _lowerAnimationLockedUntilTime, _lowerAnimationsDictionary, animationType, index, prioritizeAnimation, LOWER_ANIMATION_LAYER);
		    AnimationClip resultUpperBody = PlayAnimation( ref _upperAnimationLockedUntilTime, _upperAnimationsDictionary, animationType, index, prioritizeAnimation, UPPER_ANIMATION_LAYER);

		    if (resultFullBody != null) {
			    return resultFullBody;
		    }

		    if (resultUpperBody != null) {
			    return resultUpperBody;
		    }

		    if (resultLowerBody != null) {
			    return resultLowerBody;
		    }
        }

	    return null;
	}

    /// <summary>
    /// Only the named set is tried. A list type not handled by the switch returns null.
    /// </summary>
    public AnimationClip PlayAnimation(Enums.AnimationType animationType, Enums.AnimationListType animationList, int index = -1, bool prioritizeAnimation = false) {
        if (_animation != null)
        {
            // Play animation on just named layer.
            switch (animationList) {
                case Enums.AnimationListType.FullBody:
                    AnimationClip resultFullBody = PlayAnimation(ref _animationLockedUntilTime, _animationsDictionary, animationType, index, prioritizeAnimation, FULL_ANIMATION_LAYER);
                    return resultFullBody;
                case Enums.AnimationListType.UpperBody:
                    AnimationClip resultUpperBody = PlayAnimation(ref _upperAnimationLockedUntilTime, _upperAnimationsDictionary, animationType, index, prioritizeAnimation, UPPER_ANIMATION_LAYER);
                    return resultUpperBody;
                case Enums.AnimationListType.LowerBody:
                    AnimationClip resultLowerBody = PlayAnimation(ref _lowerAnimationLockedUntilTime, _lowerAnimationsDictionary, animationType, index, prioritizeAnimation, LOWER_ANIMATION_LAYER);
                    return resultLowerBody;
            }
        }
        return null;
	}

	/// <summary>
	/// Makes the Animation evaluate and apply its current state immediately.
	/// </summary>
	public void Sample(){
        if (_animation != null)
        {
	        _animation.Sample();
        }
	}

    /// <summary>
    /// An unprioritized call during the lock returns null without playing. A prioritized call
    /// always tries to play. When a clip plays, the layer records its type and end time, and a
    /// prioritized play moves the lock to the clip's end: at t=10 a 0.8 s clip locks the set until
    /// t=10.8.
    /// </summary>
    private AnimationClip PlayAnimation(ref float priorityTime, Dictionary<Enums.AnimationType, AnimationTypeComponent> animDict, Enums.AnimationType animType, int index = -1, bool prioritizeAnimation = false, int layer = -1) {
        AnimationClip clip = null;

        if (!prioritizeAnimation && Time.time < priorityTime) {
            return null;
        }

        if (animDict.ContainsKey(animType)) {
            clip = animDict[animType].PlayAnimation(_animation, index, layer);
            if (clip != null) {
                if (_currentLayerTimeStamp.ContainsKey(layer) == false) {
                    _currentLayerAnimation.Add(layer, Enums.AnimationType.None);
                    _currentLayerTimeStamp.Add(layer, 0);
                }

                _currentLayerAnimation[layer] = animType;
                _currentLayerTimeStamp[layer] = Time.time + clip.length;

                if (prioritizeAnimation) {
                    priorityTime = Time.time + clip.length;
                }
            }
        }

        return clip;
    }

    /// <summary>
    /// Searches only the full-body set. The default index of -1 is clamped to 0, so it returns the
    /// first clip, not a random one.
    /// </summary>
    public AnimationClip GetAnimationClip(Enums.AnimationType animationType, int index = -1) {
        if (_animationsDictionary.ContainsKey(animationType)) {
            AnimationClip clip = _animationsDictionary[animationType].GetAnimationClip(index);
            return clip;
        }

        return null;
    }

    /// <summary>
    /// The check is made by clip name, so another clip with the same name also counts. A null clip
    /// returns false.
    /// </summary>
    public bool IsPlayingClip(AnimationClip clip) {
        if (clip != null) {
            return _animation.IsPlaying(clip.name);
        }

        return false;
    }

    /// <summary>
    /// Upper and lower pick their own sets, and any other list type falls back to the full-body
    /// set.
    /// </summary>
    public AnimationClip GetAnimationClip(Enums.AnimationType animationType, Enums.AnimationListType animationListType, int index = 0) {
        var desiredDictionary = _animationsDictionary;
        switch(animationListType)
        {
            case Enums.AnimationListType.UpperBody:
                desiredDictionary = _upperAnimationsDictionary;
                break;
            case Enums.AnimationListType.LowerBody:
                desiredDictionary = _lowerAnimationsDictionary;
                break;
        }
        if (desiredDictionary.ContainsKey(animationType)) {
            AnimationClip clip = desiredDictionary[animationType].GetAnimationClip(index);
            return clip;
        }

        return null;
    }

    /// <summary>
    /// A serialized entry that pairs one animation type with the clips that can play for it.
    /// </summary>
    [System.Serializable]
    public class AnimationTypeComponent
    {
        public AnimationTypeComponent(Enums.AnimationType animationType)
        {
            _animationType = animationType;
        }

        public Enums.AnimationType CurrentAnimationType
        {
            get { return _animationType; }
            set { _animationType = value; }
        }

        public List<ComponentAnimationClip> AnimationClips
        {
            get { return _animationClips; }
            set { _animationClips = value; }
        }

        public bool IsRandom
        {
            get { return _playRandomClip; }
            set { _playRandomClip = value; }
        }

        [SerializeField]
        private Enums.AnimationType _animationType;
        [SerializeField]
        private bool _playRandomClip;

        [SerializeField]
        private List<ComponentAnimationClip> _animationClips = new List<ComponentAnimationClip>();

        /// <summary>
        /// A clip is chosen at random when IsRandom is set or the index is negative. Random.Range
        /// excludes its upper bound, so 3 clips give 0 to 2. An explicit index is clamped, so 5
        /// becomes 2 for 3 clips.
        /// </summary>
        public AnimationClip PlayAnimation(Animation animation, int index = -1, int layer = -1)
        {
            if (_playRandomClip || index < 0)
            {
                index = Random.Range(0, _animationClips.Count);
            }

            index = Mathf.Clamp(index, 0, _animationClips.Count - 1);

            ComponentAnimationClip clip = _animationClips[index];
            return clip.PlayAnimation(animation, layer);
        }

        /// <summary>
        /// The index is clamped and never randomised. The default of -1 gives clip 0.
        /// </summary>
        public AnimationClip GetAnimationClip (int index = -1) {
            index = Mathf.Clamp(index, 0, _animationClips.Count - 1);
            AnimationClip clip = _animationClips[index].Clip;

            return clip;
        }
    }

    /// <summary>
    /// One clip together with the mode, weight and fade length that decide how it is started.
    /// </summary>
    [System.Serializable]
    public class ComponentAnimationClip
    {
        [SerializeField]
        private AnimationClip _clip;
        [SerializeField]
        private Enums.AnimationMode _animationMode;
        [SerializeField]
        private float _targetWeight;
        [SerializeField]
        private float _fadeLength;

        /// <summary>
        /// A layer of -1 leaves the state's layer unchanged. Modes without their own fields use the
        /// library defaults for weight and fade. A mode value not handled by the switch starts
        /// nothing but still returns the clip, so the caller records it as played.
        /// </summary>
        public AnimationClip PlayAnimation(Animation animation, int layer) {
            if (_clip == null)
            {
                return null;
            }

            if (layer > -1)
            {
                animation[_clip.name].layer = layer;
            }

            switch (_animationMode)
            {
                case Enums.AnimationMode.Play:
                    animation.Play(_clip.name);
                    break;
                case Enums.AnimationMode.Blend:
                    animation.Blend(_clip.name);
                    break;
                case Enums.AnimationMode.Crossfade:
                    animation.CrossFade(_clip.name);
                    break;
                case Enums.AnimationMode.BlendWeight:
                    animation.Blend(_clip.name, _targetWeight);
                    break;
                case Enums.AnimationMode.BlendWeightFadeLength:
                    animation.Blend(_clip.name, _targetWeight, _fadeLength);
                    break;
                case Enums.AnimationMode.CrossfadeFadeLength:
                    animation.CrossFade(_clip.name, _fadeLength);
                    break;
            }

            return _clip;
        }

        public AnimationClip Clip
        {
            get{return _clip;}
            set { _clip = value; }
        }

        public float TargetWeight
        {
            get { return _targetWeight; }
            set { _targetWeight = value; }
        }

        public float FadeLength
        {
            get { return _fadeLength; }
            set { _fadeLength = value; }
        }

        public Enums.AnimationMode AnimationMode
        {
            get { return _animationMode; }
            set { _animationMode = value; }
        }
    }
}
