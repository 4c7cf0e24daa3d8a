// Stand-in for the Unity engine (UnityEngine.dll): legacy Animation, AnimationState, AnimationClip and Animator.
// Nothing is animated: states hold their values, and a played state counts as playing until its clip's
// length has passed in game time (for ever when it loops) or it is stopped.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

    public enum WrapMode {
        Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8
    }

    public enum PlayMode {
        StopSameLayer = 0, StopAll = 4
    }

    public class AnimationClip : Object {
        // Set by whoever makes the clip; no animation data is loaded.
        public float length { get; set; }
        public WrapMode wrapMode;
    }

    public class AnimationState {
        private float _playedAt;

        public AnimationClip clip { get; internal set; }
        public string name;
        public bool enabled;
        public float time;
        public float speed = 1f;
        public int layer;
        public WrapMode wrapMode;

        public float length { get { return clip.length; } }

        internal void Start() {
            enabled = true;
            time = 0f;
            _playedAt = Time.time;
        }

        internal bool Playing {
            get {
                if (!enabled) return false;
                WrapMode mode = wrapMode == WrapMode.Default ? clip.wrapMode : wrapMode;
                if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever) return true;
                return (Time.time - _playedAt) * Mathf.Abs(speed) < length;
            }
        }
    }

    public class Animation : Behaviour, IEnumerable {
        private List<AnimationState> _states = new List<AnimationState>();

        public AnimationClip clip;

        public AnimationState this[string name] {
            get { return _states.Find(s => s.name == name); }
        }

        public bool isPlaying {
            get { return _states.Exists(s => s.Playing); }
        }

        public bool IsPlaying(string name) {
            AnimationState state = this[name];
            return state != null && state.Playing;
        }

        public bool Play() {
            return clip != null && Play(clip.name);
        }

        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer) {
            AnimationState state = this[animation];
            if (state == null) return false;
            foreach (AnimationState other in _states) {
                if (other != state && (mode == PlayMode.StopAll || other.layer == state.layer)) other.enabled = false;
            }
            state.Start();
            return true;
        }

        // No blending happens, so a cross-fade is a play.
        public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) {
            Play(animation, mode);
        }

        public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f) {
            AnimationState state = this[animation];
            if (state != null && !state.Playing) state.Start();
        }

        public void Stop() {
            foreach (AnimationState state in _states) {
                state.enabled = false;
                state.time = 0f;
            }
        }

        public void Stop(string name) {
            AnimationState state = this[name];
            if (state != null) {
                state.enabled = false;
                state.time = 0f;
            }
        }

        public void Sample() {
        }

        public void AddClip(AnimationClip clip, string newName) {
            _states.RemoveAll(s => s.name == newName);
            _states.Add(new AnimationState { clip = clip, name = newName });
        }

        public AnimationClip GetClip(string name) {
            AnimationState state = this[name];
            return state != null ? state.clip : null;
        }

        public IEnumerator GetEnumerator() {
            return _states.ToArray().GetEnumerator();
        }
    }

    // The controller's state machine is not run, so a trigger has nothing to start.
    public class Animator : Behaviour {
        public void SetTrigger(string name) {
        }
    }
}
