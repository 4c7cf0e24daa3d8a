/*
 * Base class for the settings popup. On Awake it copies the current camera perspective, aim
 * inversion, music and sound volumes and the stored sensitivity into the controls, then attaches
 * listeners that write changes straight back. Values are set before listeners are added, so the
 * startup values do not trigger the change handlers. SettingsClosed subscribers are notified when
 * the popup is destroyed through DestroyPopup, before the base teardown.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UISettingsBase : UIBasePopup
{
	#region Constants
	private const string FPS_MODE = "FPS MODE";
	private const string TPS_MODE = "TPS MODE";
	private const string INVERT_ON = "INVERT ON";
	private const string INVERT_OFF = "INVERT OFF";
	#endregion
	
	#region Exposed member variables
	[SerializeField]
	protected Toggle _firstPersonModeToggle;
	
	[SerializeField]
	protected Toggle _thirdPersonModeToggle;
	
    [SerializeField]
	protected Toggle _controlInvertToggle;

	[SerializeField]
	protected Slider _sensitivitySlider;
	
	[SerializeField]
	protected Slider _soundSlider;

	[SerializeField]
	protected Slider _musicSlider;
	
	[SerializeField]
	protected Text _controlsInversionLabel;
	#endregion

	private event Action _settingsClosed;

	PersistentFloat _sensitivity;

	public event Action SettingsClosed
	{
		add
		{
			this._settingsClosed += value;
		}
		remove
		{
			this._settingsClosed -= value;
		}
	}
	
	#region Unity Callback Methods	
	protected override void Awake()
	{
		base.Awake ();
		InitializeComponentValues();
		AddListenersToInputComponents();
	}
	
	protected void OnEnable()
	{
		EventTrackingManager.SendUIButtonEvent("Settings", false);
	}
	#endregion

	protected virtual void InitializeComponentValues()
	{
		_firstPersonModeToggle.isOn = BBLGameManager.Instance.FirstPersonMode;
		// The third-person toggle is only set here for display; no listener is attached to it, and
		// perspective changes are handled through the first-person toggle.
		_thirdPersonModeToggle.isOn = !BBLGameManager.Instance.FirstPersonMode;
		_controlInvertToggle.isOn = BBLGameManager.Instance.InvertedAim;
		_controlsInversionLabel.text = BBLGameManager.Instance.InvertedAim ? INVERT_ON : INVERT_OFF;
		
		_musicSlider.normalizedValue = AudioManager.Instance.MusicVolume;
		_soundSlider.normalizedValue = AudioManager.Instance.SoundEffectsVolume;
		// Persistent value keyed "Sensitivity", with InputStrategyBase.DEFAULT_SENSITIVITY as its
		// default.
		_sensitivity = new PersistentFloat("Sensitivity", InputStrategyBase.DEFAULT_SENSITIVITY);
		_sensitivitySlider.normalizedValue = _sensitivity.Value;
	}

	protected virtual void AddListenersToInputComponents()
	{
		_controlInvertToggle.onValueChanged.AddListener(InvertControls);
		_firstPersonModeToggle.onValueChanged.AddListener(ToggleCameraPerspective);
		_musicSlider.onValueChanged.AddListener(SetMusicVolume);
		_soundSlider.onValueChanged.AddListener(SetSoundVolume);
		_sensitivitySlider.onValueChanged.AddListener(SetSensitivity);
	}
	
	protected override void DestroyPopup()
	{
		if (_settingsClosed != null)
		{
			// Raised before the base teardown, so listeners run while the popup still exists.
			_settingsClosed();
		}
		base.DestroyPopup ();
	}
	
	private void InvertControls(bool isOn)
	{
		BBLGameManager.Instance.InvertedAim = isOn;
		_controlsInversionLabel.text = isOn ? INVERT_ON : INVERT_OFF;
	}
	
	private void ToggleCameraPerspective(bool isOn)
	{
		BBLGameManager.Instance.FirstPersonMode = isOn;
	    var eventName = isOn ? "FirstPerson" : "ThirdPerson";
		EventTrackingManager.SendUIButtonEvent(eventName, false);
	}

    /// <summary>
    /// The handlers ignore the passed value and read normalizedValue, so volumes stay within 0 to 1
    /// whatever range the slider uses.
    /// </summary>
    private void SetMusicVolume(float notUsed)
    {
        AudioManager.Instance.SetGlobalMusicVolume(_musicSlider.normalizedValue);
    }

    private void SetSoundVolume(float notUsed)
    {
        AudioManager.Instance.SetGlobalSoundEffectsVolume(_soundSlider.normalizedValue);
    }

    private void SetSensitivity(float notUsed)
    {
        // Clamped to 0.05 to 1: a slider at 0 stores 0.05, so the stored sensitivity never reaches
        // zero, while the slider itself is not moved.
        _sensitivity.Value = Mathf.Clamp(_sensitivitySlider.normalizedValue, 0.05f, 1f);
    }
}
