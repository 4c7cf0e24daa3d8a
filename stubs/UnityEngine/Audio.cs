// Stand-in for the Unity engine (UnityEngine.dll): AudioSource and AudioClip.
// No sound is played: a source holds its settings and counts as playing until its clip's length has
// passed in game time (for ever when it loops) or it is stopped.
namespace UnityEngine {

    public class AudioClip : Object {
        // Set by whoever makes the clip; no sound data is loaded.
        public float length { get; set; }
    }

    public class AudioSource : Behaviour {
        private bool _playing;
        private float _playedAt;

        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public float time;

        public bool isPlaying {
            get { return _playing && clip != null && (loop || (Time.time - _playedAt) * Mathf.Abs(pitch) < clip.length - time); }
        }

        public void Play() {
            _playing = true;
            _playedAt = Time.time;
        }

        public void Stop() {
            _playing = false;
            time = 0f;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) {
        }

        // Like Unity: a temporary "One shot audio" object plays the clip and is destroyed after it.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) {
            var gameObject = new GameObject("One shot audio");
            gameObject.transform.position = position;
            AudioSource source = gameObject.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            Destroy(gameObject, clip.length * Mathf.Max(Time.timeScale, 0.01f));
        }
    }
}
