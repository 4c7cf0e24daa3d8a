// Stand-in for the Unity engine (UnityEngine.dll): ParticleSystem (Unity 5.1 API).
// No particles are simulated. The system tracks when it emits: it plays from creation (play on awake), stops
// emitting on Stop, at a zero rate or at the end of a non-looping duration, and its last particles live
// startLifetime seconds after that; Clear removes them.
namespace UnityEngine {

    public class ParticleSystem : Component {
        private bool _playing = true;
        private float _playedAt;
        private float _aliveUntil = float.NegativeInfinity;
        private float _emissionRate = 10f;
        private bool _enableEmission = true;

        public bool loop = true;
        public float duration = 5f;
        public float startLifetime = 5f;

        public ParticleSystem() {
            _playedAt = Time.time;
        }

        public float emissionRate {
            get { return _emissionRate; }
            set { if (value <= 0f) EndEmission(); _emissionRate = value; }
        }

        public bool enableEmission {
            get { return _enableEmission; }
            set { if (!value) EndEmission(); _enableEmission = value; }
        }

        public bool isPlaying {
            get { return _playing && (loop || Time.time - _playedAt < duration); }
        }

        private bool Emitting {
            get { return isPlaying && _enableEmission && _emissionRate > 0f; }
        }

        private void EndEmission() {
            if (Emitting) _aliveUntil = Time.time + startLifetime;
        }

        public void Play(bool withChildren = true) {
            foreach (ParticleSystem system in Systems(withChildren)) {
                if (!system.isPlaying) {
                    system._playing = true;
                    system._playedAt = Time.time;
                }
            }
        }

        public void Stop(bool withChildren = true) {
            foreach (ParticleSystem system in Systems(withChildren)) {
                system.EndEmission();
                system._playing = false;
            }
        }

        public void Clear(bool withChildren = true) {
            foreach (ParticleSystem system in Systems(withChildren)) {
                system._aliveUntil = float.NegativeInfinity;
            }
        }

        public bool IsAlive(bool withChildren = true) {
            foreach (ParticleSystem system in Systems(withChildren)) {
                float naturalEnd = system._playing && system._enableEmission && system._emissionRate > 0f
                    ? system._playedAt + system.duration + system.startLifetime : float.NegativeInfinity;
                if (system.Emitting || Time.time < Mathf.Max(system._aliveUntil, naturalEnd)) return true;
            }
            return false;
        }

        private ParticleSystem[] Systems(bool withChildren) {
            return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
        }
    }
}
