using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour 
{
	private static AudioManager _instance;
	
	#region SERIALIZED AUDIO SOURCES
	
	[SerializeField]
	private AudioSource _musicAudioSource;
	
	[SerializeField]
	private AudioSource _ambientAudioSource;
	
	[SerializeField]
	private AudioSource _soundEffectsAudioSource;

    [SerializeField]
    private bool _doNotDestroyOnLoad = true;

    private static float _soundEffectsVolume = 1.0f;
    private static float _musicVolume = 1.0f;

    private bool _isMuted = false;
	
	/// <summary>
	/// Returns a shared Instance of the Audio Manager.  Will create one if there isn't one around
	/// </summary>
	public static AudioManager Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("AudioManager");
				AudioManager instance = go.AddComponent<AudioManager>();
				_instance = instance;
			}
			
			return _instance;
		}
		
		private set
		{
			_instance = value;
		}	
	}

    public float MusicVolume
    {
        get { return _musicVolume; }
    }

    public float SoundEffectsVolume
    {
        get { return _soundEffectsVolume; }
    }

	#endregion


    #region MONOBEHAVIOR METHODS

    /// <summary>
    /// Registers this instance as the singleton, sets up the audio sources and loads the stored volume levels.
    /// </summary>
    void Awake () 
	{
		// Keeps the newest instance: an older manager surviving from a previous scene is destroyed
		// so only one instance stays alive.
		if (_instance != this)
		{
			if (_instance != null)
			{
				GameObject.Destroy( _instance.gameObject );
			}
			
			_instance = this;
		}

        if (_doNotDestroyOnLoad)
        {
            //NOTE: We don't want this to be destroyed on new scene load
            DontDestroyOnLoad(gameObject);
        }

        // Sources are created or reused before the stored volumes are read, so they start at the
        // static volumes (1.0 on first launch) until a setter or play call updates them.
        SetupAudioSources();

        _musicVolume = PlayerPrefs.GetFloat("MusicVolume", 1.0f);
        _soundEffectsVolume = PlayerPrefs.GetFloat("SoundEffectsVolume", 1.0f);
	}

    #endregion

    #region UTILS
    ///<summary>
    /// Makes sure GameObjects are created and everything is setup even if the component is not manually added to an
    /// existing GameObject
    ///</summary>
	private void SetupAudioSources()
	{
		if (_musicAudioSource == null)
		{
			GameObject musicGameObject = new GameObject("MusicAudioSource");
			_musicAudioSource = musicGameObject.AddComponent<AudioSource>();
            _musicAudioSource.gameObject.transform.parent = gameObject.transform;
		}
		
		if (_ambientAudioSource == null)
		{
			GameObject ambientGameObject = new GameObject("AmbientAudioSource");
			_ambientAudioSource = ambientGameObject.AddComponent<AudioSource>();
            _ambientAudioSource.gameObject.transform.parent = gameObject.transform;
        }
		
		if (_soundEffectsAudioSource == null)
		{
			GameObject soundEffectsGameObject = new GameObject("SoundEffectsAudioSource");
			_soundEffectsAudioSource = soundEffectsGameObject.AddComponent<AudioSource>();
            _soundEffectsAudioSource.gameObject.transform.parent = gameObject.transform;
        }

        // Ambient audio shares the sound-effects volume; there is no separate ambient setting.
        _soundEffectsAudioSource.volume = _soundEffectsVolume;
        _ambientAudioSource.volume = _soundEffectsVolume;
        _musicAudioSource.volume = _musicVolume;
    }
	#endregion
	
	
	#region SOUND EFFECTS
	
	/// <summary>
	/// Plays the specified sound clip(mainly used for sound effects, not music or ambient audio).  If not audio source is provided, be will use the one
	/// in this class.
	/// </summary>
	/// <param name='audioClip'>
	/// Audio clip.
	/// </param>
	/// <param name='audioSource'>
	/// Audio source.
	/// </param>
	public void PlayAudioClip(AudioClip audioClip, float volumeScale = 1.0f, AudioSource audioSource = null)
	{
		if (audioSource == null)
		{
			audioSource = _soundEffectsAudioSource;
		}

        // Resets the target source to the global effects volume each call (zero for the shared
        // source while muted), which also overrides any volume set on a caller-supplied source.
        audioSource.volume = (_isMuted && audioSource == _soundEffectsAudioSource) ? 0 : _soundEffectsVolume;
        
        audioSource.PlayOneShot(audioClip, volumeScale);
	}

    public void StopSoundEffects()
    {
        if (_soundEffectsAudioSource != null)
        {
            _soundEffectsAudioSource.Stop();
        }
    }
	
	public void PlayResourceAudioClip(string soundName, float volumeScale = 1.0f, AudioSource audioSource = null)
	{
		AudioClip sound = ObmeLorResources.Instance.Load("Sounds/" + soundName) as AudioClip;
		
		if (sound != null)
		{
			PlayAudioClip(sound, volumeScale, audioSource);
		}
	}
	
	
	/// <summary>
	/// Small wrapper for AudioSource.PlayClipAtPoint
	/// </summary>
	public AudioClip PlayAudioClipAtPoint(AudioClip audioClip, Vector3 position, float volumeScale = 1.0f)
	{
		if (audioClip != null)
		{
			// PlayClipAtPoint uses a temporary source, so the global effects volume is folded into
			// the scale here, e.g. 0.5 scale at 0.8 volume plays at 0.4.
			AudioSource.PlayClipAtPoint(audioClip, position, volumeScale * _soundEffectsVolume);
		}

        return audioClip;
	}	
	
	
	/// <summary>
	/// Plays the given clip as a loop on the ambient audio source.
	/// </summary>
	public void PlayAmbientLoop(AudioClip audioClip, float volumeScale = 1.0f)
	{
		// Stopping first lets a new clip replace the current loop instead of layering on it.
		_ambientAudioSource.Stop();
        _ambientAudioSource.volume = _soundEffectsVolume * volumeScale;
        _ambientAudioSource.loop = true;
		_ambientAudioSource.clip = audioClip;
		_ambientAudioSource.Play();
	}
	
        /// <summary>
	/// Plays the random audio from in the list of of audio clips provided. If not audio source is provided, be will use the one
	/// in this class.
	/// </summary>
	/// <param name='audioClips'>
	/// List of Audio clips.
	/// </param>
	/// <param name='audioSource'>
	/// Audio source.
	/// </param>
	public AudioClip PlayRandomAudioFromList(List<AudioClip> audioClips, AudioSource audioSource, float volumeScale = 1.0f)
	{
		if (audioClips == null || audioClips.Count == 0)
        {
            return null;
        }

        // Random.Range with integers excludes the upper bound, so the index runs from 0 to Count -
        // 1.
        AudioClip randomClip = audioClips[Random.Range(0,audioClips.Count)];
        PlayAudioClip(randomClip, volumeScale,audioSource);

        return randomClip;
	}

    /// <summary>
    /// Plays the random audio from in the list of of custom audio clips provided.  If not audio source is provided, be will use the one
    /// in this class.
    /// </summary>
    /// <param name='audioClips'>
    /// List of Custom Audio clips.
    /// </param>
    /// <param name='audioSource'>
    /// Audio source.
    /// </param>
    public AudioClip PlayRandomAudioFromList(List<AudioComponent.CustomAudioClip> audioClips, AudioSource audioSource)
    {
        if (audioClips == null || audioClips.Count == 0)
        {
            return null;
        }

        AudioComponent.CustomAudioClip randomClip = audioClips[Random.Range(0, audioClips.Count)];
        PlayAudioClip(randomClip.AudioClip, randomClip.VolumeScale, audioSource);

        return randomClip.AudioClip;
    }

    #endregion
	
	
	#region MUSIC


    public void SetMusicVolumeScale(float volumePercent)
    {
        if (_musicAudioSource != null)
        {
            // Scales the saved music volume without changing it; e.g. 1.5 at 0.8 would be 1.2,
            // clamped to 1.0.
            _musicAudioSource.volume = Mathf.Clamp(volumePercent * _musicVolume, 0.0f, 1.0f);
        }
    }

    public void SetGlobalMusicVolume(float volume)
    {
        // The value is stored and written to PlayerPrefs unclamped.
        _musicVolume = volume;
        
        if (_musicAudioSource != null)
        {
			_musicAudioSource.volume = _musicVolume;	
		}

        PlayerPrefs.SetFloat("MusicVolume", _musicVolume);
    }
	
	
    public void SetGlobalSoundEffectsVolume(float volume)
    {
        _soundEffectsVolume = volume;
        
        if (_soundEffectsAudioSource != null)
        {
			_soundEffectsAudioSource.volume = _soundEffectsVolume;	
		}

        PlayerPrefs.SetFloat("SoundEffectsVolume", _soundEffectsVolume);
    }

    /// <summary>
    /// Only the live source volumes are zeroed; the saved levels are kept so Unmute can restore
    /// them. Ambient audio is not muted.
    /// </summary>
    public void Mute()
    {
        _isMuted = true;

        if (_soundEffectsAudioSource != null)
        {
            _soundEffectsAudioSource.volume = 0;
        }

        if (_musicAudioSource != null)
        {
            _musicAudioSource.volume = 0;
        }


    }

    public void Unmute()
    {
        _isMuted = false;

        if (_soundEffectsAudioSource != null)
        {
            _soundEffectsAudioSource.volume = _soundEffectsVolume;
        }

        if (_musicAudioSource != null)
        {
            _musicAudioSource.volume = _musicVolume;
        }
    }
	
	
	public void SetAmbientVolumeScale(float volumePercent)
	{
		if (_ambientAudioSource != null)
        {
            _ambientAudioSource.volume = Mathf.Clamp(volumePercent * _soundEffectsVolume, 0.0f, 1.0f);	
		}
	}
	
	#region MUSIC FADE TRANSITIONS
		/// <summary>
		/// Helper method for fading out the music.  Will spend X amount of time fading out the music
		/// </summary>
		/// <param name='secondsToFade'>
		/// Time in seconds to fade music out.
		/// </param>
		public void FadeOutMusic(float secondsToFade = 3)
		{
            if (_musicAudioSource != null)
            {
                // The coroutine is started by name so the string overload of StopCoroutine can
                // cancel a fade already running before restarting it.
                StopCoroutine("FadeOutMusicRoutine");
                StartCoroutine("FadeOutMusicRoutine", secondsToFade);
            }					
		}
		
		/// <summary>
		/// The routine for fading out music. 
		/// </summary>
		private IEnumerator FadeOutMusicRoutine(float secondsToFade = 2.0f)
		{
			float volume = _musicAudioSource.volume;

            // Avoids dividing into a zero rate and looping on silent music.
            if(volume <= 0)
                yield break;
            
			// Rate that empties the starting volume in secondsToFade; e.g. 0.6 over 3 seconds
			// drops 0.2 per second.
			float volumeChangeInterval = volume / secondsToFade;
										
			while (volume > 0)
			{				
				// Frame-rate independent step; the clamp makes the last step land on exactly 0 so
				// the loop ends.
				volume = Mathf.Clamp(volume - (volumeChangeInterval * Time.deltaTime), 0, 1);
				_musicAudioSource.volume = volume;

                yield return null;
			}
		
			_musicAudioSource.Stop();
			// After stopping, the source goes back to the global volume so the next track does not
			// start silent.
			_musicAudioSource.volume = _musicVolume;			
			
			yield return null;
		}
	
	#endregion
	
	
	
	/// <summary>
	/// Calls on the ObmeLorEngine.ObmeLorResources Singleton to load a music track and play it on a specified volume scale.
	/// </summary>
	/// <param name='resourceName'>
	/// Resource name.
	/// </param>
	/// <param name='volumeScale'>
	/// Volume scale.
	/// </param>
	public void LoadAndPlayMusic(string resourceName, float volumeScale, bool loop = true)
	{		
		AudioClip music = ObmeLorResources.Instance.Load(resourceName) as AudioClip;
		PlayMusic(music, volumeScale, loop);
	}
	
	public void LoadAndPlayMusic(string resourceName, bool loop = true)
	{		
		AudioClip music = ObmeLorResources.Instance.Load(resourceName) as AudioClip;
		PlayMusic(music, loop);
	}
	
	/// <summary>
	/// Plays the specified soundtrack.
	/// </summary>
	/// <param name='audioClip'>
	/// Audio clip.
	/// </param>
	public void PlayMusic(AudioClip audioClip, float volumeScale, bool loop = true)
	{
		// Playing first is needed because PlayMusic resets the volume to the global level; the
		// scale is applied afterwards.
		PlayMusic(audioClip, loop);			
		SetMusicVolumeScale(volumeScale);
	}
	
	/// <summary>
	/// Plays the specified soundtrack.
	/// </summary>
	/// <param name='audioClip'>
	/// Audio clip.
	/// </param>
	public void PlayMusic(AudioClip audioClip, bool loop = true)
	{
		// Requesting the clip that is already assigned does nothing, so the track does not restart
		// from the beginning.
		if (audioClip != null && _musicAudioSource != null && _musicAudioSource.clip != audioClip)
		{
			_musicAudioSource.Stop();
			_musicAudioSource.volume = _musicVolume;
			_musicAudioSource.clip = audioClip;
			_musicAudioSource.loop = loop;
			_musicAudioSource.Play();
		}
	}
	
	/// <summary>
	/// Changes the pitch of the currently playing music track.
	/// </summary>
	public void SetMusicPitch(float pitch)
	{
		// Unlike the other music methods this one has no null check on the source.
		_musicAudioSource.pitch = pitch;
	}
	
	#endregion
}
