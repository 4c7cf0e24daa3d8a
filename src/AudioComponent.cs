/*
 * Plays sound effects keyed by audio event type through AudioManager. Awake copies the inspector
 * AudioList entries into per-event maps of clips, random flag, cooldown end time and optional
 * fixed cooldown, then gets or adds an AudioSource. PlaySound plays on this object's source and
 * will not replay an event until its cooldown has passed. PlaySoundAtPoint plays at a world
 * position with no cooldown. Events that are not in the list are ignored.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
[System.Serializable]
public class AudioComponent : MonoBehaviour {

    [System.Serializable]
    public class CustomAudioClip {
        [SerializeField]
        private AudioClip _audioClip;
        [SerializeField]
        private float _volumeScale = 1.0f;

        public AudioClip AudioClip
        {
            get { return _audioClip; }
            set { _audioClip = value; }
        }

        public float VolumeScale
        {
            get { return _volumeScale; }
            set { _volumeScale = value; }
        }
    }

    [System.Serializable]
    public class AudioList
    {
        public AudioList(Enums.AudioEventType audioType) {
            _audioEventType = audioType;
        }

        public bool IsRandom
        {
            get { return _isRandom; }
            set { _isRandom = value; }
        }

        public Enums.AudioEventType AudioEventType
        {
            get { return _audioEventType; }
            set { _audioEventType = value; }
        }

        public List<CustomAudioClip> AudioClips
        {
            get { return _audioClips; }
            set { _audioClips = value; }
        }

        public bool OverrideTimeCooldown
        {
            get { return _overrideTimeCooldown; }
            set { _overrideTimeCooldown = value; }
        }

        public float OverrideCooldownTime
        {
            get { return _overrideCooldownTime; }
            set { _overrideCooldownTime = value; }
        }

        [SerializeField]
        private Enums.AudioEventType _audioEventType;
        [SerializeField]
        private bool _overrideTimeCooldown;
        [SerializeField]
        private List<CustomAudioClip> _audioClips = new List<CustomAudioClip>();
        [SerializeField]
        private bool _isRandom = true;
        [SerializeField]
        private float _overrideCooldownTime = 1;
    }

    AudioSource _audioSource;

    /// <summary>
    /// Read only in Awake. Each event type may appear only once, because a repeat makes
    /// Dictionary.Add throw there.
    /// </summary>
    public List<AudioList> AudioClips = new List<AudioList>();

    private Dictionary<Enums.AudioEventType, List<CustomAudioClip>> _audioClips = new Dictionary<Enums.AudioEventType, List<CustomAudioClip>>();
    private Dictionary<Enums.AudioEventType, bool> _isRandom = new Dictionary<Enums.AudioEventType, bool>();

    /// <summary>
    /// _lastSoundEnded holds the Time.time after which PlaySound may replay an event. Only events
    /// with OverrideTimeCooldown have an entry in _overrideCooldownTime.
    /// </summary>
    private Dictionary<Enums.AudioEventType, float> _lastSoundEnded = new Dictionary<Enums.AudioEventType, float>();
    private Dictionary<Enums.AudioEventType, float> _overrideCooldownTime = new Dictionary<Enums.AudioEventType, float>();

	void Awake()
    {
        _audioClips = new Dictionary<Enums.AudioEventType, List<CustomAudioClip>>();
        foreach (AudioList list in AudioClips) {
            _audioClips.Add(list.AudioEventType, list.AudioClips);
            _isRandom.Add(list.AudioEventType, list.IsRandom);
            _lastSoundEnded.Add(list.AudioEventType, 0);

            if (list.OverrideTimeCooldown) {
                _overrideCooldownTime.Add(list.AudioEventType, list.OverrideCooldownTime);
            }
        }

        if (_audioSource == null)
        {
            _audioSource = GetComponent<AudioSource>();
        }

        // Adds a source only when GetComponent found none.
        if (_audioSource == null)
        {
            _audioSource = gameObject.AddComponent<AudioSource>();
        }
	}

    /// <summary>
    /// A null position means this object's position. A random clip is chosen when the index is
    /// negative or the event is set to random. Otherwise the index is clamped, so 7 becomes 2 for 3
    /// clips. The cooldown is neither checked nor updated here.
    /// </summary>
    public AudioClip PlaySoundAtPoint(Enums.AudioEventType audioEvent, Vector3? position = null, int index = -1) {
        if (_audioClips.ContainsKey(audioEvent) && _audioClips[audioEvent].Count > 0) {
            position = position != null ? (Vector3)position : transform.position;
            if (index < 0 || _isRandom[audioEvent]){
                var customClip = _audioClips[audioEvent][Random.Range(0, _audioClips[audioEvent].Count)];
                return AudioManager.Instance.PlayAudioClipAtPoint(customClip.AudioClip, (Vector3)position, customClip.VolumeScale);
            }
            else {
                index = Mathf.Clamp(index, 0, _audioClips[audioEvent].Count - 1);
                var customClip = _audioClips[audioEvent][index];
                return AudioManager.Instance.PlayAudioClipAtPoint(customClip.AudioClip, (Vector3)position, customClip.VolumeScale);
            }
        }

        return null;
    }

    /// <summary>
    /// The comparison is strict, so a cooldown ending exactly now still blocks. A 0.6 s clip played
    /// at t=3 blocks the event until after 3.6. An override of 1 blocks it until after 4. A null
    /// random clip gives no cooldown unless an override exists.
    /// </summary>
    public AudioClip PlaySound(Enums.AudioEventType eventType, int index = -1) {
        if (_lastSoundEnded.ContainsKey(eventType) && _lastSoundEnded[eventType] < Time.time) {
            if (index < 0 || _isRandom[eventType]) {
                AudioClip clip = AudioManager.Instance.PlayRandomAudioFromList(_audioClips[eventType], _audioSource);
                var time = clip != null ? clip.length : 0f;

                if (_overrideCooldownTime.ContainsKey(eventType)) {
                    time = _overrideCooldownTime[eventType];
                }
                _lastSoundEnded[eventType] = Time.time + time;
                return clip;
            }
            else {
                index = Mathf.Clamp(index, 0, _audioClips[eventType].Count - 1);
                var customClip = _audioClips[eventType][index];
                AudioManager.Instance.PlayAudioClip(customClip.AudioClip, customClip.VolumeScale, _audioSource);
                var time = customClip.AudioClip.length;
                if (_overrideCooldownTime.ContainsKey(eventType)) {
                    time = _overrideCooldownTime[eventType];
                }
                _lastSoundEnded[eventType] = Time.time + time;
                return customClip.AudioClip;
            }
        }

        return null;
    }

    /// <summary>
    /// Plays a random clip, subject to the same cooldown as PlaySound.
    /// </summary>
    void PlayAudioEvent(Enums.AudioEventType audioEvent)
    {
        PlaySound(audioEvent);
    }
}
