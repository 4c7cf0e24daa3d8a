using UnityEngine;

/// <summary>
/// Plays the AudioSource's clip on its own, first when enabled and then again every _repeatDelay
/// seconds after the clip ends. Removing the component stops the repeats.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class AutoPlaySound : MonoBehaviour
{
    [SerializeField]
    private float _repeatDelay = 5f;

    private AudioSource _audioSource;
    private float _nextPlayTime;

    private void Awake()
    {
        _audioSource = GetComponent<AudioSource>();
    }

    private void OnEnable()
    {
        _nextPlayTime = Time.time;
    }

    private void Update()
    {
        if (Time.time >= _nextPlayTime && !_audioSource.isPlaying && _audioSource.clip != null)
        {
            _audioSource.Play();
            _nextPlayTime = Time.time + _audioSource.clip.length + _repeatDelay;
        }
    }
}
