// Stand-in for the Unity engine (UnityEngine.dll): AudioSource and AudioClip.
// No sound is played: a source holds its settings.
namespace UnityEngine {

    public class AudioClip : Object {
        // Set by whoever makes the clip; no sound data is loaded.
        public float length { get; set; }
    }

    public class AudioSource : Behaviour {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public float time;

        public void Play() {
        }

        public void Stop() {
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
